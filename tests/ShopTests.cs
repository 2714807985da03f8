/*
 * The shop jobs through the game's own code: a returning player (past the tutorial, set up on the
 * server stand-in started in-process) boots, logs in, opens the shop with the top bar's button and
 * presses the rows and popups as a player would; each result is read on the client and in the
 * server's state.json.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests : GameSession
{
    /// <summary>
    /// Used as both the UUID and the ID of the server account, and again in Boot(Id), so the client
    /// logs in to the same account the server posts have set up.
    /// </summary>
    const string Id = "shopper";

    public override void Dispose()
    {
        // PayForTests is static, so a test that turned payment on would leave it on for later
        // tests in the same process unless it is reset here before the base teardown.
        StoreStandIn.PayForTests = false;
        base.Dispose();
    }

    // A returning player with these gems and this energy, logged in and on the Stage scene.
    void Boot(double gems, double energy = 0)
    {
        // The login must come first: its reply gives the IDX, as a string, and every later post
        // names the account by UUID and IDX.
        _Idx = int.Parse((string)Post("Login.php", new { Version = 100, UUID = Id, Type = "Guest", ID = Id })["IDX"]);
        Post("UpdateTuto.php", new { UUID = Id, IDX = _Idx, Tuto = 2 });
        // Gems go in as resource Type 1 and energy as Type 4, the same numbers Gems() and the
        // energy checks read back.
        Post("AddResource.php", new { UUID = Id, IDX = _Idx, Type = 1, Count = gems });
        Post("AddResource.php", new { UUID = Id, IDX = _Idx, Type = 4, Count = energy });
        // The client boots only after the server holds the tutorial state and resources, so its
        // login picks them up.
        Boot(Id);
        Assert.True(EngineLoop.RunUntil(() => GameObject.Find("StageMgr") != null, 30f));
    }

    // The count the server holds of a table's rows (Weapon: W_Cnt, Equip: E_Cnt).
    int SavedCount(string table, string count)
    {
        JsonNode kRows = Saved()["Rows"][table];
        // A table with no rows yet gives 0. Otherwise each row's count, stored as a string, is
        // parsed and summed: three normal pieces and one rare saved as separate rows would total
        // 4.
        return kRows == null ? 0 : kRows.AsObject().Sum(r => int.Parse((string)r.Value[count]));
    }

    string SavedValue(string name)
    {
        // Values come back as strings, so the tests compare against text such as "40".
        return (string)Saved()["Player"][name];
    }

    // Frames until the server holds what the client sent.
    static void Until(Func<bool> done)
    {
        // A 10 second limit, shorter than the 30 seconds Boot allows for the scene to load.
        Assert.True(EngineLoop.RunUntil(done, 10f));
    }

    static ShopMgr Shop()
    {
        return BaseWindow<ShopMgr>.Instance;
    }

    static ShopItem Row(int n)
    {
        // Returns null past the last row, which the tab test uses to check the row count.
        return (ShopItem)Shop()._DynamicScroll[0].GetItem(n);
    }

    static double Gems()
    {
        return SingleTon<PlayerMgr>.Instance.GetResource(1);
    }

    [Fact]
    public void EveryTabListsItsRowsWithTheirPrices()
    {
        Boot(0);
        GameUIMgr.Instance.Click_Item1();
        Assert.True(Shop().IsShow());
        // The shop opens on order type 2. The real-money test presses Row(0) without choosing a
        // tab and relies on this.
        Assert.Equal(2, Shop().GetOrdertype());

        TableMgr kTable = SingleTon<TableMgr>.Instance;
        foreach (Action kTab in new Action[] { Shop().Click_Weapon, Shop().Click_Gold, Shop().Click_Diamond, Shop().Click_CombatEquipBox, Shop().Click_Package, Shop().Click_Package2 })
        {
            kTab();
            // Each tab press changes the order type, so it is read after the press and used for
            // both the row count and the prices.
            int nOrder = Shop().GetOrdertype(), nCnt = kTable.GetShopCnt(nOrder);
            Assert.True(nCnt > 0);
            Assert.NotNull(Row(nCnt - 1));
            Assert.Null(Row(nCnt));
            for (int i = 0; i < nCnt; i++)
            {
                int nCostType = kTable.GetShopCostType(nOrder, i);
                // Cost type -2 shows language text 35 instead of a number. Any other type shows
                // that type's cost value through ToString.
                Assert.Equal(nCostType == -2 ? kTable.GetLanguage(35) : kTable.GetShopCostValue(nOrder, i, nCostType).ToString(), Row(i)._Label[0].text);
                Assert.NotEqual("", Row(i)._Label[1].text);
            }
        }
        Shop().Click_Package();
        // The package tab's first row starts at a day count of 0 out of 3.
        Assert.Equal("0/3", Row(0).m_daycount.text);
        Shop().Click_Weapon();
        Assert.StartsWith("[b2b6b9]Normal : ", Row(0)._Label[2].text);

        Shop().Click_Close();
        Assert.False(Shop().IsShow());
    }

    // Presses a row priced in a currency and accepts the question; the grant comes with the reply.
    static void BuyByGems(Action kTab, int nRow, Func<bool> granted)
    {
        // The tab is pressed first so that Row(nRow) is read from that tab's list.
        kTab();
        Row(nRow).OnClick();
        Assert.True(BaseWindow<TwoButtonMgr>.Instance.IsShow());
        BaseWindow<TwoButtonMgr>.Instance.Click_Accept();
        // The grant arrives with the server's reply, so the check polls instead of reading at
        // once.
        Until(granted);
    }

    [Fact]
    public void TheShopStaysOpenOverAStageEndAndStillBuys()
    {
        Boot(1000);
        GameUIMgr.Instance.Click_Item1();
        StageMgr kFirst = SingleTon<StageMgr>.Instance;
        // kFirst == null uses Unity's equality for destroyed objects, so the wait ends once the
        // first stage's manager is gone and a new Stage scene is loaded.
        Assert.True(EngineLoop.RunUntil(() => kFirst == null && SceneIsStage(), 300f));

        Assert.True(Shop().IsShow());
        double dGold = SingleTon<PlayerMgr>.Instance.GetResource(0);
        BuyByGems(Shop().Click_Gold, 1, () => SingleTon<PlayerMgr>.Instance.GetResource(0) > dGold);
    }

    [Fact]
    public void GemsBuyAWeaponBoxGoldAndAnEquipmentBox()
    {
        Boot(1000);
        GameUIMgr.Instance.Click_Item1();
        PlayerMgr kPlayer = SingleTon<PlayerMgr>.Instance;
        TableMgr kTable = SingleTon<TableMgr>.Instance;
        double dGold = kPlayer.GetResource(0);

        BuyByGems(Shop().Click_Weapon, 0, () => Enumerable.Range(0, kTable.GetWeaponCnt()).Sum(kPlayer.GetWeaponCnt) == 1);
        BuyByGems(Shop().Click_Gold, 1, () => kPlayer.GetResource(0) > dGold);
        BuyByGems(Shop().Click_CombatEquipBox, 2, () => Enumerable.Range(0, kTable.GetEquipCnt()).Sum(kPlayer.GetEquipCnt) == 1);

        // Costs are read by order and row. The sum treats orders 0, 1 and 3 as the weapon, gold
        // and equipment-box tabs pressed above. Three costs of 100 would leave 700 of the 1000
        // gems.
        double dSpent = kTable.GetShopCostValue(0, 0) + kTable.GetShopCostValue(1, 1) + kTable.GetShopCostValue(3, 2);
        Assert.Equal(1000 - dSpent, Gems());
        Assert.Equal(dGold + kTable.GetProductValue(kTable.GetShopNum(1, 1)), kPlayer.GetResource(0));
        // The equipment box was bought last, so once its save arrives the gem and weapon values
        // checked next are taken as saved too.
        Until(() => SavedCount("Equip", "E_Cnt") == 1);
        Assert.Equal((1000 - dSpent).ToString(), SavedValue("P_Resource1"));
        Assert.Equal(1, SavedCount("Weapon", "W_Cnt"));
    }

    [Fact]
    public void TooFewGemsShowTheMessageAndSpendNothing()
    {
        Boot(40);
        GameUIMgr.Instance.Click_Item1();

        Shop().Click_Weapon();
        Row(0).OnClick();
        BaseWindow<TwoButtonMgr>.Instance.Click_Accept();
        // A fixed second instead of Until, because nothing should reach the server to wait for.
        EngineLoop.Run(1f);

        Assert.True(BaseWindow<OneButtonMgr>.Instance.IsShow());
        Assert.Equal(SingleTon<TableMgr>.Instance.GetLanguage(340), BaseWindow<OneButtonMgr>.Instance._Label[0].text);
        Assert.Equal(40, Gems());
        Assert.Equal("40", SavedValue("P_Resource1"));
        Assert.Equal(0, SavedCount("Weapon", "W_Cnt"));
    }

    [Fact]
    public void ARealMoneyProductIsGrantedOnlyWhenTheStoreAnswersPaid()
    {
        Boot(0);
        GameUIMgr.Instance.Click_Item1();
        // The product value for order 2, row 0 is read before either press so it can be matched
        // against the saved gems.
        int nValue = SingleTon<TableMgr>.Instance.GetProductValue(SingleTon<TableMgr>.Instance.GetShopNum(2, 0));

        // The billing stand-in answers unpaid.
        Row(0).OnClick();
        EngineLoop.Run(1f);
        // After the unpaid answer the waiting popup is closed and nothing was granted.
        Assert.False(BaseWindow<WaitingMgr>.Instance.IsShow());
        Assert.Equal(0, Gems());
        Assert.Equal("0", SavedValue("P_Resource1"));

        // Dispose turns this back off.
        StoreStandIn.PayForTests = true;
        Row(0).OnClick();
        Until(() => SavedValue("P_Resource1") == nValue.ToString());
        Assert.Equal(nValue, Gems());
    }

    [Fact]
    public void AdRewardsStopAtThreeADay()
    {
        Boot(0);
        GameUIMgr.Instance.Click_Item1();
        Shop().Click_Package();

        for (int i = 1; i <= 3; i++)
        {
            Row(0).OnClick();
            Assert.True(BaseWindow<PackageConfirm>.Instance.IsShow());
            BaseWindow<PackageConfirm>.Instance.Purchase();
            // One frame is enough for the ad's answer to raise the shown count.
            EngineLoop.Frame(); // the ad's answer
            Assert.Equal(i + "/3", Row(0).m_daycount.text);
        }
        Until(() => SavedValue("Daycount1") == "3");
        // The saved field is only checked to have moved off "0" after the three ad rewards.
        Assert.NotEqual("0", SavedValue("p_AutoSkilltime"));

        // the row is greyed out: a fourth press opens nothing
        Assert.True(Row(0).daybkimage.activeSelf);
        Row(0).OnClick();
        Assert.False(BaseWindow<PackageConfirm>.Instance.IsShow());
        // The client keeps the same count of 3 in m_DayCount[0].
        Assert.Equal(3, SingleTon<PlayerMgr>.Instance.m_DayCount[0]);

        // the gold tab's ad, drawn in the same row, has no daily limit
        double dGold = SingleTon<PlayerMgr>.Instance.GetResource(0);
        Shop().Click_Gold();
        Row(0).OnClick();
        EngineLoop.Frame();
        // A single frame after the press, gold has already risen by exactly the product value of
        // order 1, row 0.
        Assert.Equal(dGold + SingleTon<TableMgr>.Instance.GetProductValue(SingleTon<TableMgr>.Instance.GetShopNum(1, 0)), SingleTon<PlayerMgr>.Instance.GetResource(0));
        // the ad answers after the shop has noted the purchase as an ad
        string szLog = System.IO.Path.Combine(_Dir, "server", "log.txt");
        Until(() => System.IO.File.Exists(szLog) && System.IO.File.ReadAllText(szLog).Contains("t_log=AD"));
    }

    [Fact]
    public void APackageBoughtWithGemsGrantsItsContents()
    {
        // Exactly 150 gems, the pack's price, so the balance must end at 0.
        Boot(150);
        GameUIMgr.Instance.Click_Item1();
        Shop().Click_Package2();

        // the equipment supply pack: three normal pieces and one rare, for 150 gems
        Row(2).OnClick();
        Assert.Equal("X3", BaseWindow<PackageConfirm>.Instance._Label[2].text);
        BaseWindow<PackageConfirm>.Instance.Purchase();

        // Four pieces in all: the three normal and one rare, summed across the saved equipment
        // rows.
        Until(() => SavedCount("Equip", "E_Cnt") == 4);
        Assert.Equal(0, Gems());
        Assert.Equal("0", SavedValue("P_Resource1"));
        Assert.Equal(4, Enumerable.Range(0, SingleTon<TableMgr>.Instance.GetEquipCnt()).Sum(SingleTon<PlayerMgr>.Instance.GetEquipCnt));
    }

    [Fact]
    public void TheStarterPackIsGrantedOnceAndRefusedTheSecondTime()
    {
        Boot(0);
        GameUIMgr.Instance.Click_Item1();
        Shop().Click_Package();
        PlayerMgr kPlayer = SingleTon<PlayerMgr>.Instance;
        double dGold = kPlayer.GetResource(0);
        // Counts characters whose level number is above 0; a new character from the pack adds one.
        Func<int> nOwned = () => Enumerable.Range(0, kPlayer.GetCharLvCnt()).Count(c => kPlayer.GetCharLvNumber(c) > 0);
        int nChars = nOwned();

        // a payment the store refuses leaves the pack to be bought
        Row(1).OnClick();
        BaseWindow<PackageConfirm>.Instance.Purchase();
        EngineLoop.Run(1f);
        // After the refused payment the starter pack is still unclaimed.
        Assert.Equal(0, kPlayer.m_ChoboSet);
        StoreStandIn.PayForTests = true;

        // gold, gems and a new character
        Row(1).OnClick();
        BaseWindow<PackageConfirm>.Instance.Purchase();
        // Both values are awaited because gems and the pack flag are saved as separate fields.
        Until(() => SavedValue("P_Resource1") == "300" && SavedValue("ChoboSet") == "1");
        // The pack's gold arrives on the client as exactly 50000 more.
        Assert.Equal(dGold + 50000, kPlayer.GetResource(0));
        Assert.Equal(nChars + 1, nOwned());

        Row(1).OnClick();
        BaseWindow<PackageConfirm>.Instance.Purchase();
        EngineLoop.Run(1f);
        // A third purchase after the pack was granted shows language text 443, and gems stay at
        // 300.
        Assert.Equal(SingleTon<TableMgr>.Instance.GetLanguage(443), BaseWindow<OneButtonMgr>.Instance._Label[0].text);
        Assert.Equal(300, Gems());
        Assert.Equal("300", SavedValue("P_Resource1"));
    }

    [Fact]
    public void EnergyIsBoughtAndRefusedWhenFull()
    {
        // Starts with 100 gems and 15 energy.
        Boot(100, 15);
        GameUIMgr.Instance.Click_Dungeon();
        BaseWindow<DungeonMgr>.Instance.Click_Energy();
        DungeonEnergyMgr kEnergy = BaseWindow<DungeonEnergyMgr>.Instance;
        Assert.True(kEnergy.IsShow());
        TableMgr kTable = SingleTon<TableMgr>.Instance;

        kEnergy.Click_Buy1();
        // The saved energy shows Buy1 adding 1 (15 to 16) and, next, Buy2 adding 10 (16 to 26).
        Until(() => SavedValue("P_Resource4") == "16");
        kEnergy.Click_Buy2();
        Until(() => SavedValue("P_Resource4") == "26");
        // Each buy is charged at order 7's cost for that row, 0 or 1.
        double dGems = 100 - kTable.GetShopCostValue(7, 0) - kTable.GetShopCostValue(7, 1);
        Assert.Equal(dGems, Gems());
        Assert.Equal(dGems.ToString(), SavedValue("P_Resource1"));

        // At 26 energy a further Buy1 is refused with language text 642, and neither energy nor
        // gems change.
        kEnergy.Click_Buy1();
        EngineLoop.Run(1f);
        Assert.Equal(kTable.GetLanguage(642), BaseWindow<OneButtonMgr>.Instance._Label[0].text);
        Assert.Equal(26, SingleTon<PlayerMgr>.Instance.GetResource(4));
        Assert.Equal(dGems, Gems());
        Assert.Equal("26", SavedValue("P_Resource4"));
    }
}
