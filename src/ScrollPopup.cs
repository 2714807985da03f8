/*
 * A popup holding scroll lists (_DynamicScroll). The scenes held the lists, each with the prefab
 * of its rows; here Awake makes them inside the window's first visible object, so they show and
 * hide with the window, one per row class that s_RowType gives for the popup class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScrollPopup<T> : NormalPopup<T> where T : MonoBehaviour
{
    public DynamicScroll[] _DynamicScroll;

    // Row class of each list, by popup class and list index.
    private static readonly Dictionary<Type, Type[]> s_RowType = new Dictionary<Type, Type[]>
    {
        { typeof(CharMgr),          new Type[] { typeof(CharItem), typeof(SkillItem) } },
        { typeof(CommanderMgr),     new Type[] { typeof(CommanderItem), typeof(SkillItem) } },
        { typeof(DungeonMgr),       new Type[] { typeof(DungeonItem) } },
        { typeof(EquipMgr),         new Type[] { typeof(EquipItem) } },
        { typeof(FlagMgr),          new Type[] { typeof(FlagItem) } },
        { typeof(MailMgr),          new Type[] { typeof(MailItem) } },
        { typeof(MissionMgr),       new Type[] { typeof(MissionItem) } },
        { typeof(RankingMgr),       new Type[] { typeof(RankingReward), typeof(RankingItem) } },
        { typeof(ShopMgr),          new Type[] { typeof(ShopItem) } },
        { typeof(TotalRankingMgr),  new Type[] { typeof(TotalRankingItem) } },
        { typeof(WeaponMgr),        new Type[] { typeof(WeaponChar), typeof(WeaponItem) } },
    };

    protected override void Awake()
    {
        base.Awake();

        Type[] kRowType;
        if (!s_RowType.TryGetValue(typeof(T), out kRowType))
            kRowType = new Type[0];

        _DynamicScroll = new DynamicScroll[kRowType.Length];
        for (int i = 0; i < kRowType.Length; i++)
        {
            GameObject gList = new GameObject("_DynamicScroll" + i);
            gList.transform.parent = _Visible[0].transform;

            _DynamicScroll[i] = gList.AddComponent<DynamicScroll>();
            _DynamicScroll[i]._ItemType = kRowType[i];
        }
    }
}
