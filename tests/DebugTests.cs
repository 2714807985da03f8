// The debug components started on their own, as their scenes would: test's number-format button,
// and NetworkTest's guest saves reaching the server stand-in, and its stop while a request is out.
extern alias Server;

using System.Linq;
using System.Net;
using System.Reflection;
using UnityEngine;
using Xunit;
using ServerState = Server::ServerStandIn.ServerState;

public class DebugTests : GameSession
{
    [Fact]
    public void TestButtonShowsAmountAndItsDollarForm()
    {
        test kTest = new GameObject("test").AddComponent<test>();
        EngineLoop.Frame();

        // The OnGUI button is Rect(0,0,100,100) in GUI space (top-left); taps count from bottom-left.
        Input.Tap(50, Screen.height - 50);
        EngineLoop.Frame();

        long nAmount = long.Parse(kTest.m_kText.text);
        Assert.Equal(0, nAmount % kTest.delta);
        Assert.Matches(@"^\$\d{1,3}(,\d{3})*\.00$", kTest.m_kText2.text);
        Assert.Equal(nAmount, long.Parse(kTest.m_kText2.text.Substring(1).Replace(",", "").Replace(".00", "")));
    }

    [Fact]
    public void NetworkTestSavesItsGuestOnTheServer()
    {
        new GameObject("NetworkTest").AddComponent<NetworkTest>();

        // A guest logs in, then UpdatePlayer.php and UpdateStage.php store name, stage and gold.
        Assert.True(EngineLoop.RunUntil(() => ServerState.Load(StatePath).Players.Values.Any(p =>
            p.Account.StartsWith("Guest:") && p.Player["P_Name"] == "Test" &&
            p.Player["P_Stage"] == "1" && p.Player["P_Resource0"] == "110"), 60f));
    }

    [Fact]
    public void NetworkTestSendsANameQueuedJustBeforeAStageUpdate()
    {
        NetworkTest kTest = new GameObject("NetworkTest").AddComponent<NetworkTest>();
        EngineLoop.Frame();
        // the first pass's login only
        kTest.StopCoroutine("Run");
        FieldInfo kIDX = typeof(NetworkTest).GetField("m_IDX", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.True(EngineLoop.RunUntil(() => (int)kIDX.GetValue(kTest) > 0, 30f));

        kTest.UpdatePlayerName();
        kTest.UpdatePlayerStage();
        Assert.True(EngineLoop.RunUntil(() => ServerState.Load(StatePath).Players.Values.Single().Player["P_Stage"] == "1", 30f));
        Assert.Equal("Test", ServerState.Load(StatePath).Players.Values.Single().Player["P_Name"]);
    }

    [Fact]
    public void NetworkTestStoppedWithARequestOutDoesNotQuit()
    {
        Silent(kSilent =>
        {
            System.Environment.SetEnvironmentVariable("GAME_HTTP", "http://127.0.0.1:" + ((IPEndPoint)kSilent.LocalEndpoint).Port + "/");
            NetworkTest kTest = new GameObject("NetworkTest").AddComponent<NetworkTest>();
            // its 10 s real-time limit, cut so that the test takes seconds
            typeof(NetworkTest).GetField("_TimeOut", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(kTest, 0.5f);
            Assert.True(EngineLoop.RunUntil(() => kSilent.Pending(), 10f));

            kTest.StopPost();
            EngineLoop.Run(2f);
            Assert.False(EngineLoop.QuitRequested);
        });
    }
}
