/*
 * The shipped tables: TableMgr.LoadTable reads all of them with the key of the settings file, and
 * lookups the jobs rely on (a shop price, a stage's wave of mobs, a boss, a language text, a flag)
 * come back from the files.
 */
using System;
using UnityEngine;
using Xunit;

public class TableTests : IDisposable
{
    public TableTests()
    {
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    static TableMgr Load()
    {
        TableMgr kTable = SingleTon<TableMgr>.Instance;
        kTable._Key = SingleTon<ConfigMgr>.Instance.GetKey();
        EngineLoop.Frame();     // Start makes the lists LoadTable fills
        kTable.LoadTable();
        return kTable;
    }

    [Fact]
    public void LoadTableReadsEveryTable()
    {
        TableMgr kTable = Load();

        Assert.Equal(6, kTable.GetCharCnt());
        Assert.Equal(4, kTable.GetCommanderCnt());
        Assert.Equal(17, kTable.GetWeaponCnt());
        Assert.Equal(16, kTable.GetEquipCnt());
        Assert.Equal(8, kTable.GetAttendanceRewardCnt());
        Assert.Equal(34, kTable.GetItemTypeCnt());
        Assert.Equal(33, kTable.GetVersionfileCnt());
        Assert.Equal(1, kTable.GetVersionfile("Shop.csv"));
        Assert.Equal(9999, kTable.GetConfigStageMax());
        Assert.Equal(5, kTable.GetMaxGrade(0));
        Assert.Equal(5, kTable.GetCharSkillCnt(0));
        Assert.Equal(4, kTable.GetCommanderSkillCnt(3));

        // Every weekday has an open dungeon: the third group is open every day (8).
        Assert.Equal(8, kTable.GetDungeon(2, 1).Active1);
        Assert.Equal(-1, kTable.GetTutoDungeon().Group);
    }

    [Fact]
    public void LookupsComeBackFromTheFiles()
    {
        TableMgr kTable = Load();

        bool bKorean = SingleTon<PrefsMgr>.Instance.GetLanguage() == 0;

        // The diamond tab's second row is real money: 5 dollars, or 5900 won for Korean players.
        Assert.Equal(bKorean ? -3 : -1, kTable.GetShopCostType(2, 1));
        Assert.Equal(5, kTable.GetShopCostValue(2, 1, -1));
        Assert.Equal(5900, kTable.GetShopCostValue(2, 1, -3));
        Assert.Equal("diamond_330", kTable.GetShopSku(2, 1));
        Assert.Equal(7, kTable.GetShopPakage(8, 6));
        Assert.Equal(22, kTable.GetPackage(7).ItemType[0]);

        // Stage 1 (index 0), first wave: two infantry and a rifleman; the boss comes on stage 5.
        Assert.Equal(0, SingleTon<PlayerMgr>.Instance.GetStage());
        Assert.Equal(2, kTable.GetWaveCnt());
        Assert.Equal(0, kTable.GetWaveMob(0, 0));
        Assert.Equal(1, kTable.GetWaveMob(0, 2));
        Assert.Equal(-1, kTable.GetWaveMob(0, 3));
        Assert.Equal(6, kTable.FindBossmob(5).Boss);
        Assert.True(kTable.GetMobBos(6));

        // Text in the player's language, by id and by its Korean text.
        Assert.Equal(bKorean ? "재화가 부족하여 구매할 수 없습니다." : "You do not have enough to pay this price.", kTable.GetLanguage(340));
        Assert.Equal(bKorean ? "장착" : "Equip", kTable.GetLanguage("장착"));

        // Flags match their country code in any case ("idx" column); an unknown code gets 110.
        Assert.Equal(2, kTable.FindFlag("us"));
        Assert.Equal(110, kTable.FindFlag("XX"));
    }
}
