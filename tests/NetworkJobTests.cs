/*
 * The session jobs through the game's own code against the server stand-in (in-process): a
 * returning player's login, a table update, the socket session across a server restart, the
 * server's Check answers, the network error and retry, and the move to a PVP match and back. A new
 * player's login and the maintenance answer at login are in SystemTests; the tutorial and the move
 * to a dungeon and back are in StageTests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

public class NetworkJobTests : GameSession
{
    int ServerLogin(string szID, string szDevice = null)
    {
        return int.Parse((string)Post("Login.php", new { Version = 100, UUID = szDevice ?? szID, Type = "Guest", ID = szID })["IDX"]);
    }

    // An account past the tutorial, saved by the server before this device logs into it; then
    // the game boots and logs in (the server counted today's attendance, so it goes to the Stage).
    int Returning(string szID, int nStage, double dGold = 0, double dRes2 = 0)
    {
        int nIDX = ServerLogin(szID);
        Post("UpdateTuto.php", new { UUID = szID, IDX = nIDX, Tuto = 2 });
        Post("UpdateStage.php", new { UUID = szID, IDX = nIDX, STAGE = nStage, GOLD = dGold, P_TotalStage = nStage });
        Post("AddResource.php", new { UUID = szID, IDX = nIDX, Type = 2, Count = dRes2 });
        Boot(szID);
        Assert.True(Until(SceneIsStage));
        return nIDX;
    }

    // Frames until done() or the (wall-clock) time is up: the game's network timeouts are real time.
    static bool Until(Func<bool> done, float fSeconds = 30f)
    {
        Stopwatch kClock = Stopwatch.StartNew();
        while (!done() && kClock.Elapsed.TotalSeconds < fSeconds)
        {
            EngineLoop.Frame(0.1f);
            Thread.Sleep(2);
        }
        return done();
    }

    static void SetPrivate<T>(T kObject, string szField, object kValue)
    {
        typeof(T).GetField(szField, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(kObject, kValue);
    }

    // The game's PVP socket, SocketMgr's own.
    static Socket GameSocket()
    {
        return (Socket)typeof(SocketMgr).GetField("_Socket", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SingleTon<SocketMgr>.Instance);
    }

    // ---- J02 ----

    [Fact]
    public void AReturningPlayerGetsTheSavedProfileAndGoesStraightToTheStage()
    {
        Post("UpdateEquip.php", new { UUID = "back", IDX = ServerLogin("back"), E_IDX = 1, E_Lv = 1, E_Cnt = 1, E_Char1 = -1, E_Char2 = -1, E_Value = 1.5 });
        // on a device whose decimal separator is a comma
        int nIDX = 0;
        InCulture("de-DE", () => nIDX = Returning("back", 12, 3456, 70));

        Assert.Equal(nIDX, SingleTon<PlayerMgr>.Instance.GetIDX());
        Assert.Equal(2, SingleTon<PlayerMgr>.Instance.Tuto);
        Assert.Equal(12, SingleTon<PlayerMgr>.Instance.GetStage());
        Assert.Equal(3456, SingleTon<PlayerMgr>.Instance.GetResource(0));
        Assert.Equal(70, SingleTon<PlayerMgr>.Instance.GetResource(2));
        Assert.Equal(1.5f, SingleTon<PlayerMgr>.Instance.GetEquipValue(1));
        Assert.Equal(SystemMgr.GAMEMODE.NORMAL, SingleTon<SystemMgr>.Instance.m_Mode);
        Assert.False(BaseWindow<AttendanceRewardMgr>.Instance.IsShow());
    }

    // ---- J03 ----

    static string LanguageTable(string szCoupon)
    {
        string szShipped = File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Tables", "Language.csv"));
        return Regex.Replace(szShipped, "^91,.*$", "91," + szCoupon + "," + szCoupon, RegexOptions.Multiline);
    }

    [Fact]
    public void ANewerTableInTheDownloadFolderIsFetchedAtLoginAndKept()
    {
        string szDownload = System.IO.Path.Combine(_Dir, "server", "download");
        File.WriteAllText(System.IO.Path.Combine(szDownload, "Language.csv"), LanguageTable("Coupon v2"));
        File.WriteAllText(System.IO.Path.Combine(szDownload, "versions.txt"), "Language.csv 2\n");
        // The first fetch fails: the server stops once it has answered the login, before the game
        // reads the answer (frames wait while the login is out).
        PropertyInfo kPending = typeof(WWW).GetProperty("Pending", BindingFlags.NonPublic | BindingFlags.Static);
        Boot();
        for (int i = 0; i < 100 && !(bool)kPending.GetValue(null); i++)
            EngineLoop.Frame();
        Assert.True(SpinWait.SpinUntil(() => File.Exists(StatePath) && File.ReadAllText(StatePath).Contains("Guest:"), 10000));
        _Srv.Stop();
        Assert.True(Until(() => BaseWindow<NetWorkErrorMgr>.Instance.IsShow()));
        Assert.NotEqual("Coupon v2", Lang(91));

        // The next login fetches it.
        StartServer(_Srv.HttpPort, _Srv.SocketPort);
        SingleTon<SocketMgr>.Instance.DisConnect();
        EngineLoop.Reset();
        Boot();
        Assert.True(Until(() => SingleTon<PlayerMgr>.Instance.GetIDX() > 0 && Lang(91) == "Coupon v2"));
        Assert.Equal(2, PlayerPrefs.GetInt("Language.csv"));

        // The next boot loads the kept table, and the same version is not fetched again.
        File.WriteAllText(System.IO.Path.Combine(szDownload, "Language.csv"), LanguageTable("Coupon other"));
        SingleTon<SocketMgr>.Instance.DisConnect();
        EngineLoop.Reset();
        Boot();
        Assert.True(Until(() => BaseWindow<AttendanceRewardMgr>.Instance.IsShow()));
        Until(() => false, 1f);
        Assert.Equal("Coupon v2", Lang(91));
    }

    // ---- J04 ----

    [Fact]
    public void AfterTheServerRestartsTheSocketLogsInAgainAndGetsTheAttackAlarm()
    {
        int nAttacker = ServerLogin("sock-a");
        int nDefender = Returning("sock-d", 3, 0, 100);
        Socket kOld = GameSocket();
        Assert.True(kOld.Connected);

        _Srv.Stop();
        StartServer(_Srv.HttpPort, _Srv.SocketPort);
        // The closed connection is seen at once, sooner than two pings (30 s apart) would find it,
        // and the socket connects again and logs in.
        Assert.True(EngineLoop.RunUntil(() => GameSocket() is Socket kNew && kNew != kOld && kNew.Connected, 20f));
        Until(() => false, 1f);

        using Sock kAttacker = new Sock(_Srv.SocketPort, nAttacker);
        kAttacker.Send(new { File = "./file/pvpresult", IDX = nAttacker, C_POINT = 10, Result = 0, resourcetype = 0, count = 0, t_IDX = nDefender, challenge = 0 });

        Assert.True(Until(() => SingleTon<PlayerMgr>.Instance.GetResource(2) == 90));
        Assert.True(BaseWindow<PvpResultMgr>.Instance.IsShow());
    }

    [Fact]
    public void ASocketServerThatNeverAnswersIsLeftByTheTimeoutAndItsSocketClosed()
    {
        Silent(kSilent =>
        {
            Environment.SetEnvironmentVariable("GAME_SOCKET_PORT", ((IPEndPoint)kSilent.LocalEndpoint).Port.ToString());
            // The socket's 60 s real-time timeout, cut so that the test takes seconds.
            SetPrivate(SingleTon<SocketMgr>.Instance, "_TimeOut", 0.5f);
            Returning("silent", 3);
            Socket kOld = GameSocket();

            Assert.True(Until(() => GameSocket() != kOld));
            Assert.True(kOld.SafeHandle.IsClosed);
        });
    }

    // ---- J09 ----

    [Fact]
    public void ASpendOfANegativeAmountIsAHackAndTheGameQuits()
    {
        Returning("hack", 5, 0, 40);
        SingleTon<PlayerMgr>.Instance.UseResource(2, -1000, null);

        Assert.True(Until(() => BaseWindow<OneButtonMgr>.Instance.IsShow()));
        Assert.Equal(Lang(599), BaseWindow<OneButtonMgr>.Instance._Label[0].text);
        BaseWindow<OneButtonMgr>.Instance.Click_Close();
        Assert.True(EngineLoop.QuitRequested);
        // The server took nothing from it.
        Assert.Equal("40", (string)Post("Login.php", new { Version = 100, UUID = "hack", Type = "Guest", ID = "hack" })["Player"][0]["P_Resource2"]);
    }

    [Fact]
    public void ANewerVersionOnTheServerSendsThePlayerToTheStore()
    {
        _Srv.Version = 101;
        Boot();

        Assert.True(Until(() => BaseWindow<OneButtonMgr>.Instance.IsShow()));
        Assert.Equal(Lang(5), BaseWindow<OneButtonMgr>.Instance._Label[0].text);
        Assert.Equal(0, SingleTon<PlayerMgr>.Instance.GetIDX());
        BaseWindow<OneButtonMgr>.Instance.Click_Close();
        Assert.True(EngineLoop.QuitRequested);
        // The outdated client's login made no account.
        _Srv.Version = 0;
        Assert.Equal(1, ServerLogin("after"));
    }

    [Fact]
    public void ABlockedPlayerIsStoppedAtLogin()
    {
        int nIDX = ServerLogin("blocked");
        EditPlayer(nIDX, p => p["Blocked"] = true);
        Boot("blocked");

        Assert.True(Until(() => BaseWindow<OneButtonMgr>.Instance.IsShow()));
        Assert.Equal(Lang(57), BaseWindow<OneButtonMgr>.Instance._Label[0].text);
        Assert.Equal(0, SingleTon<PlayerMgr>.Instance.GetIDX());
        BaseWindow<OneButtonMgr>.Instance.Click_Close();
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void DuringMaintenanceASaveIsRefused()
    {
        int nIDX = Returning("maint", 8);
        _Srv.Maintenance = true;
        SingleTon<PlayerMgr>.Instance.SetStage(9);
        SingleTon<NetworkMgr>.Instance.UpdatePlayerStage();

        Assert.True(Until(() => BaseWindow<OneButtonMgr>.Instance.IsShow()));
        Assert.Equal(Lang(56), BaseWindow<OneButtonMgr>.Instance._Label[0].text);
        _Srv.Maintenance = false;
        Assert.Equal("8", (string)Post("Login.php", new { Version = 100, UUID = "maint", Type = "Guest", ID = "maint" })["Player"][0]["P_Stage"]);
    }

    [Fact]
    public void ALoginElsewhereTurnsThisDeviceBackIntoItsOwnGuest()
    {
        int nIDX = Returning("shared", 7);
        // The same account logs in on another device; this one opens its mailbox.
        ServerLogin("shared", "other-device");
        SingleTon<NetworkMgr>.Instance.SelectMail();

        Assert.True(Until(() => SingleTon<PlayerMgr>.Instance.GetIDX() > 0 && SingleTon<PlayerMgr>.Instance.GetIDX() != nIDX));
        Assert.Equal(Lang(6), BaseWindow<NetWorkErrorMgr>.Instance._Label[0].text);
        Assert.Equal("Guest", SingleTon<PrefsMgr>.Instance.GetLoginType());
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, SingleTon<PrefsMgr>.Instance.GetLoginID());
        Assert.Equal(0, SingleTon<PlayerMgr>.Instance.Tuto);
    }

    // ---- J56 (stage to dungeon to stage is in StageTests) ----

    [Fact]
    public void AChallengeMovesToThePvpStageAndLeavingItGoesBackToTheStage()
    {
        int nTarget = ServerLogin("pvp-target");
        Returning("pvp-me", 6);
        StageMgr kStage = SingleTon<StageMgr>.Instance;

        // What a ranking row's challenge button does.
        SingleTon<PvpMgr>.Instance.Create();
        SingleTon<NetworkMgr>.Instance.SendAskPVP(nTarget);
        Assert.True(Until(() => kStage == null && SceneIsStage() && SingleTon<SystemMgr>.Instance.m_Mode == SystemMgr.GAMEMODE.PVP));
        kStage = SingleTon<StageMgr>.Instance;

        // The pause button, confirmed.
        BaseWindow<PVPUI>.Instance.Click_PVPPause();
        BaseWindow<TwoButtonMgr>.Instance.Click_Accept();
        Assert.True(Until(() => kStage == null && SceneIsStage()));
        Assert.Equal(SystemMgr.GAMEMODE.NORMAL, SingleTon<SystemMgr>.Instance.m_Mode);
        Assert.Equal(6, SingleTon<PlayerMgr>.Instance.GetStage());
    }

    // ---- J10 ----

    [Fact]
    public void WithTheServerDownTheErrorPopupShowsAndTheGameLogsInAgainOnceItIsBack()
    {
        int nIDX = Returning("down", 4);
        // The socket's close races its connect callback, so a few rounds.
        for (int i = 0; i < 3; i++)
        {
            _Srv.Stop();
            SingleTon<NetworkMgr>.Instance.SelectMail();

            Assert.True(Until(() => BaseWindow<NetWorkErrorMgr>.Instance.IsShow()));
            Assert.Equal(Lang(2), BaseWindow<NetWorkErrorMgr>.Instance._Label[0].text);
            Assert.Equal(0f, Time.timeScale);
            // The button restarts; the login is sent again until it gets through, and the restart
            // that its answer makes closes the socket that the login began.
            BaseWindow<NetWorkErrorMgr>.Instance.Click_Close();
            Assert.True(Until(() => BaseWindow<NetWorkErrorMgr>.Instance.IsShow()));
            StartServer(_Srv.HttpPort, _Srv.SocketPort);
            Assert.True(Until(() => SingleTon<PlayerMgr>.Instance.Tuto == 0));
            Assert.True(Until(() => SingleTon<PlayerMgr>.Instance.Tuto == 2 && SceneIsStage()));
            Assert.False(BaseWindow<NetWorkErrorMgr>.Instance.IsShow());
            Assert.Equal(nIDX, SingleTon<PlayerMgr>.Instance.GetIDX());
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Until(() => GameSocket() is Socket { Connected: true }));
        }
    }

    [Fact]
    public void AServerThatNeverAnswersTimesOutToTheErrorPopup()
    {
        Silent(kSilent =>
        {
            Environment.SetEnvironmentVariable("GAME_HTTP", "http://127.0.0.1:" + ((IPEndPoint)kSilent.LocalEndpoint).Port + "/");
            // The 10 s real-time timeout, cut so that the test takes seconds.
            SetPrivate(SingleTon<NetworkMgr>.Instance, "_TimeOut", 0.5f);
            Boot();

            Assert.True(Until(() => BaseWindow<NetWorkErrorMgr>.Instance.IsShow()));
            Assert.Equal(Lang(3), BaseWindow<NetWorkErrorMgr>.Instance._Label[0].text);
            Assert.Equal(0f, Time.timeScale);
        });
    }
}
