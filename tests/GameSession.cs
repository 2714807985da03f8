/*
 * What the tests through the game's own code share; a test class derives from it. Each test gets a
 * fresh engine and the server stand-in started in-process on free ports, its data in a temp folder;
 * the game is pointed at it (GAME_HTTP, GAME_SOCKET_PORT) and keeps its PlayerPrefs in the same
 * folder (UNITY_DATA). Dispose ends the session and removes the folder; a class with more to undo
 * overrides it and calls base.Dispose(). Beside that: requests to the server, the game's boot, frames
 * of play, the server's state.json, another player's socket, a device's culture and a port that
 * never answers.
 */
extern alias Server;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using GameServer = Server::ServerStandIn.GameServer;

public abstract class GameSession : IDisposable
{
    protected const string Key = "YOUR_ENCRYPTION_KEY";
    static readonly HttpClient s_Http = new HttpClient();
    protected readonly string _Dir;
    protected GameServer _Srv;
    // this game's account on the server, the one Saved() reads
    protected int _Idx;

    protected GameSession()
    {
        _Dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), GetType().Name + "-" + Guid.NewGuid().ToString("N"));
        EngineLoop.Reset();
        StartServer(0, 0);
        Environment.SetEnvironmentVariable("UNITY_DATA", System.IO.Path.Combine(_Dir, "client"));
    }

    public virtual void Dispose()
    {
        SingleTon<SocketMgr>.Instance.DisConnect();
        EngineLoop.Reset();
        _Srv.Stop();
        Environment.SetEnvironmentVariable("GAME_HTTP", null);
        Environment.SetEnvironmentVariable("GAME_SOCKET_PORT", null);
        Environment.SetEnvironmentVariable("UNITY_DATA", null);
        Directory.Delete(_Dir, true);
    }

    // The server on these ports (0: free ones), its data kept across restarts, and the game
    // pointed at it.
    protected void StartServer(int nHttp, int nSocket)
    {
        _Srv = GameServer.Start(nHttp, nSocket, Key, System.IO.Path.Combine(_Dir, "server"));
        Environment.SetEnvironmentVariable("GAME_HTTP", "http://127.0.0.1:" + _Srv.HttpPort + "/");
        Environment.SetEnvironmentVariable("GAME_SOCKET_PORT", _Srv.SocketPort.ToString());
    }

    // A request to the server as the game sends it (AES-encrypted form post); returns the answer's Data.
    protected JsonNode Post(string path, object request)
    {
        FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["Data"] = CryptUtil.AESEncryptString(JsonSerializer.Serialize(request), Key)
        });
        string body = s_Http.PostAsync("http://127.0.0.1:" + _Srv.HttpPort + "/" + path, form).Result.Content.ReadAsStringAsync().Result;
        return JsonNode.Parse(CryptUtil.AESDecryptString(body, Key))["Data"];
    }

    // The game started as its first scene does: SystemMgr boots and logs in, as the guest of this
    // id when one is given, else as the saved login (a new device: its own guest).
    protected static void Boot(string id = null)
    {
        if (id != null)
        {
            SingleTon<PrefsMgr>.Instance.SetLoginType("Guest");
            SingleTon<PrefsMgr>.Instance.SetLoginID(id);
        }
        new GameObject("SystemMgr").AddComponent<SystemMgr>();
    }

    // Frames until done(); the login's popups are closed as a player would.
    protected static bool Play(Func<bool> done, float seconds, float dt = 1f / 30f)
    {
        return EngineLoop.RunUntil(() =>
        {
            if (BaseWindow<AttendanceRewardMgr>.Instance.IsShow()) BaseWindow<AttendanceRewardMgr>.Instance.Click_Close();
            else if (BaseWindow<AttendanceMgr>.Instance.IsShow()) BaseWindow<AttendanceMgr>.Instance.Click_Close();
            return done();
        }, seconds, dt);
    }

    // The Stage scene is in and SystemMgr has made the object that drives it.
    protected static bool SceneIsStage()
    {
        return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Stage" && GameObject.Find("StageMgr") != null;
    }

    // The body run as on a device of this culture (de-DE: a comma as decimal separator).
    protected static void InCulture(string name, Action body)
    {
        CultureInfo kCulture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(name);
        try { body(); }
        finally { CultureInfo.CurrentCulture = kCulture; }
    }

    // The body given a listener on a free loopback port that takes connections and never answers.
    protected static void Silent(Action<TcpListener> body)
    {
        TcpListener kSilent = new TcpListener(IPAddress.Loopback, 0);
        kSilent.Start();
        try { body(kSilent); }
        finally { kSilent.Stop(); }
    }

    protected static PlayerMgr Player { get { return SingleTon<PlayerMgr>.Instance; } }

    protected static string Lang(int n)
    {
        return SingleTon<TableMgr>.Instance.GetLanguage(n);
    }

    protected string StatePath { get { return System.IO.Path.Combine(_Srv.DataDir, "state.json"); } }

    // A player's row as the server stored it in its state.json (null once deleted).
    protected JsonNode Saved(int idx)
    {
        return JsonNode.Parse(File.ReadAllText(StatePath))["Players"][idx.ToString()];
    }

    protected JsonNode Saved()
    {
        return Saved(_Idx);
    }

    // The server stopped, its saved player changed, and started again on the same ports.
    protected void EditPlayer(int idx, Action<JsonNode> edit)
    {
        _Srv.Stop();
        JsonNode kState = JsonNode.Parse(File.ReadAllText(StatePath));
        edit(kState["Players"][idx.ToString()]);
        File.WriteAllText(StatePath, kState.ToJsonString());
        StartServer(_Srv.HttpPort, _Srv.SocketPort);
    }

    // Another player's game on the socket, logged in as that player: frames as SocketMgr frames them.
    protected sealed class Sock : IDisposable
    {
        readonly TcpClient _Client;
        readonly NetworkStream _Stream;

        public Sock(int port, int idx)
        {
            _Client = new TcpClient("127.0.0.1", port);
            _Stream = _Client.GetStream();
            _Stream.ReadTimeout = 5000;
            Assert.Equal("connectok", (string)Read()["Func"]);
            Send(new { File = "./file/login", IDX = idx, Version = 100, UUID = "x", Type = "Guest", ID = "x" });
            Assert.Equal("ok", (string)Read()["Result"]);
        }

        public void Send(object msg)
        {
            byte[] payload = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(msg));
            _Stream.Write(BitConverter.GetBytes(payload.Length + 4));
            _Stream.Write(payload);
        }

        public JsonNode Read()
        {
            byte[] head = new byte[4];
            _Stream.ReadExactly(head);
            byte[] payload = new byte[BitConverter.ToInt32(head) - 4];
            _Stream.ReadExactly(payload);
            return JsonNode.Parse(Encoding.UTF8.GetString(payload));
        }

        public void Dispose()
        {
            _Client.Close();
        }
    }
}
