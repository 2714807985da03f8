/*
 * PVP and rankings through the game's own code: the game boots and logs in to the server stand-in
 * as one account; the other accounts are made on the server as their own devices, and an attack by
 * one of them comes on its own socket, as its game would send it.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class PvpTests : GameSession
{
    public override void Dispose()
    {
        // the battle pause is a static of the game's
        StageMgr.m_bStoped = false;
        base.Dispose();
    }

    // An account of another device, past the tutorial; id is its device, login id and name.
    int Other(string id, int stage = 0, int total = 0, int dungeon = 0)
    {
        int idx = int.Parse((string)Post("Login.php", new { Version = 100, UUID = id, Type = "Guest", ID = id })["IDX"]);
        Post("UpdateTuto.php", new { UUID = id, IDX = idx, Tuto = 2 });
        Post("UpdatePlayer.php", new { UUID = id, IDX = idx, P_Name = id });
        Post("UpdateStage.php", new { UUID = id, IDX = idx, STAGE = stage, GOLD = 0.0, P_TotalStage = total });
        if (dungeon > 0)
        {
            Post("UpdateDungeon.php", new { UUID = id, IDX = idx, D_Group = 1, D_Level = dungeon });
        }
        return idx;
    }

    JsonNode MyLogin()
    {
        return Post("Login.php", new { Version = 100, UUID = SystemInfo.deviceUniqueIdentifier, Type = "Guest", ID = "pvp-me" });
    }

    // This game's account (past the tutorial, with resource 2), booted and in the Stage scene.
    void Enter(int stage = 0, int res2 = 0)
    {
        if (_Idx == 0)
        {
            _Idx = int.Parse((string)MyLogin()["IDX"]);
            string uuid = SystemInfo.deviceUniqueIdentifier;
            Post("UpdateTuto.php", new { UUID = uuid, IDX = _Idx, Tuto = 2 });
            Post("UpdateStage.php", new { UUID = uuid, IDX = _Idx, STAGE = stage, GOLD = 0.0, P_TotalStage = stage });
            Post("AddResource.php", new { UUID = uuid, IDX = _Idx, Type = 2, Count = (double)res2 });
        }
        Boot("pvp-me");
        Assert.True(Play(() => InStage(SystemMgr.GAMEMODE.NORMAL), 90f));
    }

    // Frames in small steps until done(): a server's answer comes in real time.
    static bool Net(Func<bool> done)
    {
        return Play(done, 5f, 1f / 1000);
    }

    static bool InStage(SystemMgr.GAMEMODE eMode)
    {
        return SceneIsStage() && SingleTon<StageMgr>.Instance.m_StageReady && SingleTon<SystemMgr>.Instance.m_Mode == eMode;
    }

    static RankingMgr Board { get { return BaseWindow<RankingMgr>.Instance; } }

    // The board's row of a player, once the server's page is in.
    static RankingItem Row(int idx)
    {
        Assert.True(Net(() => Board.m_Ranklist.Exists(r => r._IDX == idx)));
        return (RankingItem)Board._DynamicScroll[1].GetItem(Board.m_Ranklist.FindIndex(r => r._IDX == idx));
    }

    // Another player's game beating a defender: its fight result on its own socket.
    void Beat(int attacker, int defender)
    {
        using Sock kSock = new Sock(_Srv.SocketPort, attacker);
        kSock.Send(new { File = "./file/pvpresult", IDX = attacker, C_POINT = 30, Result = 0, resourcetype = 0, count = 0, t_IDX = defender, challenge = 0 });
        Assert.Equal("pvpresult", (string)kSock.Read()["Func"]);
    }

    JsonNode Pvp(string id, int idx)
    {
        return Post("Ranking.php", new { UUID = id, IDX = idx, Number = 0 })["MYPVP"];
    }

    JsonNode MyPvp()
    {
        return Pvp(SystemInfo.deviceUniqueIdentifier, _Idx);
    }

    // ---- J40 ----

    [Fact]
    public void TheRankingBoardPagesSortsAndShowsTheDefenceLog()
    {
        int raider = Other("raider");
        for (int i = 0; i < 39; i++)
        {
            Other("p" + i);
        }
        Enter(0, 100);
        Beat(raider, _Idx);

        Board.Show();
        Assert.True(Net(() => Board.m_Ranklist.Count == 30));
        Assert.Equal("raider", Board.m_Ranklist[0].szname);
        Assert.Equal(41, Board.MyRank);
        Assert.Equal("0", Board.Label_Count.text);

        // the next page holds ranks 31 to 41, the last one mine; back again to the top
        Board.Click_Next();
        Assert.True(Net(() => Board.m_Ranklist.Count == 11));
        Assert.Equal(31, Board.m_Ranklist[0].nRanking);
        Assert.Equal(_Idx, Board.m_Ranklist[10]._IDX);
        Assert.Equal("1", Board.Label_Count.text);
        Board.Click_Prev();
        Assert.True(Net(() => Board.m_Ranklist.Count == 30));

        // sorted to my rank: the list from ten above me, without paging
        Board.Click_Sort();
        Assert.True(Net(() => Board.m_Ranklist.Count == 11 && Board.m_Ranklist[0].nRanking == 31));
        Assert.Equal(Lang(138), GameObject.Find("Label_Sort").GetComponent<UILabel>().text);
        Assert.False(Board.Sprite_page.activeSelf);

        // the defence log: the raider won and took a tenth of my resource 2, shown in red
        Board.Click_MyAttack();
        Assert.True(Net(() => Board.m_Ranklist.Count == 1));
        RankingItem kRow = (RankingItem)Board._DynamicScroll[1].GetItem(0);
        Assert.Equal("raider", kRow.Label_NickName.text);
        Assert.True(kRow.Texture_lose.activeSelf);
        Assert.Equal("[ff0000]-10", kRow.Label_Mpney2Count.text);

        // closed and opened again: the top list comes back
        Board.Click_Close();
        Board.Show();
        Assert.True(Net(() => Board.m_Ranklist.Count == 30));
    }

    // ---- J41 ----

    [Fact]
    public void AChallengeOutOfRangeOrOnAShieldIsRefusedAndOneInRangeStartsTheMatch()
    {
        int top = Other("top");
        int far = Other("far");
        for (int i = 0; i < 29; i++)
        {
            Other("p" + i);
        }
        int shielded = Other("shielded");
        int foe = Other("foe");
        Beat(top, shielded);
        Enter();
        Board.Show();

        // rank 2 against my 34: more than the server's 30 ranks apart
        Row(far).OnPVP();
        Assert.True(BaseWindow<OneButtonMgr>.Instance.IsShow());
        Assert.Equal(Lang(592), BaseWindow<OneButtonMgr>.Instance._Label[0].text);
        BaseWindow<OneButtonMgr>.Instance.Click_Close();

        Board.Click_Next();
        Assert.True(Net(() => Board.m_Ranklist.Count == 4));
        Row(shielded).OnPVP();
        Assert.Equal(Lang(575), BaseWindow<OneButtonMgr>.Instance._Label[0].text);
        BaseWindow<OneButtonMgr>.Instance.Click_Close();
        Assert.Equal(SystemMgr.GAMEMODE.NORMAL, SingleTon<SystemMgr>.Instance.m_Mode);

        // the opponent's army comes and the scene reloads as the match
        Row(foe).OnPVP();
        Reload(SystemMgr.GAMEMODE.PVP);
        Assert.Equal(foe, SingleTon<PvpMgr>.Instance.IDX);
        Assert.Equal("foe", SingleTon<PvpMgr>.Instance.GetName());
        Assert.True(SingleTon<NPCMgr>.Instance.GetMobNPC(0) is StageNPC2);
    }

    // ---- J42 ----

    // Challenges the player from the board and waits for the match.
    void Challenge(int idx)
    {
        Board.Show();
        Row(idx).OnPVP();
        Reload(SystemMgr.GAMEMODE.PVP);
    }

    // Frames until this Stage scene has gone and the next one is ready in that mode.
    static void Reload(SystemMgr.GAMEMODE eMode, float seconds = 90f)
    {
        StageMgr kOld = SingleTon<StageMgr>.Instance;
        Assert.True(Play(() => kOld == null && InStage(eMode), seconds));
    }

    [Fact]
    public void AMatchPlaysToItsEndTheSocketSettlesItAndTheGameGoesBack()
    {
        int foe = Other("foe");
        Enter();
        Challenge(foe);
        PVPUI kPVP = BaseWindow<PVPUI>.Instance;

        // the time limit or the kill goal ends it; the result pictures' tweens lead back to the stage
        Assert.True(Play(() => kPVP.Sprite_PVPResult.activeSelf, 150f, 0.1f));
        Assert.True(kPVP.Texture_Win.activeSelf || kPVP.Texture_Lose.activeSelf || kPVP.Texture_Draw.activeSelf);
        Reload(SystemMgr.GAMEMODE.NORMAL);
        JsonNode mine = MyPvp();
        Assert.Contains((string)mine["POINT"], new[] { "30", "10", "15" });
    }

    [Fact]
    public void AnOpponentsSummonHitsAtItsSkillLevelAndStopsShortOfItsTarget()
    {
        // the opponent fields character 1 with its first skill at level 3 and casts it by auto-skill
        int foe = Other("foe");
        Post("UpdateChar.php", new { UUID = "foe", IDX = foe, C_IDX = 1, C_Lv = 1, C_Weapon = 5, C_Grade = 1, C_Skill0 = 3, C_Skill1 = 0, C_Selected = -1 });
        Post("UpdatePlayer.php", new { UUID = "foe", IDX = foe, P_Char0 = 1, p_AutoSkilltime = DateTime.Now.AddHours(1).Ticks });
        Enter();
        // that skill summons a helper (none ships)
        TableMgr.Skill kSkill = SingleTon<TableMgr>.Instance.GetSkill(SingleTon<TableMgr>.Instance.GetCharSkill(1, 0));
        kSkill.summon = "Helper";
        Challenge(foe);
        // the battle held and my character unhurt by the skill's own hit
        SingleTon<StageMgr>.Instance.Play(false);
        SingleTon<NPCMgr>.Instance.GetCharList(0).Mujuk = true;

        CWAI kUnit = null;
        // the first auto-skill round comes before the battle and fails; the next one casts
        Assert.True(Play(() => (kUnit = UnityEngine.Object.FindObjectOfType<CWAI>()) != null, 90f));
        Assert.Equal(10f + kSkill.damage * 3, kUnit.m_Damage);

        // 6 units off my only character, its target: after a second it follows and stops 4 short
        Vector3 vChar = SingleTon<NPCMgr>.Instance.GetCharList(0).transform.position;
        kUnit.transform.position = vChar + new Vector3(6f, 0f, 0f);
        EngineLoop.Run(1.8f);
        Vector3 vAt = kUnit.transform.position;
        EngineLoop.Run(0.1f);
        Assert.Equal(vAt, kUnit.transform.position);
        Assert.InRange(Vector3.Distance(new Vector3(vAt.x, vChar.y, vAt.z), vChar), 2.5f, 4f);
    }

    // The goal reached by one side: what NPC.Die counts as units go down.
    void Finish(int idx, bool bWin)
    {
        Challenge(idx);
        for (int i = 0; i < SingleTon<PvpMgr>.Instance.m_kPVP.GoalKillCount; i++)
        {
            if (bWin) BaseWindow<PVPUI>.Instance.AddEnemyKill();
            else BaseWindow<PVPUI>.Instance.AddAllyKill();
        }
        Reload(SystemMgr.GAMEMODE.NORMAL);
    }

    [Fact]
    public void ALossGivesTheDefenderPointsAndAWinTakesThemAndShieldsIt()
    {
        int foe = Other("foe");
        Enter();

        Finish(foe, false);
        Assert.True(Net(() => (string)MyPvp()["C_LOSS"] == "1"));
        Assert.Equal("10", (string)MyPvp()["POINT"]);
        Assert.Equal("10", (string)Pvp("foe", foe)["POINT"]);
        Assert.Equal("1", (string)Pvp("foe", foe)["C_WIN"]);
        Assert.Equal("", (string)Pvp("foe", foe)["C_Detecttime"]);

        Finish(foe, true);
        Assert.True(Net(() => (string)MyPvp()["C_WIN"] == "1"));
        Assert.Equal("40", (string)MyPvp()["POINT"]);
        Assert.Equal("0", (string)Pvp("foe", foe)["POINT"]);
        Assert.True(DateTime.Parse((string)Pvp("foe", foe)["C_Detecttime"]) > DateTime.Now);
    }

    // ---- J43 ----

    [Fact]
    public void AnAttackedPlayerOnlineGetsTheNoticeAndTakesRevenge()
    {
        int raider = Other("raider");
        Enter(0, 100);
        // the socket connects and logs in after the login, in real time
        System.Diagnostics.Stopwatch kClock = System.Diagnostics.Stopwatch.StartNew();
        Play(() => kClock.Elapsed.TotalSeconds > 2, 60f, 1f / 1000);
        Beat(raider, _Idx);

        PvpResultMgr kNotice = BaseWindow<PvpResultMgr>.Instance;
        Assert.True(Net(() => kNotice.IsShow()));
        Assert.Equal(90, SingleTon<PlayerMgr>.Instance.GetResource(2));
        Assert.Equal(string.Format(Lang(506), "raider"), kNotice.Label_Disc.text);
        Assert.True(kNotice.Texture_Lose.activeSelf);
        Assert.Equal("[ff0000]-10", kNotice.Label_money2Count.text);

        // the notice stays over a stage that ends and reloads
        SingleTon<SystemMgr>.Instance.MoveScene("Stage");
        Reload(SystemMgr.GAMEMODE.NORMAL);
        Assert.True(kNotice.IsShow());

        kNotice.Challenge();
        Reload(SystemMgr.GAMEMODE.PVP);
        Assert.Equal(raider, SingleTon<PvpMgr>.Instance.IDX);
        Assert.Equal("raider", SingleTon<PvpMgr>.Instance.GetName());
    }

    // ---- J44 ----

    [Fact]
    public void TotalRankingsListDungeonBestStageAndSummedStage()
    {
        int deep = Other("deep", 5, 500, 7);
        Other("far", 50, 100, 1);
        Enter(20);
        // the battle held, so that no stage won or lost reloads the scene under the popup
        SingleTon<StageMgr>.Instance.Play(false);
        TotalRankingMgr kTotal = BaseWindow<TotalRankingMgr>.Instance;
        Func<string> order = () => string.Join(",", kTotal.m_Ranklist.ConvertAll(r => r.szname == "" ? "me" : r.szname));

        kTotal.Show();
        Assert.True(Net(() => order() == "deep,far,me"));
        Assert.Equal(3, kTotal.MyRank);
        kTotal.Click_MyAttack();
        Assert.True(Net(() => order() == "far,me,deep"));
        Assert.Equal(2, kTotal.MyRank);
        kTotal.Click_SumStage();
        Assert.True(Net(() => order() == "deep,far,me"));
        Assert.Equal(string.Format("X{0}", SingleTon<TableMgr>.Instance.RankingRewardTable[0].sumstage), kTotal.RewardItemCount[0].text);

        // a challenge from the top row, in range, starts the match
        kTotal.Click_Pvp();
        Assert.True(Net(() => order() == "deep,far,me"));
        ((TotalRankingItem)kTotal._DynamicScroll[0].GetItem(0)).OnPVP();
        Reload(SystemMgr.GAMEMODE.PVP);
        Assert.Equal(deep, SingleTon<PvpMgr>.Instance.IDX);
    }

    // ---- J45 ----

    [Fact]
    public void ANewSeasonPaysTheLastSeasonsRankingRewardOnce()
    {
        int foe = Other("foe");
        Enter();
        Beat(_Idx, foe);
        EngineLoop.Reset();

        // a week on, the next login gets the reward of last season's ranks
        _Srv.Days = 7;
        Boot("pvp-me");
        RankingRewardMgr kReward = BaseWindow<RankingRewardMgr>.Instance;
        Assert.True(Play(() => kReward.IsShow(), 90f));
        Assert.Equal(1, kReward.m_Ranking);
        Assert.Same(SingleTon<TableMgr>.Instance.RankingRewardTable[0], kReward.m_RankingReward);
        Assert.Equal("2", (string)Post("Login.php", new { Version = 100, UUID = "foe", Type = "Guest", ID = "foe" })["RANK"]);

        // the gems of the PVP row and of both stage rankings (second place each)
        kReward.Click_Close();
        int nGems = kReward.m_RankingReward.ItemCount1 + 2 * SingleTon<TableMgr>.Instance.RankingRewardTable[1].sumstage;
        Assert.True(Play(() => InStage(SystemMgr.GAMEMODE.NORMAL), 90f));
        Assert.Equal(nGems, SingleTon<PlayerMgr>.Instance.GetResource(1));
        Assert.True(Net(() => (string)MyLogin()["Player"][0]["P_Resource1"] == nGems.ToString()));
        Assert.Equal("0", (string)MyPvp()["POINT"]);

        // claimed: the next login brings no reward
        EngineLoop.Reset();
        Enter();
        Assert.False(BaseWindow<RankingRewardMgr>.Instance.IsShow());
    }
}
