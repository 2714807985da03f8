// The boot and the login through SystemMgr: a new player against the server stand-in, and a server
// that answers "maintenance".
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class SystemTests : GameSession
{
    [Fact]
    public void NewPlayerLoginEndsInAttendanceReward()
    {
        Boot();

        Assert.True(EngineLoop.RunUntil(() => BaseWindow<AttendanceRewardMgr>.Instance.IsShow(), 60f));
        Assert.Equal("Guest", SingleTon<PrefsMgr>.Instance.GetLoginType());
        Assert.True(SingleTon<PlayerMgr>.Instance.GetIDX() > 0);
        Assert.Equal(0, SingleTon<PlayerMgr>.Instance.Tuto);
    }

    [Fact]
    public void MaintenanceStopsWithItsMessage()
    {
        // A server that answers every request with Maintenance 1.
        System.Net.Sockets.TcpListener kFree = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        kFree.Start();
        // Binding port 0 lets the OS pick a free port; the listener is stopped at once so
        // HttpListener can take that port.
        int nPort = ((IPEndPoint)kFree.LocalEndpoint).Port, nRequests = 0;
        kFree.Stop();
        HttpListener kHttp = new HttpListener();
        kHttp.Prefixes.Add("http://127.0.0.1:" + nPort + "/");
        kHttp.Start();
        // The reply is encrypted with Key from the session, and every request gets the same body.
        string szAnswer = CryptUtil.AESEncryptString("{\"Check\":{\"Hack\":\"\",\"Version\":\"0\",\"Maintenance\":\"1\",\"User\":\"\"},\"Data\":{}}", Key);
        Task.Run(() =>
        {
            while (kHttp.IsListening)
            {
                HttpListenerContext ctx;
                // GetContext throws once Stop is called in the finally block, which ends this
                // background loop.
                try { ctx = kHttp.GetContext(); } catch (Exception) { return; }
                // Interlocked is used because the count is written on this worker thread and read
                // by the test thread.
                Interlocked.Increment(ref nRequests);
                byte[] bytes = Encoding.UTF8.GetBytes(szAnswer);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        });
        try
        {
            // This must be set before Boot so the client sends its requests to this listener.
            Environment.SetEnvironmentVariable("GAME_HTTP", "http://127.0.0.1:" + nPort + "/");
            Boot();

            Assert.True(EngineLoop.RunUntil(() => BaseWindow<OneButtonMgr>.Instance.IsShow(), 60f));
            // This extra second lets any further request arrive, so the count of 1 below also
            // shows the client stopped after the maintenance answer.
            EngineLoop.Run(1f);

            Assert.Equal(SingleTon<TableMgr>.Instance.GetLanguage(56), BaseWindow<OneButtonMgr>.Instance._Label[0].text);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(1, nRequests);
            // An IDX of 0 means no player was logged in.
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
