/*
 * Stands in for the game server's transport, on loopback only. HTTP: every "<Name>.php" POST
 * carries the AES-encrypted JSON request in the form field "Data" and gets back the encrypted
 * {"Check":{...},"Data":{...}}; "GET download/<file>" serves table files from the data folder.
 * Socket: frames of a little-endian int32 total length (payload + 4) and a UTF-8 JSON payload,
 * "connectok" on accept. The answers themselves are made in Endpoints.cs; the Check of each HTTP
 * answer (hack, newest version, maintenance, blocked or overlapped user) is worked out here and a
 * request it stops changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace ServerStandIn
{
    public partial class GameServer
    {
        class Connection
        {
            public TcpClient Client;
            public NetworkStream Stream;
            public int IDX;
        }

        static readonly JsonSerializerOptions _JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public int HttpPort { get; private set; }
        public int SocketPort { get; private set; }
        public string DataDir { get; private set; }
        /// <summary>The newest client version; a client below it is told to update (0: none announced).</summary>
        public int Version { get; set; }
        /// <summary>While set, every request is refused with the maintenance answer.</summary>
        public bool Maintenance { get; set; }
        /// <summary>Days the server's clock runs ahead of the machine's: a later season.</summary>
        public int Days { get; set; }

        readonly string _Key;
        readonly string _StatePath;
        readonly ServerState _State;
        readonly HttpListener _Http = new HttpListener();
        readonly List<TcpListener> _Sockets = new List<TcpListener>();
        readonly Dictionary<int, Connection> _Online = new Dictionary<int, Connection>();
        readonly List<Connection> _Connections = new List<Connection>();
        volatile bool _Stopped;
        int _Serving;

        GameServer(string key, string dataDir)
        {
            _Key = key;
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(Path.Combine(DataDir, "download"));
            string coupons = Path.Combine(DataDir, "coupons.txt");
            string bundled = Path.Combine(AppContext.BaseDirectory, "coupons.txt");
            if (!File.Exists(coupons) && File.Exists(bundled))
            {
                File.Copy(bundled, coupons);
            }
            _StatePath = Path.Combine(DataDir, "state.json");
            _State = ServerState.Load(_StatePath);
        }

        /// <summary>Starts both listeners; a port of 0 picks a free one (see HttpPort / SocketPort).</summary>
        public static GameServer Start(int httpPort, int socketPort, string key, string dataDir)
        {
            GameServer srv = new GameServer(key, dataDir);
            srv.HttpPort = httpPort > 0 ? httpPort : FreePort();
            srv._Http.Prefixes.Add("http://127.0.0.1:" + srv.HttpPort + "/");
            srv._Http.Start();
            Task.Run(srv.HttpLoop);

            TcpListener v4 = new TcpListener(IPAddress.Loopback, socketPort);
            v4.Start();
            srv.SocketPort = ((IPEndPoint)v4.LocalEndpoint).Port;
            srv._Sockets.Add(v4);
            try
            {
                // A host name may resolve to ::1 first on the client's side.
                TcpListener v6 = new TcpListener(IPAddress.IPv6Loopback, srv.SocketPort);
                v6.Start();
                srv._Sockets.Add(v6);
            }
            catch (SocketException)
            {
            }
            foreach (TcpListener l in srv._Sockets)
            {
                TcpListener listener = l;
                Task.Run(() => srv.AcceptLoop(listener));
            }
            return srv;
        }

        public void Stop()
        {
            // Requests being answered finish first: a closed listener answers them empty.
            _Stopped = true;
            SpinWait.SpinUntil(() => Volatile.Read(ref _Serving) == 0, 5000);
            _Http.Close();
            foreach (TcpListener l in _Sockets)
            {
                l.Stop();
            }
            lock (_Connections)
            {
                foreach (Connection c in _Connections)
                {
                    c.Client.Close();
                }
                _Connections.Clear();
            }
            lock (_State)
            {
                _State.Save(_StatePath);
            }
        }

        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // ---- HTTP ----

        async Task HttpLoop()
        {
            while (!_Stopped)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await _Http.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            Interlocked.Increment(ref _Serving);
            try
            {
                if (_Stopped)
                {
                    ctx.Response.Abort();
                    return;
                }
                string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
                byte[] body;
                if (path.StartsWith("download/", StringComparison.Ordinal))
                {
                    body = Download(path.Substring("download/".Length));
                }
                else if (path.EndsWith(".php", StringComparison.Ordinal))
                {
                    string form;
                    using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    {
                        form = reader.ReadToEnd();
                    }
                    string answer = Answer(path.Substring(0, path.Length - 4), FormField(form, "Data"));
                    body = answer == null ? null : Encoding.UTF8.GetBytes(answer);
                }
                else
                {
                    body = null;
                }
                if (body == null)
                {
                    ctx.Response.StatusCode = 404;
                }
                else
                {
                    // The listener drops an idle kept-alive connection after 15 s, which a client
                    // may be reusing just then: each answer closes its connection instead.
                    ctx.Response.KeepAlive = false;
                    ctx.Response.ContentType = "text/plain; charset=utf-8";
                    ctx.Response.ContentLength64 = body.Length;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("http: " + e.Message);
                ctx.Response.StatusCode = 500;
            }
            finally
            {
                ctx.Response.Close();
                Interlocked.Decrement(ref _Serving);
            }
        }

        static string FormField(string form, string name)
        {
            foreach (string pair in form.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && WebUtility.UrlDecode(pair.Substring(0, eq)) == name)
                {
                    // Base64 holds no spaces: a '+' that was not escaped came back as one.
                    return WebUtility.UrlDecode(pair.Substring(eq + 1)).Replace(' ', '+');
                }
            }
            return null;
        }

        /// <summary>Decrypts the request, runs the endpoint and encrypts the answer; null for an unknown path.</summary>
        string Answer(string name, string data)
        {
            if (name != "Login" && !_Paths.Contains(name))
            {
                return null;
            }
            Dictionary<string, string> req = Flatten(CryptUtil.AESDecryptString(data ?? "", _Key));
            JsonObject result = null;
            string hack = "";
            string user = "";
            lock (_State)
            {
                // A spend of a negative amount would add to the stock: a client that sends one is hacked.
                // A blocked player is refused; so is a device whose account was logged into elsewhere since.
                PlayerData p = name == "Login" ? Known(req) : _State.Players.GetValueOrDefault(Int(req, "IDX"));
                if (name == "UseResource" && Num(req, "Count") > 0)
                {
                    hack = "Hack";
                }
                else if (p != null && p.Blocked)
                {
                    user = "Block";
                }
                else if (p != null && name != "Login" && Str(req, "UUID") != p.UUID)
                {
                    user = "Overlap";
                }
                bool outdated = req.ContainsKey("Version") && Int(req, "Version") < Version;
                if (!Maintenance && !outdated && hack.Length == 0 && user.Length == 0)
                {
                    Handle(name, req, out result);
                    _State.Save(_StatePath);
                }
            }
            JsonObject all = new JsonObject
            {
                ["Check"] = new JsonObject { ["Hack"] = hack, ["Version"] = Version.ToString(), ["Maintenance"] = Maintenance ? "1" : "0", ["User"] = user }
            };
            if (result != null)
            {
                all["Data"] = result;
            }
            return CryptUtil.AESEncryptString(all.ToJsonString(_JsonOut), _Key);
        }

        byte[] Download(string name)
        {
            if (name.Length == 0 || name.IndexOfAny(new[] { '/', '\\' }) >= 0 || name.StartsWith(".", StringComparison.Ordinal))
            {
                return null;
            }
            string file = Path.Combine(DataDir, "download", name);
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        /// <summary>A JSON object as field/value text pairs; numbers keep their JSON text.</summary>
        static Dictionary<string, string> Flatten(string json)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    switch (p.Value.ValueKind)
                    {
                        case JsonValueKind.String: d[p.Name] = p.Value.GetString(); break;
                        case JsonValueKind.True: d[p.Name] = "1"; break;
                        case JsonValueKind.False: d[p.Name] = "0"; break;
                        case JsonValueKind.Null: d[p.Name] = ""; break;
                        case JsonValueKind.Number: d[p.Name] = Text(p.Value.GetDouble()); break;
                        default: d[p.Name] = p.Value.GetRawText(); break;
                    }
                }
            }
            return d;
        }

        // ---- Socket ----

        async Task AcceptLoop(TcpListener listener)
        {
            while (!_Stopped)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Connection c = new Connection { Client = client, Stream = client.GetStream() };
                lock (_Connections)
                {
                    _Connections.Add(c);
                }
                _ = Task.Run(() => ReadLoop(c));
            }
        }

        void ReadLoop(Connection c)
        {
            try
            {
                Send(c, new JsonObject { ["Func"] = "connectok" });
                byte[] head = new byte[4];
                while (!_Stopped)
                {
                    c.Stream.ReadExactly(head, 0, 4);
                    int size = BitConverter.ToInt32(head, 0);
                    if (size < 4)
                    {
                        break;
                    }
                    byte[] payload = new byte[size - 4];
                    c.Stream.ReadExactly(payload, 0, payload.Length);
                    Dictionary<string, string> msg = Flatten(Encoding.UTF8.GetString(payload));
                    lock (_State)
                    {
                        OnMessage(c, msg);
                        _State.Save(_StatePath);
                    }
                }
            }
            catch (Exception)
            {
                // A closed connection or a frame that is not JSON ends this client.
            }
            lock (_Connections)
            {
                _Connections.Remove(c);
            }
            lock (_State)
            {
                if (c.IDX != 0 && _Online.TryGetValue(c.IDX, out Connection now) && now == c)
                {
                    _Online.Remove(c.IDX);
                }
            }
            c.Client.Close();
        }

        static void Send(Connection c, JsonObject msg)
        {
            byte[] payload = Encoding.UTF8.GetBytes(msg.ToJsonString(_JsonOut));
            byte[] frame = new byte[payload.Length + 4];
            BitConverter.GetBytes(payload.Length + 4).CopyTo(frame, 0);
            payload.CopyTo(frame, 4);
            lock (c)
            {
                try
                {
                    c.Stream.Write(frame, 0, frame.Length);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                }
            }
        }

        // ---- Values ----

        static double Num(Dictionary<string, string> d, string key)
        {
            double v;
            if (d != null && d.TryGetValue(key, out string s) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
            {
                return v;
            }
            return 0;
        }

        static int Int(Dictionary<string, string> d, string key)
        {
            return (int)Num(d, key);
        }

        static string Str(Dictionary<string, string> d, string key)
        {
            return d != null && d.TryGetValue(key, out string s) ? s : "";
        }

        /// <summary>Number text as stored: whole numbers (and tick values) without exponent.</summary>
        static string Text(double v)
        {
            if (v == Math.Floor(v) && Math.Abs(v) < 9e18)
            {
                return ((long)v).ToString(CultureInfo.InvariantCulture);
            }
            return v.ToString("R", CultureInfo.InvariantCulture);
        }

        static long UnixNow()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        static string LocalTime(DateTime t)
        {
            return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
