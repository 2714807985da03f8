/*
 * The progress jobs through the game's own code: a player past the tutorial (set up on the server
 * stand-in started in-process) boots into the Stage scene, presses the popups' and the HUD's buttons
 * as a player would and plays on; each result is read on the client and in the server's state.json.
 */
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;

public class ProgressTests : GameSession
{
    /// <summary>
    /// The fixed guest ID. Each test gets its own server data folder, so reusing one ID across
    /// tests is fine.
    /// </summary>
    const string Id = "progress";

    /// <summary>
    /// The base constructor has already started a fresh server. This one creates the account and
    /// prepares it before any test boots the game.
    /// </summary>
    public ProgressTests()
    {
        // _Idx is taken from the login's answer. Every later request through the Post below
        // carries it, as does Saved().
        _Idx = int.Parse((string)Post("Login.php", new { Version = 100, UUID = Id, Type = "Guest", ID = Id })["IDX"]);
        // With Tuto at 2, Boot goes past the tutorial straight to the Stage. J02 in
        // NetworkJobTests sets the same value for a returning player.
        Post("UpdateTuto.php", new { Tuto = 2 });
        // char 0 is owned, as after the tutorial's first purchase
        Post("UpdateChar.php", new { C_IDX = 0, C_Lv = 1, C_Weapon = 0, C_Grade = 1, C_Skill0 = 1, C_Skill1 = 1, C_Skill2 = 1, C_Skill3 = 1, C_Skill4 = 1, C_Selected = -1 });
    }

    // A request of this player: its UUID and IDX are added.
    new JsonNode Post(string path, object request)
    {
        // The anonymous request is turned into a JsonObject so fields can be added to it. The
        // result is still serialized by base.Post like any other request.
        JsonObject data = JsonSerializer.SerializeToNode(request).AsObject();
        // UUID and IDX are written after the caller's fields, so they replace any the caller
        // passed.
        data["UUID"] = Id;
        data["IDX"] = _Idx;
        // Post is hidden with new, not overridden. Calls made through this class, including the
        // constructor's, get the added fields.
        return base.Post(path, data);
    }

    // Frames until done(), a reply of the server being awaited: each frame waits a little.
    static bool Until(Func<bool> done)
    {
        // Unlike NetworkJobTests.Until, this one counts engine time through RunUntil. The 30 s
        // limit is simulated, not wall-clock.
        return EngineLoop.RunUntil(() =>
        {
            // It is checked before sleeping, so a condition that already holds returns without
            // waiting.
            if (done()) return true;
            // The short sleep gives the in-process server's HTTP thread time to answer between
            // frames.
            Thread.Sleep(5);
            return false;
        }, 30f);
    }

    // Frames until the server has stored what done() looks for.
    bool SavedWhen(Func<JsonNode, bool> done)
    {
        // state.json is read again on every frame until the wanted value appears. The server
        // writes it once it has handled a request, so client and server checks can't race.
        return Until(() => done(Saved()));
    }

    /// <summary>
    /// The OneButton popup's text, or null when it is hidden. An expected message then fails the
    /// test instead of matching a stale label from an earlier popup.
    /// </summary>
    static string Message()
    {
        // Label 0 is the message line, the same label the NetworkJobTests asserts read.
        return BaseWindow<OneButtonMgr>.Instance.IsShow() ? BaseWindow<OneButtonMgr>.Instance._Label[0].text : null;
    }

    // The player holds these resources (gold, gems, rebirth points), boots and logs in, closes the
    // login's popups and waits for the stage.
    void Boot(double gold, double gems, double points)
    {
        // The order in the array gives the AddResource Type: 0 gold, 1 gems, 2 rebirth points.
        double[] res = { gold, gems, points };
        for (int i = 0; i < res.Length; i++)
            Post("AddResource.php", new { Type = i, Count = res[i] });
        // This calls the base Boot(string), which saves "progress" as the guest login before
        // SystemMgr starts.
        Boot(Id);
        // Play closes the attendance popups that a first login of the day opens. m_StageReady
        // waits until the stage is built, not only until the scene is loaded.
        Assert.True(Play(() => SceneIsStage() && SingleTon<StageMgr>.Instance.m_StageReady, 30f));
    }

    // J27
    [Fact]
    public void BoughtCharactersMakeATeamOfFourAndAFifthIsRefused()
    {
        // Gems pay for characters and points for what follows. The saved totals below show 600
        // gems and 50 points spent in all.
        Boot(0, 1000, 1000);
        CharMgr kMgr = BaseWindow<CharMgr>.Instance;
        kMgr.Show();
        // Characters 1 to 4 are tried in turn. The first Click_Char buys the selected character,
        // the wait lets the purchase reach the client, and the second click adds it to the team.
        for (int i = 1; i < 5; i++)
        {
            kMgr._DynamicScroll[0].GetItem(i).OnClick();
            kMgr.Click_Char();
            // The lambda captures the loop variable i. C# gives each for-iteration no new copy,
            // but Until runs before i changes, so it sees the current value.
            Assert.True(Until(() => Player.GetCharLv(i) == 1));
            kMgr.Click_Char();
        }
        // After 0, 1, 2 and 3 the team is full at four. Adding character 4 is refused with message
        // 627, though it was still bought.
        Assert.Equal(Lang(627), Message());
        // Character 4 is bought but not in the team list.
        Assert.False(kMgr.CheckCharIDXList(4));

        // The team is committed only by Click_OK. P_Char3 becoming "3" shows the fourth slot
        // reached the server.
        kMgr.Click_OK();
        Assert.Equal(4, SingleTon<NPCMgr>.Instance.GetCharListCnt());
        Assert.True(SavedWhen(p => (string)p["Player"]["P_Char3"] == "3"));
        JsonNode kSaved = Saved();
        Assert.Equal("1", (string)kSaved["Rows"]["Char"]["4"]["C_Lv"]);
        Assert.Equal("400", (string)kSaved["Player"]["P_Resource1"]);
        Assert.Equal("950", (string)kSaved["Player"]["P_Resource2"]);
    }

    // J28
    [Fact]
    public void GradeUpNeedsTheCharacterOwnedAndStopsAtTheTopGrade()
    {
        // 1000 rebirth points and no gems: grade-ups are paid in points.
        Boot(0, 0, 1000);
        CharMgr kMgr = BaseWindow<CharMgr>.Instance;
        kMgr.Show();
        kMgr._DynamicScroll[0].GetItem(1).OnClick();
        // Row 1 is a character the account doesn't own, so the grade button refuses with message
        // 499.
        kMgr.Click_Grade();
        Assert.Equal(Lang(499), Message());
        BaseWindow<OneButtonMgr>.Instance.Click_Close();

        kMgr._DynamicScroll[0].GetItem(0).OnClick();
        // Character 0 goes from grade 1 to grade 5, one confirmed step at a time.
        for (int g = 2; g <= 5; g++)
        {
            kMgr.Click_Grade();
            Assert.True(Until(() => Player.GetCharGrade(0) == g));
        }
        kMgr.Click_Grade();
        // Grade 5 is the top. A further click gives message 235 and spends nothing.
        Assert.Equal(Lang(235), Message());
        // The grades cost 20, 50, 100 and 200 points: 1000 - 370 = 630, the value the server is
        // expected to store.
        Assert.Equal(1000 - 20 - 50 - 100 - 200, Player.GetResource(2));
        Assert.True(SavedWhen(p => (string)p["Rows"]["Char"]["0"]["C_Grade"] == "5" && (string)p["Player"]["P_Resource2"] == "630"));
    }

    // J29
    [Fact]
    public void SkillsLevelUpWithinTheGradeAndTheActiveSkillIsChosen()
    {
        // Commander 1 at grade 5 is given before boot, for the second-slot icon check further
        // down.
        Post("UpdateCommander.php", new { C_IDX = 1, C_Lv = 1, C_Grade = 5, C_Skill0 = 1, C_Skill1 = 1, C_Skill2 = 1, C_Skill3 = 1 });
        Boot(0, 0, 1000);
        CharMgr kChar = BaseWindow<CharMgr>.Instance;
        kChar.Show();
        SkillItem kSecond = (SkillItem)kChar._DynamicScroll[1].GetItem(1);
        // Skill slot 1 of character 0 is refused with message 600. The level-ups below go to slot
        // 0.
        kSecond.Click_SkillUp();
        Assert.Equal(Lang(600), Message());
        BaseWindow<OneButtonMgr>.Instance.Click_Close();

        // skill 0 up to its cap at grade 1 (5 x 2), then refused
        SkillItem kFirst = (SkillItem)kChar._DynamicScroll[1].GetItem(0);
        // Slot 0 starts at level 1, so nine clicks bring it to 10, its cap at grade 1.
        for (int lv = 2; lv <= 10; lv++)
        {
            kFirst.Click_SkillUp();
            Assert.True(Until(() => Player.GetCharSkill(0, 0) == lv));
        }
        // The points are read before the refused click, to show the refusal costs nothing.
        double dPoints = Player.GetResource(2);
        kFirst.Click_SkillUp();
        Assert.Equal(Lang(651), Message());
        Assert.Equal(dPoints, Player.GetResource(2));
        BaseWindow<OneButtonMgr>.Instance.Click_Close();
        // Choosing slot 0 as the active skill sets the character's selected skill to 0. It was -1
        // from the constructor's UpdateChar.
        kFirst.Click_SkillSelect();
        Assert.Equal(0, Player.GetCharSelected(0));

        // the commander's skill
        kChar.Click_Close();
        CommanderMgr kCommander = BaseWindow<CommanderMgr>.Instance;
        kCommander.Show();
        // Commander 0 must be bought before its skill can be raised.
        kCommander.Click_Commander();
        Assert.True(Until(() => Player.GetCommanderLv(0) == 1));
        ((SkillItem)kCommander._DynamicScroll[1].GetItem(0)).Click_SkillUp();
        Assert.True(Until(() => Player.GetCommanderSkill(0, 0) == 2));
        // commander 1's second slot holds another skill number: the display shows that skill's icon
        kCommander._DynamicScroll[0].GetItem(1).OnClick();
        ((SkillItem)kCommander._DynamicScroll[1].GetItem(1)).Click_SkillUp();
        Assert.True(Until(() => Player.GetCommanderSkill(1, 1) == 2));
        // Each production display is added as a child of ShowProductionMgr, so the last child is
        // the one just made.
        Transform kShows = SingleTon<ShowProductionMgr>.Instance.transform;
        GameObject gShown = kShows.GetChild(kShows.childCount - 1).gameObject;
        // The expected icon is looked up through the commander's own skill number for slot 1, not
        // through the slot index. That catches a display that mixes the two up.
        Assert.Equal(SingleTon<TableMgr>.Instance.GetSkill(SingleTon<TableMgr>.Instance.GetCommanderSkill(1, 1)).icon, CyraLio.CWLib.FindChild(gShown, "Sprite_Item").GetComponentInChildren<UISprite>().spriteName);

        // The null-conditional reads let the wait go on while the commander rows are not yet
        // written.
        Assert.True(SavedWhen(p => (string)p["Rows"]["Commander"]?["0"]?["C_Skill0"] == "2"));
        JsonNode kSaved = Saved()["Rows"]["Char"]["0"];
        Assert.Equal("10", (string)kSaved["C_Skill0"]);
        Assert.Equal("0", (string)kSaved["C_Selected"]);
    }

    // J30
    [Fact]
    public void ACommanderIsBoughtEquippedAndGradedUp()
    {
        // Gems buy commanders and points grade them.
        Boot(0, 1000, 1000);
        CommanderMgr kMgr = BaseWindow<CommanderMgr>.Instance;
        kMgr.Show();
        // With no commander owned, grading is refused with message 596.
        kMgr.Click_Grade();
        Assert.Equal(Lang(596), Message());
        BaseWindow<OneButtonMgr>.Instance.Click_Close();

        kMgr.Click_Commander();
        Assert.True(Until(() => Player.GetCommanderLv(0) == 1));
        kMgr._DynamicScroll[0].GetItem(1).OnClick();
        kMgr.Click_Commander();
        Assert.True(Until(() => Player.GetCommanderLv(1) == 1));
        // A third click on the owned, selected commander 1 equips it. GetCommander then returns 1.
        kMgr.Click_Commander();
        Assert.Equal(1, Player.GetCommander());
        kMgr.Click_Grade();
        Assert.True(Until(() => Player.GetCommanderGrade(1) == 2));

        Assert.True(SavedWhen(p => (string)p["Rows"]["Commander"]["1"]["C_Grade"] == "2"));
        JsonNode kSaved = Saved()["Player"];
        Assert.Equal("1", (string)kSaved["P_Commander"]);
        // Two commander purchases took 200 of the 1000 gems, and the grade-up took 20 of the 1000
        // points.
        Assert.Equal("800", (string)kSaved["P_Resource1"]);
        Assert.Equal("980", (string)kSaved["P_Resource2"]);
    }

    // J31
    [Fact]
    public void AWeaponIsEquippedAndUpgradedOnlyWithEnoughParts()
    {
        // Weapon 1 with 2 parts, unequipped (W_Char -1). Character 1 holds weapon 5 and is placed
        // in team slot 1, so its model is in the scene.
        Post("UpdateWeapon.php", new { W_IDX = 1, W_Lv = 1, W_Cnt = 2, W_Char = -1 });
        Post("UpdateChar.php", new { C_IDX = 1, C_Lv = 1, C_Weapon = 5, C_Grade = 1, C_Selected = -1 });
        Post("UpdatePlayer.php", new { P_Char1 = 1 });
        Boot(0, 0, 0);
        // Character 1's Weapon component is taken before any change. Its survival is checked after
        // the frame.
        Weapon kOther = SingleTon<NPCMgr>.Instance.FindCharNPC(1).GetComponentInChildren<Weapon>();
        WeaponMgr kMgr = BaseWindow<WeaponMgr>.Instance;
        kMgr.Show();
        kMgr._DynamicScroll[1].GetItem(0).OnClick();
        kMgr.Click_Equip();
        // The upgrade uses both parts: level 1 becomes 2 and the count drops to 0.
        kMgr.Click_Upgrade();
        Assert.Equal(2, Player.GetWeaponLv(1));
        Assert.Equal(0, Player.GetWeaponCnt(1));
        // 0 of 3 parts
        kMgr.Click_Upgrade();
        Assert.Equal(2, Player.GetWeaponLv(1));

        kMgr.Click_OK();
        Assert.Equal(1, Player.GetCharWeapon(0));
        // the other character in the scene keeps its weapon
        EngineLoop.Frame();
        Assert.True(kOther != null);
        // Both sides of the link are checked: the character's C_Weapon and the weapon's W_Char
        // owner.
        Assert.True(SavedWhen(p => (string)p["Rows"]["Char"]["0"]["C_Weapon"] == "1" && (string)p["Rows"]["Weapon"]["1"]["W_Char"] == "0"));
        JsonNode kSaved = Saved()["Rows"]["Weapon"]["1"];
        Assert.Equal("2", (string)kSaved["W_Lv"]);
        Assert.Equal("0", (string)kSaved["W_Cnt"]);
    }

    /// <summary>
    /// Each equipment row is given to the account at level 1, unworn in both slots, with its stat
    /// value.
    /// </summary>
    void GiveEquip(int nIdx, int nCnt, double dValue)
    {
        Post("UpdateEquip.php", new { E_IDX = nIdx, E_Lv = 1, E_Cnt = nCnt, E_Char1 = -1, E_Char2 = -1, E_Value = dValue });
    }

    // J32
    [Fact]
    public void EquipmentFillsTwoSlotsReplacesTheFirstAndComesOff()
    {
        // Row 1 is the vest (value 5) and row 2 the laser sight (1.5), as named in J33. Row 3 has
        // value 1.
        GiveEquip(1, 1, 5);
        GiveEquip(2, 1, 1.5);
        GiveEquip(3, 1, 1);
        Boot(0, 0, 0);
        EquipMgr kMgr = BaseWindow<EquipMgr>.Instance;
        kMgr.Show();
        // Row 1 fills the first slot and row 2 the second. Row 3, with both slots full, replaces
        // the first, so row 1 comes off.
        foreach (int nRow in new[] { 1, 2, 3 })
        {
            kMgr._DynamicScroll[0].GetItem(nRow).OnClick();
            kMgr.Click_Equip();
        }
        Assert.Equal(3, Player.GetNowEuipEquip1(0));
        Assert.Equal(2, Player.GetNowEuipEquip2(0));
        // Clicking a worn piece takes it off. Slot 2 goes back to -1.
        kMgr._DynamicScroll[0].GetItem(2).OnClick();
        kMgr.Click_Equip();
        Assert.Equal(-1, Player.GetNowEuipEquip2(0));

        Assert.True(SavedWhen(p => (string)p["Rows"]["Equip"]["2"]["E_Char2"] == "-1" && (string)p["Rows"]["Equip"]["3"]["E_Char1"] == "0"));
        // Row 1, replaced by row 3, is stored as worn by no one.
        Assert.Equal("-1", (string)Saved()["Rows"]["Equip"]["1"]["E_Char1"]);
    }

    // J33
    [Fact]
    public void EquipmentUpgradesRandomlyForGoldOrToTheMaximumForGems()
    {
        GiveEquip(1, 1, 5);
        GiveEquip(2, 1, 1.5);
        // 2000 gold, 100 gems, no points.
        Boot(2000, 100, 0);
        EquipMgr kMgr = BaseWindow<EquipMgr>.Instance;
        EquipUpgradeMgr kUp = BaseWindow<EquipUpgradeMgr>.Instance;
        kMgr.Show();

        // Vest: defense +1..2 for 1500 gold, kept on the client
        kMgr._DynamicScroll[0].GetItem(1).OnClick();
        // The vest's random upgrade costs 1500 gold and adds 1 to 2 to its value 5, hence the 6..7
        // range. 500 gold is left.
        kMgr.Click_Upgrade();
        kUp.Click_Random();
        Assert.Equal(2, Player.GetEquipLv(1));
        Assert.InRange(Player.GetEquipValue(1), 6f, 7f);
        Assert.Equal(500, Player.GetResource(0));
        // its copy is used up: the button stays shut
        kMgr.Click_Upgrade();
        Assert.False(kUp.IsShow());

        // Laser sight: 500 gold is short for the random roll; the maximum (+1) takes 30 gems
        kMgr._DynamicScroll[0].GetItem(2).OnClick();
        kMgr.Click_Upgrade();
        // The random roll needs more than the 500 gold left: message 340, and the level stays 1.
        kUp.Click_Random();
        Assert.Equal(Lang(340), Message());
        Assert.Equal(1, Player.GetEquipLv(2));
        // The maximum upgrade adds the full +1 (1.5 becomes 2.5) and costs 30 gems: 100 - 30 = 70.
        kUp.Click_Upgrade();
        Assert.Equal(2.5f, Player.GetEquipValue(2));

        Assert.True(SavedWhen(p => (string)p["Player"]["P_Resource1"] == "70" && (string)p["Rows"]["Equip"]["2"]["E_Lv"] == "2"));
        JsonNode kSaved = Saved();
        Assert.Equal("2", (string)kSaved["Rows"]["Equip"]["1"]["E_Lv"]);
        // Gold is still 2000 on the server because the gold upgrade is kept on the client only.
        Assert.Equal("2000", (string)kSaved["Player"]["P_Resource0"]);
    }

    // J34
    [Fact]
    public void ANewWeaponsDotClearsOnItsRowAndTheGradeBadgeFollowsThePoints()
    {
        // 20 points is exactly the first grade-up's cost, which the badge check at the end depends
        // on.
        Boot(0, 0, 20);
        // a weapon part from a box: its dot is stored on the server
        Player.AddWeaponCnt(1, 1);
        // A new weapon part leaves one Notice entry on the server. That entry is the red dot.
        Assert.True(SavedWhen(p => p["Notice"].AsArray().Count == 1));

        // the dot the row prefab holds
        WeaponMgr kMgr = BaseWindow<WeaponMgr>.Instance;
        kMgr.Show();
        DynamicScrollItem kRow = kMgr._DynamicScroll[1].GetItem(0);
        // The frame lets the row's CheckNotice update its sprite before it is read.
        EngineLoop.Frame();
        // Assert.Single also checks that the row prefab holds exactly one dot.
        UISprite kDot = Assert.Single(kRow.GetComponentsInChildren<CheckNotice>()).GetComponent<UISprite>();
        Assert.True(kDot.enabled);
        // Opening the row clears its dot on the client and removes the Notice on the server.
        kRow.OnClick();
        Assert.False(kDot.enabled);
        Assert.True(SavedWhen(p => p["Notice"].AsArray().Count == 0));

        // another tab redraws the same rows with its own weapons' dots: machine guns 9 and 10
        Player.AddWeaponCnt(9, 1);
        Player.AddWeaponCnt(10, 1);
        Assert.True(SavedWhen(p => p["Notice"].AsArray().Count == 2));
        // The machine-gun tab reuses the same row objects. kDot (row 0) now shows weapon 9's dot
        // and kDot1 (row 1) weapon 10's.
        kMgr.Click_MG();
        UISprite kDot1 = kMgr._DynamicScroll[1].GetItem(1).GetComponentInChildren<CheckNotice>().GetComponent<UISprite>();
        Assert.True(kDot.enabled && kDot1.enabled);
        // Row 0 now stands for weapon 9, so clicking it clears 9's notice and leaves only weapon
        // 10's, N_NUM "10".
        kRow.OnClick();
        Assert.False(kDot.enabled);
        Assert.True(kDot1.enabled);
        Assert.True(SavedWhen(p => p["Notice"].AsArray().Count == 1 && (string)p["Notice"][0]["N_NUM"] == "10"));

        // the character row's grade badge: shown while the points pay the next grade
        CharMgr kChar = BaseWindow<CharMgr>.Instance;
        kChar.Show();
        EngineLoop.Frame();
        // The badge is the first child of the row's CheckUpgrade object and is active while the
        // points cover the next grade.
        GameObject gBadge = Assert.Single(kChar._DynamicScroll[0].GetItem(0).GetComponentsInChildren<CheckUpgrade>()).transform.GetChild(0).gameObject;
        Assert.True(gBadge.activeSelf);
        // The grade-up spends all 20 points. STRefresh redraws the badges, and the badge hides
        // because the next grade is no longer affordable.
        kChar.Click_Grade();
        Assert.True(Until(() => Player.GetCharGrade(0) == 2));
        CheckUpgrade.STRefresh();
        Assert.False(gBadge.activeSelf);
    }

    // J17
    [Fact]
    public void ALevelUpInPlaySpendsGoldWhileItLasts()
    {
        // 100 gold: enough for the first level-up (50) but not the second (230).
        Boot(100, 0, 0);
        CharBtn kBtn = BaseWindow<GameUIMgr>.Instance._CharBtn[0];
        double dGold = Player.GetResource(0);
        // Click_LVUP returns whether the level-up happened, and the button's label shows the new
        // level.
        Assert.True(kBtn.Click_LVUP(1));
        Assert.Equal(2, Player.GetCharLv(0));
        Assert.Equal("2", kBtn._Label[0].text);
        Assert.Equal(dGold - 50, Player.GetResource(0));
        // the next level costs 230
        Assert.False(kBtn.Click_LVUP(1));
        Assert.Equal(2, Player.GetCharLv(0));
        Assert.True(SavedWhen(p => (string)p["Rows"]["Char"]["0"]["C_Lv"] == "2"));
    }

    // J19
    [Fact]
    public void BoostersShowTheirTimersAndDoubleGoldTenStagesAutoSkillAndAutoLevel()
    {
        Boot(0, 0, 0);
        StageMgr kStage = SingleTon<StageMgr>.Instance;
        // Each booster is registered for 600 s. Its icon on the stage shows the time left,
        // starting with "09:" just after the 10:00 mark.
        Player.RegGOLD10(600);
        Player.Reg10stage(600);
        Player.RegAutoSkill(600);
        Assert.True(kStage.m_gGOLD10.activeSelf && kStage.m_g10Stage.activeSelf && kStage.m_gAutoskill.activeSelf);
        Assert.StartsWith("09:", kStage.m_gGOLD10.GetComponentInChildren<UILabel>().text);
        Assert.True(SavedWhen(p => (string)p["Player"]["p_GOLD10time"] != "0" && (string)p["Player"]["p_10Stage"] != "0" && (string)p["Player"]["p_AutoSkilltime"] != "0"));

        // the skill button is pressed for the player once the battle is on
        Assert.True(Play(() => Player.GetCooltimeRate(0, 0) > 0f, 30f));
        // the first wave pays twice the stage's 1000 gold
        Assert.True(Play(() => kStage.GetWave() == 1, 60f));
        Assert.Equal(2000, Player.GetResource(0));
        // a won stage counts ten
        Assert.True(Play(() => Player.GetStage() > 0, 60f));
        Assert.Equal(10, Player.GetStage());

        // the level button is pressed every second while the gold lasts
        double dGold = Player.GetResource(0);
        // Auto-level runs from here; the gold spent on it proves the button is being pressed.
        Player.RegAutoLevel(600);
        Assert.True(Play(() => Player.GetCharLv(0) >= 3, 30f));
        Assert.True(Player.GetResource(0) < dGold);

        // ten stages from the one before the last end at the last, on the server too
        Player.SetStage(9998);
        // 9998 + 10 would pass the top, so the stage is capped at 9999 on the client and on the
        // server.
        Player.AddStage(1, true);
        Assert.Equal(9999, Player.GetStage());
        Assert.True(SavedWhen(p => (string)p["Player"]["P_Stage"] == "9999"));
    }

    // J15
    [Fact]
    public void ACharactersSkillFiresInBattleAndWaitsOutItsCooldown()
    {
        Boot(0, 0, 0);
        CharBtn kBtn = BaseWindow<GameUIMgr>.Instance._CharBtn[0];
        // Before the battle the skill can't be cast, so no cooldown starts and the rate stays 0.
        kBtn.Click_Skill();
        Assert.Equal(0f, Player.GetCooltimeRate(0, 0));

        Assert.True(Play(() => SingleTon<StageMgr>.Instance.IsBattle(), 30f));
        kBtn.Click_Skill();
        // One simulated second into the cooldown the rate is between 0.01 and 0.5, so it is
        // neither finished nor unstarted.
        EngineLoop.Run(1f);
        float fRate = Player.GetCooltimeRate(0, 0);
        Assert.InRange(fRate, 0.01f, 0.5f);
        // pressed again while it cools down: the cooldown goes on
        kBtn.Click_Skill();
        EngineLoop.Frame();
        Assert.True(Player.GetCooltimeRate(0, 0) > fRate);
    }

    /// <summary>
    /// The character's own skill is changed into a projectile skill in the loaded table. The test
    /// checks that casting it spawns a Shooter and leaves applaytime unchanged.
    /// </summary>
    [Fact]
    public void AProjectileSkillLeavesItsTableTimingAsItIs()
    {
        Boot(0, 0, 0);
        // the first character's skill as a projectile skill (none ships)
        TableMgr.Skill kSkill = SingleTon<TableMgr>.Instance.GetSkill(SingleTon<TableMgr>.Instance.GetCharSkill(0, 0));
        kSkill.shooter_prefrb = 1;
        kSkill.shooter_speed = 20f;
        float fApply = kSkill.applaytime;
        Assert.True(Play(() => SingleTon<StageMgr>.Instance.IsBattle(), 30f));

        BaseWindow<GameUIMgr>.Instance._CharBtn[0].Click_Skill();
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<Shooter>());
        Assert.Equal(fApply, kSkill.applaytime);
    }

    /// <summary>
    /// Commander 0 with skills in slots 0 and 1. Slot 1 is the heal, whose 90 s cooldown starts at
    /// login.
    /// </summary>
    [Fact]
    public void ACommandersSkillFiresFromItsSlotOnceItsCooldownIsOver()
    {
        Post("UpdateCommander.php", new { C_IDX = 0, C_Lv = 1, C_Grade = 1, C_Skill0 = 1, C_Skill1 = 1, C_Skill2 = 0, C_Skill3 = 0 });
        Boot(0, 0, 0);
        // no hits: the character stays at full health
        NPC kChar = SingleTon<NPCMgr>.Instance.GetCharList(0);
        // Mujuk keeps the character at full health, so the heal can only show it doesn't raise HP
        // past the maximum.
        kChar.Mujuk = true;
        StageUIMgr kHud = BaseWindow<StageUIMgr>.Instance;
        // SkillMgr's list of casts, read through reflection. Its count shows whether a click cast
        // anything.
        var kCasts = (System.Collections.IList)typeof(SkillMgr).GetField("m_kData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SingleTon<SkillMgr>.Instance);
        Assert.True(Play(() => SingleTon<StageMgr>.Instance.IsBattle(), 30f));
        // cooling down since the login: nothing
        kHud.Click_Skill(1);
        Assert.Empty(kCasts);

        // the heal's 90 s gone by
        ((double[])typeof(PlayerMgr).GetField("_CommanderCool", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Player))[1] = 0;
        kHud.Click_Skill(1);
        Assert.Single(kCasts);
        Assert.True(Player.GetCommanderCool(1) < 0.01);
        // A second click right after the cast finds the cooldown running again and adds nothing.
        kHud.Click_Skill(1);
        Assert.Single(kCasts);
        // the heal applied: no more than the maximum
        EngineLoop.Run(0.5f);
        Assert.Equal(kChar.GetHPMax(), kChar.GetNowHP());
    }

    // J16
    [Fact]
    public void FeverChargesFromStagesAndSpeedsTheTeamForFiveSeconds()
    {
        // These counters are static and outlive the previous test's objects, so they are zeroed
        // before the boot.
        FeverMgr.m_nFeverCount = 0;
        FeverMgr.m_nCriticalCount = 0;
        Boot(0, 0, 0);
        FeverMgr kFever = BaseWindow<FeverMgr>.Instance;
        NPC kChar = SingleTon<NPCMgr>.Instance.GetCharList(0);
        float fSpeed = kChar.Fever;
        // the gauges show with the stage HUD: no button without a charge; two stages won of the
        // commander's fever threshold 5 fill the first gauge partly, five give a charge
        EngineLoop.Frame();
        Assert.False(kFever._ButtonFever.gameObject.activeSelf);
        Player.AddStage(1, false);
        Player.AddStage(1, false);
        EngineLoop.Frame();
        // Two of the five stages give a 0.4 fill; the upper bound stops short of a full gauge.
        Assert.InRange(kFever.m_kFever[0].fillAmount, 0.4f, 0.99f);
        for (int i = 0; i < 3; i++)
            Player.AddStage(1, false);
        Assert.True(kFever._ButtonFever.gameObject.activeSelf);

        // The fever doubles each character's Fever speed and uses up the charge, leaving the count
        // at 0.
        kFever.Click_Fever();
        Assert.False(kFever._ButtonFever.gameObject.activeSelf);
        Assert.Equal(2 * fSpeed, kChar.Fever);
        Assert.Equal(0, FeverMgr.m_nFeverCount);
        // five seconds of the clock, while the stage goes on slowly
        Assert.True(EngineLoop.RunUntil(() =>
        {
            // The sleep lets real time pass between frames, since the five seconds are counted on
            // the clock rather than in frames.
            Thread.Sleep(20);
            return !kFever._ObjFever.activeSelf;
        }, 30f));
        Assert.Equal(fSpeed, kChar.Fever);
    }

    // J18
    [Fact]
    public void TappingACharactersPictureTurnsTheCameraToThem()
    {
        Post("UpdateChar.php", new { C_IDX = 1, C_Lv = 1, C_Weapon = 5, C_Grade = 1, C_Selected = -1 });
        Post("UpdatePlayer.php", new { P_Char1 = 1 });
        Boot(0, 0, 0);
        // Tapping character 1's picture selects it (the static m_Select) and moves the camera to
        // its dummy point in that same call.
        BaseWindow<GameUIMgr>.Instance._CharBtn[1].Click_Texture();
        NPC kChar = SingleTon<NPCMgr>.Instance.GetCharList(1);
        Assert.Equal(1, CameraMgr.m_Select);
        Assert.Same(kChar, SingleTon<CameraMgr>.Instance.Focus);
        Assert.Equal(kChar.GetCameraDummy().position, SingleTon<CameraMgr>.Instance.transform.position);

        // a shake asked for after idle frames runs its half second
        EngineLoop.Run(2f);
        SingleTon<CameraMgr>.Instance.ShakeStart(0.5f);
        EngineLoop.Run(0.2f);
        Assert.True((float)typeof(CameraMgr).GetField("_Shake", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SingleTon<CameraMgr>.Instance) > 0f);
    }

    // J14
    [Fact]
    public void TappingAMobTurnsTheTeamsFireOnItAndMarksIt()
    {
        Boot(0, 0, 0);
        Assert.True(Play(() => SingleTon<StageMgr>.Instance.IsBattle(), 30f));
        NPC kChar = SingleTon<NPCMgr>.Instance.GetCharList(0);
        StageNPC1 kMob = null, kFar = null;
        // Two mobs are picked that are not character 0's current target, so a change of target can
        // only come from the tap.
        for (int i = 0; i < SingleTon<NPCMgr>.Instance.GetMobNPCCnt(); i++)
            if (SingleTon<NPCMgr>.Instance.GetMobNPC(i) != kChar._Enemy)
            {
                if (kMob == null) kMob = (StageNPC1)SingleTon<NPCMgr>.Instance.GetMobNPC(i);
                else kFar = (StageNPC1)SingleTon<NPCMgr>.Instance.GetMobNPC(i);
            }

        kMob.transform.position = new Vector3(6f, 0f, 4f); // clear of the other mobs' points
        // another mob on the same ray, half a unit behind: the nearer one is taken
        kFar.transform.position = kMob.transform.position + (kMob.transform.position - Camera.main.transform.position).normalized * 0.5f;
        Vector3 vScreen = Camera.main.WorldToScreenPoint(kMob.transform.position);
        Input.Tap(vScreen.x, vScreen.y);
        EngineLoop.Frame();
        Assert.Same(kMob, SingleTon<UserAim>.Instance.Target);
        Assert.Same(kMob, kChar._Enemy);
        // The target is set in UserAim and in character 0's _Enemy, and the mob's aim marker is
        // shown.
        Assert.True(kMob.m_Aim.activeSelf);
    }

    /// <summary>
    /// The event NPC is tapped twice, one frame apart. The gems must rise by 10 only once, on the
    /// client and on the server.
    /// </summary>
    [Fact]
    public void TappingTheEventNpcGrantsItsItemOnce()
    {
        Post("UpdateStage.php", new { STAGE = 1, GOLD = 0.0, P_TotalStage = 1 });
        Boot(0, 0, 0);
        Assert.True(Play(() => SingleTon<StageMgr>.Instance.IsBattle(), 30f));
        EventNpc kEvent = UnityEngine.Object.FindObjectOfType<EventNpc>();

        Vector3 vScreen = Camera.main.WorldToScreenPoint(kEvent.transform.position);
        Input.Tap(vScreen.x, vScreen.y);
        EngineLoop.Frame();
        Input.Tap(vScreen.x, vScreen.y);
        EngineLoop.Frame();
        Assert.Equal(10, Player.GetResource(1));
        Assert.True(SavedWhen(p => (string)p["Player"]["P_Resource1"] == "10"));
    }

    // J20
    [Fact]
    public void RebirthTradesTheStageAndLevelsForRebirthPoints()
    {
        // Stage 50 and character 0 at level 30 give the values traced below.
        Post("UpdateStage.php", new { STAGE = 50, GOLD = 0.0, P_TotalStage = 50 });
        Post("UpdateChar.php", new { C_IDX = 0, C_Lv = 30 });
        Boot(0, 0, 0);
        BaseWindow<GameUIMgr>.Instance.Click_Item2();
        RebirthMgr kMgr = BaseWindow<RebirthMgr>.Instance;
        // 50^1.3 plus commander 0's rebirth bonus of 10
        Assert.EndsWith("171", kMgr._Label[5].text);

        kMgr.Click_Accept();
        Assert.Equal(0, Player.GetStage());
        Assert.Equal(1, Player.GetRebirth());
        Assert.Equal(1, Player.GetCharLv(0));
        // The gold after rebirth is 50 × 400 + (int)50^2.5 = 20000 + 17677 = 37677.
        Assert.Equal(50 * 400 + (int)Mathf.Pow(50f, 2.5f), Player.GetResource(0));
        // The points come from GetNationReturn applied to the 171 shown.
        Assert.Equal(Player.GetNationReturn(171), Player.GetResource(2));
        // back at stage 0 the button opens nothing
        BaseWindow<GameUIMgr>.Instance.Click_Item2();
        Assert.False(kMgr.IsShow());
        Assert.True(SavedWhen(p => (string)p["Player"]["P_Rebirth"] == "1" && (string)p["Player"]["P_Stage"] == "0"));
        // The stored points are parsed with double.Parse, so a fractional amount is compared
        // exactly as it was saved.
        Assert.Equal(Player.GetResource(2), double.Parse((string)Saved()["Player"]["P_Resource2"]));
    }
}
