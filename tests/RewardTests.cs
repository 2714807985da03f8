/*
 * The reward and account jobs through the game's own code against the server stand-in (in-process):
 * missions, mail, the offline reward, attendance and daily diamonds, coupons, the name, the flag,
 * options, account link, logout and deletion, Escape, help, the reward displays and UI shown by game
 * variables. What the server holds is read from its state.json; a state a player can only reach
 * over days (an offline span, yesterday's attendance, a mail about to expire) is written there while
 * the server is stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact follows one path: it makes an account with server posts, uses EditPlayer for states
/// that only days could reach, boots the game under that login id, and waits for the Stage scene.
/// It then acts through the game's own windows and checks both the client's Player and the saved
/// server record, which Server polls until the client's queued posts have landed.
/// </summary>
public class RewardTests : GameSession
{
    // A guest account past the tutorial.
    int Account(string id)
    {
        // The server returns IDX as text, so the node is cast to string and parsed. The same id
        // serves as UUID and login id, and the facts later pass it to Boot.
        int idx = int.Parse((string)Post("Login.php", new { Version = 100, UUID = id, Type = "Guest", ID = id })["IDX"]);
        Post("UpdateTuto.php", new { UUID = id, IDX = idx, Tuto = 2 });
        return idx;
    }

    // Frames until the server's saved player passes the check (the client's queue posts one by one).
    bool Server(int idx, Func<JsonNode, bool> check)
    {
        // RunUntil polls up to 300 seconds, reading the saved record fresh each time. It gives
        // false if the check never passes, and the callers assert that result.
        return EngineLoop.RunUntil(() =>
        {
            try
            {
                return check(Saved(idx));
            }
            catch (Exception)
            {
                // Saved can return null, and a table the client has not written yet leaves
                // p["Rows"][...] null. Indexing on either throws, and this turns that into "not
                // yet" so polling goes on instead of failing at once.
                return false;
            }
        }, 300f);
    }

    /// <summary>
    /// A missing field converts to null, and null matches no expected text.
    /// </summary>
    static string Field(JsonNode p, string name)
    {
        return (string)p["Player"][name];
    }

    // A number the server keeps as text; NaN where there is none.
    static double Num(JsonNode n)
    {
        // InvariantCulture keeps "520.5" readable whatever the machine culture is. NaN equals
        // nothing, not even itself, so a missing value fails an == check without throwing.
        return n == null ? double.NaN : double.Parse((string)n, System.Globalization.CultureInfo.InvariantCulture);
    }

    static bool InStage()
    {
        // Unlike a check for a match, this accepts the ready Stage scene in any game mode.
        return SceneIsStage() && SingleTon<StageMgr>.Instance.m_StageReady;
    }

    // Frames until done(); the login's popups are left to the test.
    static bool Until(Func<bool> done, float seconds = 120f)
    {
        // Time-outs give false rather than throwing, so each call sits inside Assert.True.
        return EngineLoop.RunUntil(done, seconds);
    }

    /// <summary>
    /// Items are read by index until GetItem returns null, the end of the list. Only the first item
    /// of type T that passes match is returned. When nothing matches, the null makes the caller's
    /// next call, such as Click_Reward, throw.
    /// </summary>
    static T Row<T>(DynamicScroll kList, Func<T, bool> match) where T : DynamicScrollItem
    {
        for (int i = 0; kList.GetItem(i) != null; i++)
            if (kList.GetItem(i) is T kRow && match(kRow))
                return kRow;
        return null;
    }

    [Fact]
    public void MissionsPayTheirRewardsForDailyWeeklyAndAchievement()
    {
        int idx = Account("reward-mission");
        // With 200000 gold, the 100000 spent below is affordable, and total stage 10 is what
        // achievement 0 counts.
        Post("UpdateStage.php", new { UUID = "reward-mission", IDX = idx, STAGE = 10, GOLD = 200000.0, P_TotalStage = 10 });
        Post("AddResource.php", new { UUID = "reward-mission", IDX = idx, Type = 1, Count = 500.0 });
        Boot("reward-mission");
        Assert.True(Until(InStage));

        // progress: 50 diamonds (daily 2) and 100000 gold (weekly 1) spent; total stage 10 (achievement 0)
        Player.UseResource(1, 50, null);
        Player.UseResource(0, 100000, null);
        MissionMgr kMission = BaseWindow<MissionMgr>.Instance;
        kMission.Show();
        // The gold is taken after the spending and before the claims, so the later "greater" check
        // is measured against the post-spend balance.
        double dGold = Player.GetResource(0);

        kMission.Click_Daily();
        // Each tab switch refills the same scroll, _DynamicScroll[0], so the row is searched again
        // after every click.
        Row<MissionItem>(kMission._DynamicScroll[0], r => r.GetDBNum() == 2).Click_Reward();
        kMission.Click_Weekly();
        Row<MissionItem>(kMission._DynamicScroll[0], r => r.GetDBNum() == 1).Click_Reward();
        kMission.Click_Achieve();
        Row<MissionItem>(kMission._DynamicScroll[0], r => r.GetDBNum() == 0).Click_Reward();

        Assert.True(Player.GetResource(0) > dGold);
        // The first argument is the list (0 daily, 1 weekly, 2 achievement, in the order of the
        // tabs clicked above); the second is the mission number.
        Assert.Equal(1, Player.GetMissionLv(0, 2));
        Assert.Equal(1, Player.GetMissionLv(1, 1));
        Assert.Equal(1, Player.GetMissionLv(2, 0));
        // 500 - 50 spent + 50 (weekly) + 20 (achievement) diamonds
        Assert.True(Server(idx, p => (string)p["Rows"]["MissionDaily"]["2"]?["MD_Lv"] == "1" && (string)p["Rows"]["MissionWeekly"]["1"]?["MW_Lv"] == "1"
            && (string)p["Rows"]["MissionAchieve"]["0"]?["MA_Lv"] == "1" && Num(p["Player"]["P_Resource1"]) == 520));
    }

    [Fact]
    public void WeaponsCountOnceForTheMissionOfTheirType()
    {
        int idx = Account("reward-weapons");
        Boot("reward-weapons");
        Assert.True(Until(InStage));

        // a machine gun counts for its achievement (category 11), a shotgun not
        Player.AddWeaponCnt(9, 1);
        // Weapon 9 moves achievement 11 to 1.
        Assert.Equal(1.0, Player.GetMissionValue(2, 11));
        Player.AddWeaponCnt(13, 1);
        Assert.Equal(1.0, Player.GetMissionValue(2, 11));
        // Both weapons count for achievement 9, so it reaches 2, while 11 stays at 1 after weapon
        // 13.
        Assert.Equal(2.0, Player.GetMissionValue(2, 9));
        Assert.True(Server(idx, p => Num(p["Rows"]["MissionAchieve"]["11"]?["MA_Value"]) == 1 && Num(p["Rows"]["MissionAchieve"]["9"]?["MA_Value"]) == 2));
    }

    [Fact]
    public void GoldAndStageMissionProgressReachesTheServerWithTheStageUnderItsOwnMission()
    {
        // the weekly gold mission already holds 5000 from earlier days; today's daily none
        int idx = Account("reward-held");
        Post("UpdateStage.php", new { UUID = "reward-held", IDX = idx, STAGE = 3, GOLD = 200000.0, P_TotalStage = 3 });
        // The weekly row is seeded at level 0 with value 5000, standing for the earlier days.
        Post("UpdateMissionWeekly.php", new { UUID = "reward-held", IDX = idx, MW_IDX = 1, MW = 0, MW_Lv = 0, MW_Value = 5000.0 });
        Boot("reward-held");
        Assert.True(Until(InStage));

        // 1000 gold spent: weekly 1 goes from 5000 to 6000, and daily 1 goes from nothing to 1000.
        Player.UseResource(0, 1000, null);
        // UpdatePlayerStage is the send that carries this progress to the server.
        SingleTon<NetworkMgr>.Instance.UpdatePlayerStage();
        Assert.True(Server(idx, p => Num(p["Rows"]["MissionWeekly"]["1"]?["MW_Value"]) == 6000 && Num(p["Rows"]["MissionDaily"]["1"]?["MD_Value"]) == 1000));

        // a stage won counts the stage missions, sent with the stage
        Player.SetTotalStage(4);
        // Total stage is set to 4 before the win, and the server then holds 4 under achievement 0.
        // Daily 1 still reads 1000, which shows that the stage's send leaves the gold mission row
        // as it was.
        Player.AddStage(1, true);
        Assert.True(Server(idx, p => Num(p["Rows"]["MissionAchieve"]["0"]?["MA_Value"]) == 4 && Num(p["Rows"]["MissionDaily"]["1"]?["MD_Value"]) == 1000));
    }

    [Fact]
    public void MailIsClaimedAndAnExpiredOneRemoved()
    {
        int idx = Account("reward-mail");
        // Item 1 is resource 1, the diamonds the later checks read.
        Post("InsertMail.php", new { UUID = "reward-mail", IDX = idx, M_Title = "Gift", M_Info = "Gems", M_ItemIDX = 1, M_ItemValue = 100 });
        Post("InsertMail.php", new { UUID = "reward-mail", IDX = idx, M_Title = "Short", M_Info = "Soon gone", M_ItemIDX = 1, M_ItemValue = 5 });
        // Mail[1] is the second insert. Its time is set to ten seconds from now as Unix seconds in
        // text, so it expires while the box is open.
        EditPlayer(idx, p => p["Mail"][1]["M_Time"] = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 10).ToString());
        Boot("reward-mail");
        Assert.True(Until(InStage));

        MailMgr kMail = BaseWindow<MailMgr>.Instance;
        kMail.Show();
        // An item at index 1 means both mails are listed.
        Assert.True(Until(() => kMail._DynamicScroll[0].GetItem(1) != null));
        Assert.Equal("Gift", kMail.GetMailTitle(0));
        ((MailItem)kMail._DynamicScroll[0].GetItem(0)).Click_Get();
        Assert.Equal(100, Player.GetResource(1));

        // the short mail runs out while the box is open: frames at the real pace, since the mail
        // keeps the wall clock while a pending request's time-out counts frame time
        Assert.True(Until(() => { System.Threading.Thread.Sleep(30); return kMail._DynamicScroll[0].GetItem(0) == null; }, 30f));
        // The box is empty on the server and diamonds are 100. The claimed mail is gone, and the 5
        // of the expired one were never paid.
        Assert.True(Server(idx, p => p["Mail"].AsArray().Count == 0 && Num(p["Player"]["P_Resource1"]) == 100));
    }

    [Fact]
    public void OfflineRewardDoubledForGems()
    {
        int idx = Account("reward-offline");
        Post("AddResource.php", new { UUID = "reward-offline", IDX = idx, Type = 1, Count = 500.0 });
        // Unix seconds one hour back give the login an offline span to pay for.
        EditPlayer(idx, p => p["LastSeen"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3600);
        Boot("reward-offline");
        Assert.True(Until(() => BaseWindow<GameinfoMgr>.Instance.IsShow()));

        GameinfoMgr kInfo = BaseWindow<GameinfoMgr>.Instance;
        int nGold = int.Parse(kInfo._Label[1].text);
        Assert.True(nGold > 0);
        Assert.Equal("6", kInfo._Label[0].text);
        // Closing with gems on hand is the doubled claim. The asserts below show gold at twice the
        // label and 100 of the 500 diamonds taken.
        kInfo.Click_Close();

        Assert.Equal(2.0 * nGold, Player.GetResource(0));
        Assert.Equal(400, Player.GetResource(1));
        Assert.True(Server(idx, p => Num(p["Player"]["P_Resource1"]) == 400 && Num(p["Player"]["P_Resource0"]) == 2.0 * nGold));
    }

    [Fact]
    public void OfflineRewardTakenOnceAndNotDoubledWithoutGems()
    {
        // No account is booted, so the player holds no diamonds. Close pays nothing, and Accept
        // pays the 1000 once, undoubled.
        GameinfoMgr kInfo = BaseWindow<GameinfoMgr>.Instance;
        kInfo.Show(3, 1000);
        kInfo.Click_Close();
        Assert.False(kInfo.IsShow());
        Assert.Equal(0, Player.GetResource(0));

        kInfo.Show(3, 1000);
        kInfo.Click_Accept();
        Assert.Equal(1000, Player.GetResource(0));
    }

    [Fact]
    public void AttendanceAndDailyDiamondsArriveByMail()
    {
        int idx = Account("reward-attend");
        // The daily diamonds run for 30 more days, 100 a day, and p_DiaRewordDate 0 marks them
        // unpaid.
        long lEnd = DateTime.Now.AddDays(30).Ticks;
        Post("UpdatePlayer.php", new { UUID = "reward-attend", IDX = idx, p_Diatime = lEnd, p_DiaCount = 100, p_DiaRewordDate = 0 });
        string szYesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss");
        // Attendance began and was last counted yesterday, so this login is day 2.
        EditPlayer(idx, p => { p["AttendLast"] = szYesterday; p["AttendBegin"] = szYesterday; });
        Boot("reward-attend");
        Assert.True(Until(() => BaseWindow<AttendanceRewardMgr>.Instance.IsShow()));
        Assert.True(Player.GetMailDia());

        // The two mails are the attendance reward and the daily 100 diamonds. A p_DiaRewordDate
        // other than "0" marks today as paid.
        Assert.True(Server(idx, p => p["Mail"].AsArray().Count == 2 && (int)p["AttendCount"] == 2 && Field(p, "p_DiaRewordDate") != "0"));
        JsonNode kState = Saved(idx);
        Assert.Contains(kState["Mail"].AsArray(), m => (string)m["M_ItemIDX"] == "1" && (string)m["M_ItemValue"] == "100");

        BaseWindow<AttendanceRewardMgr>.Instance.Click_Close();
        // Closing the reward popup opens the attendance board.
        Assert.True(BaseWindow<AttendanceMgr>.Instance.IsShow());
        BaseWindow<AttendanceMgr>.Instance.Click_Close();
        Assert.True(Until(InStage));

        // already paid today: a second check sends nothing
        SingleTon<NetworkMgr>.Instance.CheckDia(lEnd, 100, long.Parse(Field(kState, "p_DiaRewordDate")));
        // A second of frames gives any request time to reach the server; the count still at 2
        // shows that no mail was added.
        EngineLoop.Run(1f);
        Assert.Equal(2, Saved(idx)["Mail"].AsArray().Count);
    }

    [Fact]
    public void CouponGrantsItsPackageOnceAndAWrongOneSaysSo()
    {
        int idx = Account("reward-coupon");
        Boot("reward-coupon");
        Assert.True(Until(InStage));
        CouponMgr kCoupon = BaseWindow<CouponMgr>.Instance;
        OneButtonMgr kMessage = BaseWindow<OneButtonMgr>.Instance;

        BaseWindow<OptionMgr>.Instance.Show();
        BaseWindow<OptionMgr>.Instance.Click_Coupon();
        // An empty code keeps the window open and puts message 274 in its label 2.
        kCoupon.Click_Enter();
        Assert.True(kCoupon.IsShow());
        Assert.Equal(SingleTon<TableMgr>.Instance.GetLanguage(274), kCoupon._Label[2].text);

        kCoupon._CouponInput.value = "NOPE";
        kCoupon.Click_Enter();
        // A wrong code closes the window first, and message 497 comes only when the server
        // answers.
        Assert.False(kCoupon.IsShow());
        Assert.True(Until(() => kMessage.IsShow(), 10f));
        Assert.Equal(SingleTon<TableMgr>.Instance.GetLanguage(497), kMessage._Label[0].text);
        kMessage.Click_Close();

        // package 100: 100 diamonds, 10000 gold, 50 of resource 3, 5 energy
        BaseWindow<OptionMgr>.Instance.Click_Coupon();
        // The lower-case code is accepted, and the server stores it as "WELCOME".
        kCoupon._CouponInput.value = "welcome";
        kCoupon.Click_Enter();
        Assert.True(Until(() => Player.GetResource(1) == 100, 10f));
        Assert.Equal(10000, Player.GetResource(0));
        Assert.True(Server(idx, p => Num(p["Player"]["P_Resource1"]) == 100 && Num(p["Player"]["P_Resource3"]) == 50 && Num(p["Player"]["P_Resource4"]) == 5
            && p["Coupons"].AsArray().Any(c => (string)c == "WELCOME")));

        BaseWindow<OptionMgr>.Instance.Click_Coupon();
        kCoupon._CouponInput.value = "WELCOME";
        // The same code again brings a message, and diamonds stay at 100, so the package is not
        // paid twice.
        kCoupon.Click_Enter();
        Assert.True(Until(() => kMessage.IsShow(), 10f));
        Assert.Equal(100, Player.GetResource(1));
    }

    [Fact]
    public void NameChangedOnceFreeThenForNinetyDiamonds()
    {
        int idx = Account("reward-name");
        Post("AddResource.php", new { UUID = "reward-name", IDX = idx, Type = 1, Count = 100.0 });
        Boot("reward-name");
        Assert.True(Until(InStage));
        NameMgr kName = BaseWindow<NameMgr>.Instance;

        BaseWindow<GameUIMgr>.Instance.Click_Commander();
        BaseWindow<CommanderMgr>.Instance.Click_Name();
        Assert.True(kName.IsShow());
        kName._Input.value = "Alpha";
        // The first change is free and sets p_NameChange to "1".
        kName.Click_Accept();
        Assert.True(Server(idx, p => Field(p, "P_Name") == "Alpha" && Field(p, "p_NameChange") == "1"));

        // Once p_NameChange is set, Click_Name asks for confirmation in a two-button popup instead
        // of opening the name window.
        BaseWindow<CommanderMgr>.Instance.Click_Name();
        Assert.False(kName.IsShow());
        BaseWindow<TwoButtonMgr>.Instance.Click_Accept();
        Assert.True(Until(() => kName.IsShow(), 10f));
        kName._Input.value = "Bravo";
        kName.Click_Accept();
        // a stage won before the name is posted
        Player.AddStage(1, true);
        // The name holds although a stage send goes out in between. The server then shows both the
        // name and the charge: 100 - 90 = 10 diamonds.
        Assert.Equal("Bravo", Player.GetName());
        Assert.True(Server(idx, p => Field(p, "P_Name") == "Bravo" && Num(p["Player"]["P_Resource1"]) == 10));
    }

    [Fact]
    public void NationFlagIsChosenOnce()
    {
        int idx = Account("reward-flag");
        Boot("reward-flag");
        Assert.True(Until(InStage));
        FlagMgr kFlag = BaseWindow<FlagMgr>.Instance;

        BaseWindow<GameUIMgr>.Instance.ClickFlag();
        Assert.True(kFlag.IsShow());
        // the marker starts on the player's flag, then moves to the row picked
        Assert.Equal(Player.GetFlag(), kFlag.m_Select.parent.GetComponent<FlagItem>().GetDBNum());
        // Item 2 is the pick; its GetDBNum is the flag number expected below.
        FlagItem kRow = (FlagItem)kFlag._DynamicScroll[0].GetItem(2);
        kRow.OnClick();
        Assert.Same(kRow.transform, kFlag.m_Select.parent);
        // Change_Flag commits the pick. Closing alone would leave it unsaved to the player.
        kFlag.Change_Flag();
        kFlag.Click_Close();
        int nFlag = kRow.GetDBNum();
        Assert.Equal(nFlag, Player.GetFlag());
        Assert.Equal(SingleTon<TableMgr>.Instance.GetFlagTexture(nFlag).name, BaseWindow<GameUIMgr>.Instance.m_kFlag.mainTexture.name);
        // Flag is read as a JSON number here, while OneFlag is text.
        Assert.True(Server(idx, p => (int)p["Flag"] == nFlag && Field(p, "OneFlag") == "1"));

        // With OneFlag set, the button no longer opens the window.
        BaseWindow<GameUIMgr>.Instance.ClickFlag();
        Assert.False(kFlag.IsShow());
    }

    [Fact]
    public void NationFlagConfirmedWithoutAPickStaysTheSame()
    {
        int idx = Account("reward-flag-kept");
        Boot("reward-flag-kept");
        Assert.True(Until(InStage));
        int nFlag = Player.GetFlag();

        BaseWindow<GameUIMgr>.Instance.ClickFlag();
        // Confirming without a pick keeps the flag but still sets OneFlag, so the one choice is
        // spent.
        BaseWindow<FlagMgr>.Instance.Change_Flag();
        Assert.Equal(nFlag, Player.GetFlag());
        Assert.True(Server(idx, p => (int)p["Flag"] == nFlag && Field(p, "OneFlag") == "1"));
    }

    [Fact]
    public void OptionsSetVolumesAndLanguage()
    {
        Account("reward-option");
        Boot("reward-option");
        Assert.True(Until(InStage));
        OptionMgr kOption = BaseWindow<OptionMgr>.Instance;

        BaseWindow<StageUIMgr>.Instance.Click_Option();
        EngineLoop.Frame();
        // Slider 0 is the music volume and slider 1 the effects volume, as the prefs read back.
        kOption._SliderSound[0].value = 0.25f;
        kOption._SliderSound[1].value = 0.5f;
        Assert.Equal(0.25f, SingleTon<PrefsMgr>.Instance.GetBGM());
        Assert.Equal(0.5f, SingleTon<PrefsMgr>.Instance.GetFX());
        // The effects volume also reaches the first effects source.
        Assert.Equal(0.5f, SingleTon<SystemMgr>.Instance._FX[0].volume);

        int nLanguage = SingleTon<PrefsMgr>.Instance.GetLanguage();
        string szBefore = kOption._LabelLanguage[1].text;
        kOption.Click_Language();
        // Two languages alternate: 0 becomes 1, and 1 becomes 0.
        Assert.Equal((nLanguage + 1) % 2, SingleTon<PrefsMgr>.Instance.GetLanguage());
        Assert.NotEqual(szBefore, kOption._LabelLanguage[1].text);
        Assert.Equal(SingleTon<TableMgr>.Instance.GetLanguage(18), kOption._LabelLanguage[1].text);
    }

    [Fact]
    public void GooglePlayLinkSignsInItsUserAndLogoutGoesBackToTheGuest()
    {
        // Boot with no id uses the default guest, and the attendance popup marks its login done.
        Boot();
        Assert.True(Until(() => BaseWindow<AttendanceRewardMgr>.Instance.IsShow()));
        int nGuest = Player.GetIDX();

        BaseWindow<OptionMgr>.Instance.Show();
        BaseWindow<OptionMgr>.Instance.Click_GPGS();
        Assert.True(Until(() => BaseWindow<OneButtonMgr>.Instance.IsShow(), 5f));
        BaseWindow<OneButtonMgr>.Instance.Click_Close();
        // A different, positive IDX with the popup again means the linked account has logged in.
        Assert.True(Until(() => Player.GetIDX() > 0 && Player.GetIDX() != nGuest && BaseWindow<AttendanceRewardMgr>.Instance.IsShow()));
        Assert.Equal("GPGS", SingleTon<PrefsMgr>.Instance.GetLoginType());
        Assert.Equal(Social.localUser.id, SingleTon<PrefsMgr>.Instance.GetLoginID());
        Assert.True(Server(Player.GetIDX(), p => (string)p["Account"] == "GPGS:" + Social.localUser.id));

        BaseWindow<OptionMgr>.Instance.Show();
        BaseWindow<OptionMgr>.Instance.Click_Logout();
        BaseWindow<OneButtonMgr>.Instance.Click_Close();
        // Logout returns to the guest's IDX and login type.
        Assert.True(Until(() => Player.GetIDX() == nGuest && BaseWindow<AttendanceRewardMgr>.Instance.IsShow()));
        Assert.Equal("Guest", SingleTon<PrefsMgr>.Instance.GetLoginType());
    }

    [Fact]
    public void DeletedAccountIsGoneAndTheGameStartsOver()
    {
        Boot();
        Assert.True(Until(() => BaseWindow<AttendanceRewardMgr>.Instance.IsShow()));
        int nOld = Player.GetIDX();

        // cancelled: the saved language and login stay
        SingleTon<PrefsMgr>.Instance.SetLanguage(0);
        BaseWindow<OptionMgr>.Instance.Show();
        BaseWindow<OptionMgr>.Instance.Click_Out();
        // Closing the two-button popup cancels the deletion.
        BaseWindow<TwoButtonMgr>.Instance.Click_Close();
        Assert.Equal(0, SingleTon<PrefsMgr>.Instance.GetLanguage());
        Assert.Equal("Guest", SingleTon<PrefsMgr>.Instance.GetLoginType());

        BaseWindow<OptionMgr>.Instance.Show();
        BaseWindow<OptionMgr>.Instance.Click_Out();
        Assert.True(BaseWindow<TwoButtonMgr>.Instance.IsShow());
        BaseWindow<TwoButtonMgr>.Instance.Click_Accept();

        // A higher IDX than the deleted one is the new account that the game starts over with.
        Assert.True(Until(() => Player.GetIDX() > nOld && BaseWindow<AttendanceRewardMgr>.Instance.IsShow()));
        // Saved gives null for an account the server no longer holds.
        Assert.Null(Saved(nOld));
    }

    [Fact]
    public void EscapeClosesTheTopPopupThenAsksToQuit()
    {
        Account("reward-escape");
        Boot("reward-escape");
        Assert.True(Until(InStage));

        BaseWindow<StageUIMgr>.Instance.Click_Option();
        BaseWindow<StageUIMgr>.Instance.Click_Help();
        Assert.True(BaseWindow<HelpMgr>.Instance.IsShow());

        // Escape closes only the topmost window: Help goes, and Options stays under it.
        Input.PressKey(KeyCode.Escape);
        EngineLoop.Frame();
        Assert.False(BaseWindow<HelpMgr>.Instance.IsShow());
        Assert.True(BaseWindow<OptionMgr>.Instance.IsShow());
        Input.PressKey(KeyCode.Escape);
        EngineLoop.Frame();
        Assert.False(BaseWindow<OptionMgr>.Instance.IsShow());
        Assert.False(BaseWindow<QuitMgr>.Instance.IsShow());

        // With no window open, Escape opens the quit prompt.
        Input.PressKey(KeyCode.Escape);
        EngineLoop.Frame();
        Assert.True(BaseWindow<QuitMgr>.Instance.IsShow());
        BaseWindow<QuitMgr>.Instance.Click_Accept();
        // Accepting raises the loop's quit flag instead of ending the process.
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void RewardDisplaysPlayOneAtATime()
    {
        ShowProductionMgr kShow = SingleTon<ShowProductionMgr>.Instance;
        EngineLoop.Frame();
        // The second display is queued behind the first one.
        kShow.Show(ShowProductionMgr.TYPE.ITEM, "X1", 1);
        kShow.Show(ShowProductionMgr.TYPE.ITEM, "X2", 0);
        // The displays are the cloned children of the manager; the check expects two, with only
        // the first active.
        List<GameObject> kShown = kShow.transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.name.EndsWith("(Clone)")).ToList();
        Assert.Equal(2, kShown.Count);
        Assert.True(kShown[0].activeSelf);
        Assert.False(kShown[1].activeSelf);

        // each display ends two seconds after it shows, and the next one shows
        Assert.True(EngineLoop.RunUntil(() => kShown[0] == null, 2.5f));
        // The next display becomes active within 0.2 seconds of the first one ending.
        Assert.True(EngineLoop.RunUntil(() => kShown[1] != null && kShown[1].activeSelf, 0.2f));
        Assert.Equal("X2", CyraLio.CWLib.FindChild(kShown[1], "Label_NameORCount").GetComponent<UILabel>().text);
        Assert.True(EngineLoop.RunUntil(() => kShown[1] == null, 2.5f));
    }

    [Fact]
    public void UIShowsOnceTheTotalStagePassesItsCondition()
    {
        Account("reward-gate");
        Boot("reward-gate");
        // the variables the scene named
        SingleTon<CWVariableMgr>.Instance.m_Vars = new[] { new CWVariableMgr.VALDATA { Param = "TOTALSTAGE", Value = "" } };
        Assert.True(Until(InStage));

        // The component is built at run time, with no scene object, and reads TOTALSTAGE from the
        // variables set above.
        CWConditionShow kShow = new GameObject("Gated").AddComponent<CWConditionShow>();
        kShow.m_Param = "TOTALSTAGE";
        kShow.m_Operator = CWConditionShow.OPERATOR.LARGE;
        kShow.m_Value = "5";
        // The fresh account's total stage fails the condition, so the object hides itself within 2
        // seconds.
        Assert.True(Until(() => !kShow.gameObject.activeSelf, 2f));

        // Total 5 against the value "5" passes, so LARGE holds on equality here.
        Player.SetTotalStage(5);
        Assert.True(Until(() => kShow.gameObject.activeSelf, 2f));
    }
}
