/*
 * Runs the dungeon selection popup and tracks the chosen dungeon and each group's reached level.
 * Show builds a list with one entry per group for the scroll view, and DungeonItem rows read from
 * it. Choosing a dungeon calls SetDungeon, which sets a one-shot flag; CheckDungeon later consumes
 * it, spends the energy and calls SelectDungeon to find the group's highest level. AddLevel and
 * SetLevel then move through levels, up to that maximum. Each level change is saved in m_kSaveData
 * and sent to NetworkMgr.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DungeonMgr : ScrollPopup<DungeonMgr> {
    public Transform[] _Equip;
    public int DugeonLevel = 10;

    private int m_nSelect;
    public int m_nLevel = 1;
    public TableMgr.Dungeon m_kSelectDungeon;
    private int m_nMaxLevel;
    public bool m_bDugeonCheckflag = false;

    /// <summary>
    /// Maps a group to the level the player has reached in it. Missing groups count as level 1.
    /// </summary>
    private Dictionary<int, int> m_kSaveData = new Dictionary<int, int>();
    /// <summary>
    /// Holds one table row per group, in the order groups first appear in DungeonTable. A scroll
    /// row's _Num is an index into this list.
    /// </summary>
    private List<TableMgr.Dungeon> m_kList = new List<TableMgr.Dungeon>();
    public UILabel Label_money;
    public void Clear()
    {
        m_kSaveData.Clear();
        m_bDugeonCheckflag = false;
        m_nLevel = 1;
    }
    public void SetDungeon(int nGroup, int nLevel)
    {
        if (m_kSaveData.ContainsKey(nGroup))
        {
            m_kSaveData[nGroup] = nLevel;
        }
        else
        {
            m_kSaveData.Add(nGroup, nLevel);
        }
    }

    /// <summary>
    /// Sends the level to NetworkMgr, then stores it locally. The trailing SetDungeon adds the
    /// group if it is new, so the result is the same whether or not the key already exists.
    /// </summary>
    public void UpdateDungeon(int nGroup, int nLevel)
    {
        if (m_kSaveData.ContainsKey(nGroup))
        {
            m_kSaveData[nGroup] = nLevel;
        }

        SingleTon<NetworkMgr>.Instance.UpdateDungeon(nGroup, nLevel);

        SetDungeon(nGroup, nLevel);
    }

    public int GetDungeonlevel(int nGroup)
    {
        if( m_kSaveData.ContainsKey( nGroup ) )
        {
            return m_kSaveData[nGroup];
        }

        return 1;
    }

    /// <summary>
    /// The level stored in the group's entry is ignored. The row is looked up again by the group's
    /// saved level. Clears nothing else; the flag stays set until CheckDungeon consumes it.
    /// </summary>
    public void SetDungeon(TableMgr.Dungeon kDungeon)
    {
        m_nLevel = GetDungeonlevel(kDungeon.Group);
        m_kSelectDungeon = SingleTon<TableMgr>.Instance.GetDungeon(kDungeon.Group, m_nLevel);
        m_bDugeonCheckflag = true;
        Close();
    }

    /// <summary>
    /// Returns true at most once per SetDungeon call, because it clears the flag first. On that
    /// call it subtracts NeedEnergy from the player's energy and prepares level bounds through
    /// SelectDungeon.
    /// </summary>
    public bool CheckDungeon()
    {
        if  (m_bDugeonCheckflag)
        {
            m_bDugeonCheckflag = false;
            SingleTon<PlayerMgr>.Instance.AddResource((int)PlayerMgr.RESOURCE.ENERGY, -(m_kSelectDungeon.NeedEnergy), false);
            DungeonMgr.Instance.SelectDungeon();
            return true;
        }

        
        return false;
    }
    
    /// <summary>
    /// m_nMaxLevel is only set by SelectDungeon, so this and AddLevel assume that call came first.
    /// Before it, the maximum is 0.
    /// </summary>
    public bool CheckNext()
    {
        if (m_nLevel + 1 > m_nMaxLevel)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Subtracts one from the level and lets AddLevel add it back, so the clamp and the save in
    /// AddLevel also apply to a direct jump. Example: SetLevel(3) gives m_nLevel 2, then AddLevel
    /// makes it 3.
    /// </summary>
    public void SetLevel(int level)
    {
        m_nLevel = level-1;
        AddLevel();
        GameUIMgr.Instance._TweenBlind.PlayReverse();
    }

    /// <summary>
    /// Returns false once the new level reaches or passes the maximum, not only when it passes it.
    /// Example: maximum 5, level 4 becomes 5 and returns false. Both branches fetch the new level's
    /// row and save it through UpdateDungeon.
    /// </summary>
    public bool AddLevel()
    {
        m_nLevel++;
        if (m_nLevel >= m_nMaxLevel)
        {
            m_nLevel = m_nMaxLevel;
            m_kSelectDungeon = SingleTon<TableMgr>.Instance.GetDungeon(m_kSelectDungeon.Group, m_nLevel);
            UpdateDungeon(m_kSelectDungeon.Group, m_nLevel);
            return false;
        }

        m_kSelectDungeon = SingleTon<TableMgr>.Instance.GetDungeon(m_kSelectDungeon.Group, m_nLevel);

        UpdateDungeon(m_kSelectDungeon.Group, m_nLevel);

        return true;
    }

    /// <summary>
    /// The energy value currently shown on Label_money. SetResource moves it toward the player's
    /// real energy.
    /// </summary>
    double _Resource;
    IEnumerator SetResource()
    {
        if (_Resource > SingleTon<PlayerMgr>.Instance.GetResource(PlayerMgr.RESOURCE.ENERGY))
        {
            // 10 to the power of log10(d) gives back d, so each step closes the whole gap.
            // Example: shown 5, real 12, giving a step of 7 and a shown value of 12.
            _Resource -= Mathf.Pow(10, Mathf.Log10((float)(_Resource - SingleTon<PlayerMgr>.Instance.GetResource(PlayerMgr.RESOURCE.ENERGY))));
        }
        else if (_Resource < SingleTon<PlayerMgr>.Instance.GetResource(PlayerMgr.RESOURCE.ENERGY))
        {
            _Resource += Mathf.Pow(10, Mathf.Log10((float)(SingleTon<PlayerMgr>.Instance.GetResource(PlayerMgr.RESOURCE.ENERGY) - _Resource)));
        }
        Label_money.text = string.Format("{0}/20", _Resource);

        yield return new WaitForSeconds(0.025f);
        // Restarts itself by name every 0.025 seconds, so the label keeps following energy for as
        // long as the coroutine runs.
        StartCoroutine("SetResource");
    }

    /// <summary>
    /// Rebuilds m_kList from the table every time the popup opens. It then sizes the first scroll
    /// view to that list before calling Open.
    /// </summary>
    public override void Show()
    {
        m_kList = new List<TableMgr.Dungeon>();

        foreach (TableMgr.Dungeon kDungeon in SingleTon<TableMgr>.Instance.DungeonTable)
        {
            if (kDungeon.Group == -1)
            {
                continue;
            }

            // Keeps only the first row seen for each group, so later levels of that group are
            // skipped. Rows with Group -1 never enter the list.
            TableMgr.Dungeon kSearchDungeon = m_kList.Find( x=> x.Group == kDungeon.Group );
            if (kSearchDungeon == null)
            {
                m_kList.Add(kDungeon);
            }
        }

        TableMgr.Dungeon kDungeon2 = GetDungeon(m_nSelect);

        Label_money.text = string.Format("{0}/20", SingleTon<PlayerMgr>.Instance.GetResource(PlayerMgr.RESOURCE.ENERGY));
        StartCoroutine("SetResource");
        _DynamicScroll[0].SetCnt(m_kList.Count);
        _DynamicScroll[0].SetList();
        _DynamicScroll[0].PositionReset();
        Open();
    }

    /// <summary>
    /// Returns null for an index at or past the end, so callers must handle a missing row.
    /// </summary>
    public TableMgr.Dungeon GetDungeon(int num)
    {
        if (num >= m_kList.Count)
        {
            return null;
        }
        return m_kList[num];
    }

    /// <summary>
    /// Moves the _Equip[0] highlight under the clicked row and centres it there. The highlight is
    /// skipped if it is not assigned.
    /// </summary>
    public void SelectItem(int num, Transform form)
    {
        m_nSelect = num;
        TableMgr.Dungeon kDungeon = GetDungeon(m_nSelect);

        if (_Equip[0] == null)
            return;

        if (!_Equip[0].gameObject.activeSelf)
        {
            _Equip[0].gameObject.SetActive(true);
        }

        _Equip[0].parent = form;
        _Equip[0].localPosition = Vector3.zero;
    }

    public override void Click_Close()
    {
        Close();
    }

    public void Click_Energy()
    {

        DungeonEnergyMgr.Instance.Show();
    }

    /// <summary>
    /// Scans every table row of the selected group and keeps the highest Level, with 1 as the
    /// floor. It then resumes from the group's saved level.
    /// </summary>
    public void SelectDungeon()
    {
        SingleTon<SystemMgr>.Instance.m_Mode = SystemMgr.GAMEMODE.DUNGEON;
        m_nMaxLevel = 1;
        foreach (TableMgr.Dungeon dungeon in SingleTon<TableMgr>.Instance.DungeonTable)
        {
            if (dungeon.Group == m_kSelectDungeon.Group)
            {
                if( m_nMaxLevel <= dungeon.Level )
                {
                    m_nMaxLevel = dungeon.Level;
                }
            }
        }

        m_nLevel = GetDungeonlevel(m_kSelectDungeon.Group);
    }
}
