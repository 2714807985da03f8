/*
 * Stands in for the game server: the start program. Reads settings.json (the working folder
 * first, then beside the program; Version is the newest client version, Maintenance refuses every
 * request, Days sets the server's clock that many days ahead: a later season), lets --http-port,
 * --socket-port, --key, --data, --version, --maintenance and --days override it,
 * and serves on 127.0.0.1 until Ctrl+C.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace ServerStandIn
{
    public class Settings
    {
        public int HttpPort { get; set; } = 8642;
        public int SocketPort { get; set; } = 8643;
        public string Key { get; set; } = "YOUR_ENCRYPTION_KEY";
        public string DataDir { get; set; } = "server-data";
        public int Version { get; set; }
        public bool Maintenance { get; set; }
        public int Days { get; set; }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            Settings s = new Settings();
            foreach (string dir in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                string file = Path.Combine(dir, "settings.json");
                if (File.Exists(file))
                {
                    s = JsonSerializer.Deserialize<Settings>(File.ReadAllText(file));
                    break;
                }
            }
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--http-port": s.HttpPort = int.Parse(args[i + 1]); break;
                    case "--socket-port": s.SocketPort = int.Parse(args[i + 1]); break;
                    case "--key": s.Key = args[i + 1]; break;
                    case "--data": s.DataDir = args[i + 1]; break;
                    case "--version": s.Version = int.Parse(args[i + 1]); break;
                    case "--maintenance": s.Maintenance = args[i + 1] == "1"; break;
                    case "--days": s.Days = int.Parse(args[i + 1]); break;
                    default:
                        Console.Error.WriteLine("usage: Server [--http-port N] [--socket-port N] [--key TEXT] [--data DIR] [--version N] [--maintenance 0|1] [--days N]");
                        return 1;
                }
            }
            GameServer srv = GameServer.Start(s.HttpPort, s.SocketPort, s.Key, s.DataDir);
            srv.Version = s.Version;
            srv.Maintenance = s.Maintenance;
            srv.Days = s.Days;
            Console.WriteLine("game server stand-in: http://127.0.0.1:{0}/  socket 127.0.0.1:{1}  data {2}", srv.HttpPort, srv.SocketPort, srv.DataDir);
            ManualResetEventSlim done = new ManualResetEventSlim();
            Console.CancelKeyPress += (o, e) => { e.Cancel = true; done.Set(); };
            done.Wait();
            srv.Stop();
            return 0;
        }
    }
}
