// The boot and the login through SystemMgr: a new player against the server stand-in, and a server
// that answers "maintenance".
extern alias Server;

using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using GameServer = Server::ServerStandIn.GameServer;

public class SystemTests : IDisposable
{
    const string Key = "YOUR_ENCRYPTION_KEY";

    readonly string m_szDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "systemtests-" + Guid.NewGuid().ToString("N"));

    public SystemTests()
    {
        EngineLoop.Reset();
        Directory.CreateDirectory(m_szDir);
        // A new device: its own empty PlayerPrefs.
        Environment.SetEnvironmentVariable("UNITY_DATA", System.IO.Path.Combine(m_szDir, "client"));
    }

    public void Dispose()
    {
        SingleTon<SocketMgr>.Instance.DisConnect();
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("GAME_HTTP", null);
        Environment.SetEnvironmentVariable("GAME_SOCKET_PORT", null);
        Environment.SetEnvironmentVariable("UNITY_DATA", null);
        Directory.Delete(m_szDir, true);
    }

    static void Boot()
    {
        new GameObject("SystemMgr").AddComponent<SystemMgr>();
    }

    [Fact]
    public void NewPlayerLoginEndsInAttendanceReward()
    {
        GameServer srv = GameServer.Start(0, 0, Key, System.IO.Path.Combine(m_szDir, "server"));
        try
        {
            Environment.SetEnvironmentVariable("GAME_HTTP", "http://127.0.0.1:" + srv.HttpPort + "/");
            Environment.SetEnvironmentVariable("GAME_SOCKET_PORT", srv.SocketPort.ToString());
            Boot();

            Assert.True(EngineLoop.RunUntil(() => BaseWindow<AttendanceRewardMgr>.Instance.IsShow(), 60f));
            Assert.Equal("Guest", SingleTon<PrefsMgr>.Instance.GetLoginType());
            Assert.True(SingleTon<PlayerMgr>.Instance.GetIDX() > 0);
            Assert.Equal(0, SingleTon<PlayerMgr>.Instance.Tuto);
        }
        finally
        {
            srv.Stop();
        }
    }

    [Fact]
    public void MaintenanceStopsWithItsMessage()
    {
        // A server that answers every request with Maintenance 1.
        System.Net.Sockets.TcpListener kFree = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        kFree.Start();
        int nPort = ((IPEndPoint)kFree.LocalEndpoint).Port, nRequests = 0;
        kFree.Stop();
        HttpListener kHttp = new HttpListener();
        kHttp.Prefixes.Add("http://127.0.0.1:" + nPort + "/");
        kHttp.Start();
        string szAnswer = CryptUtil.AESEncryptString("{\"Check\":{\"Hack\":\"\",\"Version\":\"0\",\"Maintenance\":\"1\",\"User\":\"\"},\"Data\":{}}", Key);
        Task.Run(() =>
        {
            while (kHttp.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = kHttp.GetContext(); } catch (Exception) { return; }
                Interlocked.Increment(ref nRequests);
                byte[] bytes = Encoding.UTF8.GetBytes(szAnswer);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        });
        try
        {
            Environment.SetEnvironmentVariable("GAME_HTTP", "http://127.0.0.1:" + nPort + "/");
            Boot();

            Assert.True(EngineLoop.RunUntil(() => BaseWindow<OneButtonMgr>.Instance.IsShow(), 60f));
            EngineLoop.Run(1f);

            Assert.Equal(SingleTon<TableMgr>.Instance.GetLanguage(56), BaseWindow<OneButtonMgr>.Instance._Label[0].text);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(1, nRequests);
            Assert.Equal(0, SingleTon<PlayerMgr>.Instance.GetIDX());

            // Its button quits.
            BaseWindow<OneButtonMgr>.Instance.Click_Close();
            Assert.True(EngineLoop.QuitRequested);
        }
        finally
        {
            kHttp.Stop();
        }
    }
}
