/*
 * The Stage scene through the game's own code: the game boots and logs in to the server stand-in
 * (in-process) and plays stages in frames, on the path data that ships as prefab data.
 */
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class StageTests : GameSession
{
    // A login from this device, as the game's own: the server takes a request from another
    // device as a duplicate login.
    JsonNode ServerLogin(string id)
    {
        return Post("Login.php", new { Version = 100, UUID = SystemInfo.deviceUniqueIdentifier, Type = "Guest", ID = id });
    }

    // An account past the tutorial at this stage with a team of 1 to 4, then the game booted and
    // logged in to it.
    void Boot(string id, int stage, int energy = 0, int team = 1)
    {
        int idx = int.Parse((string)ServerLogin(id)["IDX"]);
        string uuid = SystemInfo.deviceUniqueIdentifier;
        Post("UpdateTuto.php", new { UUID = uuid, IDX = idx, Tuto = 2 });
        Post("UpdateStage.php", new { UUID = uuid, IDX = idx, STAGE = stage, GOLD = 0.0, P_TotalStage = stage });
        Post("AddResource.php", new { UUID = uuid, IDX = idx, Type = 4, Count = (double)energy });
        for (int i = 1; i < team; i++)
        {
            Post("UpdateChar.php", new { UUID = uuid, IDX = idx, C_IDX = i, C_Lv = 1, C_Weapon = i });
            Post("UpdatePlayer.php", new Dictionary<string, object> { ["UUID"] = uuid, ["IDX"] = idx, ["P_Char" + i] = i });
        }
        Boot(id);
    }

    [Fact]
    public void AWonStageAddsTheStageAndGoldAndTheServerGetsIt()
    {
        Boot("stage-win", 0);
        Assert.True(Play(() => SceneIsStage() && SingleTon<StageMgr>.Instance.m_StageReady, 30f));
        double dGold = SingleTon<PlayerMgr>.Instance.GetResource(0);

        Assert.True(Play(() => SingleTon<PlayerMgr>.Instance.GetStage() == 1, 300f));
        Assert.True(SingleTon<PlayerMgr>.Instance.GetResource(0) > dGold);

        // the blind fades out, the scene reloads one stage on and the save reaches the server
        StageMgr kFirst = SingleTon<StageMgr>.Instance;
        Assert.True(Play(() => kFirst == null && SceneIsStage() && SingleTon<StageMgr>.Instance.m_StageReady, 30f));
        Assert.Equal(1, SingleTon<PlayerMgr>.Instance.GetStage());
        Assert.True(Play(() => (string)ServerLogin("stage-win")["Player"][0]["P_Stage"] == "1", 30f));
    }

    [Fact]
    public void ATeamWipedOutReloadsTheSameStage()
    {
        // mobs at the next to last stage outlast and outgun a new team
        Boot("stage-lose", 9998);
        Assert.True(Play(() => SceneIsStage() && SingleTon<StageMgr>.Instance.m_StageReady, 30f));
        StageMgr kFirst = SingleTon<StageMgr>.Instance;

        Assert.True(Play(() => kFirst == null, 300f));
        Assert.True(Play(() => SceneIsStage() && SingleTon<StageMgr>.Instance.m_StageReady, 30f));
        Assert.Equal(9998, SingleTon<PlayerMgr>.Instance.GetStage());
        Assert.Equal(SystemMgr.GAMEMODE.NORMAL, SingleTon<SystemMgr>.Instance.m_Mode);
    }

    [Fact]
    public void TheTutorialDungeonClearedEndsTheTutorial()
    {
        // on a device whose decimal separator is a comma, with an equipment value saved
        int idx = int.Parse((string)ServerLogin("stage-tuto")["IDX"]);
        Post("UpdateEquip.php", new { UUID = SystemInfo.deviceUniqueIdentifier, IDX = idx, E_IDX = 0, E_Lv = 1, E_Cnt = 1, E_Char1 = -1, E_Char2 = -1, E_Value = 1.5 });
        InCulture("de-DE", () =>
        {
            Boot("stage-tuto");
            Assert.True(Play(() => SceneIsStage() && SingleTon<StageMgr>.Instance.m_StageReady, 30f));
            Assert.Equal(SystemMgr.GAMEMODE.TUTO_DUNGEON, SingleTon<SystemMgr>.Instance.m_Mode);

            Assert.True(Play(() => SingleTon<SystemMgr>.Instance.m_Mode == SystemMgr.GAMEMODE.NORMAL, 300f));
        });
        Assert.Equal(2, SingleTon<PlayerMgr>.Instance.Tuto);
        Assert.Equal(0, SingleTon<PlayerMgr>.Instance.GetStage());
        // the saved profile put back after the tutorial reads the value as saved
        Assert.Equal(1.5f, SingleTon<PlayerMgr>.Instance.GetEquipValue(0));
        StageMgr kTutorial = SingleTon<StageMgr>.Instance;
        Assert.True(Play(() => kTutorial == null && SceneIsStage() && SingleTon<StageMgr>.Instance.m_StageReady, 30f));
        Assert.True(Play(() => (string)ServerLogin("stage-tuto")["Tuto"] == "2", 30f));
    }

    [Fact]
    public void ADungeonSpendsEnergyAndAWinMovesItsLevelUpOnTheWayBack()
    {
        Boot("stage-dungeon", 0, 10, 4);
        Assert.True(Play(() => SceneIsStage() && SingleTon<StageMgr>.Instance.m_StageReady, 30f));
        TableMgr.Dungeon kRow = SingleTon<TableMgr>.Instance.DungeonTable.Find(d => d.Group >= 0 && d.Level == 1);

        // what DungeonItem.Enter and the team's OK button do
        BaseWindow<DungeonMgr>.Instance.SetDungeon(kRow);
        BaseWindow<CharMgr>.Instance.Show();
        BaseWindow<CharMgr>.Instance.Click_OK();
        Assert.Equal(10 - kRow.NeedEnergy, SingleTon<PlayerMgr>.Instance.GetResource(PlayerMgr.RESOURCE.ENERGY));

        StageMgr kFirst = SingleTon<StageMgr>.Instance;
        Assert.True(Play(() => kFirst == null && SceneIsStage() && SingleTon<StageMgr>.Instance.m_StageReady, 30f));
        Assert.Equal(SystemMgr.GAMEMODE.DUNGEON, SingleTon<SystemMgr>.Instance.m_Mode);
        Assert.True(Play(() => BaseWindow<DungeonUI>.Instance.Sprite_GameEventSuccess.activeSelf, 300f));

        kFirst = SingleTon<StageMgr>.Instance;
        BaseWindow<DungeonUI>.Instance.Click_Exit();
        Assert.True(Play(() => kFirst == null && SceneIsStage() && SingleTon<StageMgr>.Instance.m_StageReady, 30f));
        Assert.Equal(SystemMgr.GAMEMODE.NORMAL, SingleTon<SystemMgr>.Instance.m_Mode);
        Assert.Equal(2, BaseWindow<DungeonMgr>.Instance.GetDungeonlevel(kRow.Group));
        Assert.True(Play(() => ServerLogin("stage-dungeon")["Dungeon"].ToJsonString().Contains("\"D_Level\":\"2\""), 30f));
    }
}
