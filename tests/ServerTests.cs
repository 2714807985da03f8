/*
 * Tests of the game server stand-in, driven through its protocol as the client talks it:
 * AES-encrypted form posts to *.php and length-prefixed JSON frames on the socket.
 */
using System;
using System.Text.Json.Nodes;
using Xunit;

public class ServerTests : GameSession
{
    int Login(string id)
    {
        return int.Parse((string)Post("Login.php", new { Version = 100, UUID = id, Type = "Guest", ID = id })["IDX"]);
    }

    [Fact]
    public void LoginCreatesAnAccountAndALaterLoginGetsTheSavesBack()
    {
        JsonNode first = Post("Login.php", new { Version = 100, UUID = "dev1", Type = "Guest", ID = "dev1" });
        Assert.Equal("0", (string)first["Tuto"]);
        int idx = int.Parse((string)first["IDX"]);
        Assert.NotEqual(idx, Login("dev2"));
        Post("UpdateTuto.php", new { UUID = "dev1", IDX = idx, Tuto = 2 });
        Post("UpdateStage.php", new { UUID = "dev1", IDX = idx, STAGE = 12, GOLD = 3456.0, P_TotalStage = 40 });
        Post("AddResource.php", new { UUID = "dev1", IDX = idx, Type = 1, Count = 50.0 });

        _Srv.Stop();
        StartServer(0, 0);
        JsonNode again = Post("Login.php", new { Version = 100, UUID = "dev1", Type = "Guest", ID = "dev1" });

        Assert.Equal(idx.ToString(), (string)again["IDX"]);
        Assert.Equal("2", (string)again["Tuto"]);
        Assert.Equal("12", (string)again["Player"][0]["P_Stage"]);
        Assert.Equal("3456", (string)again["Player"][0]["P_Resource0"]);
        Assert.Equal("50", (string)again["Player"][0]["P_Resource1"]);
    }

    [Fact]
    public void PvpResultMovesThePointsAndResourcesOfBothPlayers()
    {
        int a = Login("a");
        int d = Login("d");
        Post("AddResource.php", new { UUID = "a", IDX = a, Type = 2, Count = 100.0 });
        using Sock sa = new Sock(_Srv.SocketPort, a);
        using Sock sd = new Sock(_Srv.SocketPort, d);

        // d beats a for 30 points and takes a tenth of a's resource 2; then a beats d for 20.
        sd.Send(new { File = "./file/pvpresult", IDX = d, C_POINT = 30, Result = 0, resourcetype = 0, count = 0, t_IDX = a, challenge = 0 });
        Assert.Equal(10, (double)sd.Read()["Res2"]);
        JsonNode alarm = sa.Read();
        Assert.Equal("pvpalram", (string)alarm["Func"]);
        Assert.Equal(90, (double)alarm["Res2"]);
        sa.Send(new { File = "./file/pvpresult", IDX = a, C_POINT = 20, Result = 0, resourcetype = 0, count = 0, t_IDX = d, challenge = 1 });
        Assert.Equal(91, (double)sa.Read()["Res2"]);
        Assert.Equal(9, (double)sd.Read()["Res2"]);

        Assert.Equal("20", (string)Post("Ranking.php", new { UUID = "a", IDX = a, Number = 0 })["MYPVP"]["POINT"]);
        JsonNode mine = Post("Ranking.php", new { UUID = "d", IDX = d, Number = 0 })["MYPVP"];
        Assert.Equal("10", (string)mine["POINT"]);
        Assert.Equal("1", (string)mine["C_LOSS"]);
    }
}
