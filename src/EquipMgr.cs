/*
 * Runs the equipment popup for one character at a time. Show builds the list of characters with a
 * level and the list of every table equipment, and sizes the scroll view. The shared state is
 * _SelectedChar and _SelectedEquip: EquipItem rows read them, and SetSelectEquip redraws the
 * detail panel from them and then refreshes every row. Equip, unequip and upgrade actions change
 * the player's data through PlayerMgr and then redraw. Click_Upgrade treats the button's sprite
 * name as its enabled state.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipMgr : ScrollPopup<EquipMgr>
{
    public Transform[] _Equip;

    private int _Selected;
    /// <summary>
    /// -1 until SetCharList or a character call picks one.
    /// </summary>
    private int _SelectedChar = -1;
    /// <summary>
    /// The table IDX of the equipment in the detail panel. -1 makes SetSelectEquip do nothing.
    /// </summary>
    private int _SelectedEquip = 1;

    private List<int> _CharIDXList = new List<int>();
    private int _CharIDXListIndex;

    private List<TableMgr.Equip> _EquipIDXList = new List<TableMgr.Equip>();

    /// <summary>
    /// Awake fills all four slots with empty lists, and GetEquipChar reads them by _Selected.
    /// </summary>
    private List<int>[] _EquipCharList = new List<int>[4];

    public UITexture _TextureChar;
    public UITexture _TextureSlot1;
    public UITexture _TextureSlot2;

    public UITexture TextureSelectEquip;

    public UILabel m_EquipLv;
    public UILabel m_EquipName;

    public UILabel Label_Stat;
    public UILabel Label_Upgrade;

    public UIButton Button_Equip;
    public UIButton Button_Upgrade;

    public UILabel Label_Equip;

    void Awake()
    {
        base.Awake();
        for (int i = 0; i < _EquipCharList.Length; ++i)
        {
            _EquipCharList[i] = new List<int>();
        }       
    }

    public override void Show()
    {
        Open();        

        // Runs with the previous character, then SetCharList picks the character from CharMgr and
        // redraws. SetEquipList resizes the scroll view before the last redraw, so rows reflect
        // the new list.
        EquipSelect(_SelectedEquip);

        SetCharList();
        SetEquipList();

        SetSelectEquip();    
    }

    /// <summary>
    /// The first positive stat decides the line, in this order: damage, defense, hitrate,
    /// evasiontrate, CriRate, CriDamage, Bullet, MaxHp. A positive Value replaces the base number,
    /// shown with two decimals for the first six. Otherwise the base is shown; from hitrate on,
    /// Value is also added. If no stat is positive the result is empty.
    /// </summary>
    string GetStat(TableMgr.Equip equip, PlayerMgr.Equipdata pEquip)
    {
        if (equip.damage > 0)
        {
            if (pEquip.Value > 0)
            {
                return string.Format("{0} : {1:0.00}", SingleTon<TableMgr>.Instance.GetLanguage(45), pEquip.Value);
            }
            return string.Format("{0} : {1}", SingleTon<TableMgr>.Instance.GetLanguage(45), equip.damage);
        }
        else if (equip.defense > 0)
        {
            if (pEquip.Value > 0)
            {
                return string.Format("{0} : {1:0.00}", SingleTon<TableMgr>.Instance.GetLanguage(51), pEquip.Value);
            }
            return string.Format("{0} : {1}", SingleTon<TableMgr>.Instance.GetLanguage(51), equip.defense);
        }
        else if (equip.hitrate > 0)
        {
            if (pEquip.Value > 0)
            {
                return string.Format("{0} : {1:0.00}", SingleTon<TableMgr>.Instance.GetLanguage(52), pEquip.Value);
            }
            return string.Format("{0} : {1}", SingleTon<TableMgr>.Instance.GetLanguage(52), equip.hitrate + pEquip.Value);
        }
        else if (equip.evasiontrate > 0)
        {
            if (pEquip.Value > 0)
            {
                return string.Format("{0} : {1:0.00}", SingleTon<TableMgr>.Instance.GetLanguage(53), pEquip.Value);
            }
            return string.Format("{0} : {1}", SingleTon<TableMgr>.Instance.GetLanguage(53), equip.evasiontrate + pEquip.Value);
        }
        else if (equip.CriRate > 0)
        {
            if (pEquip.Value > 0)
            {
                return string.Format("{0} : {1:0.00}", SingleTon<TableMgr>.Instance.GetLanguage(54), pEquip.Value);
            }
            return string.Format("{0} : {1}", SingleTon<TableMgr>.Instance.GetLanguage(54), equip.CriRate + pEquip.Value);
        }
        else if (equip.CriDamage > 0)
        {
            if (pEquip.Value > 0)
            {
                return string.Format("{0} : {1:0.00}", SingleTon<TableMgr>.Instance.GetLanguage(262), pEquip.Value);
            }
            return string.Format("{0} : {1}", SingleTon<TableMgr>.Instance.GetLanguage(262), equip.CriDamage + pEquip.Value);
        }
        else if (equip.Bullet > 0)
        {
            if (pEquip.Value > 0)
            {
                return string.Format("{0} : {1}", SingleTon<TableMgr>.Instance.GetLanguage(263), pEquip.Value);
            }
            return string.Format("{0} : {1}", SingleTon<TableMgr>.Instance.GetLanguage(263), equip.Bullet + pEquip.Value);
        }
        else if (equip.MaxHp > 0)
        {
            if (pEquip.Value > 0)
            {
                return string.Format("{0} : {1}", SingleTon<TableMgr>.Instance.GetLanguage(264), pEquip.Value);
            }
            return string.Format("{0} : {1}", SingleTon<TableMgr>.Instance.GetLanguage(264), equip.MaxHp + pEquip.Value);
        }
        return string.Empty;
    }

    /// <summary>
    /// Redraws the portrait, the character's two slots, the stat line and the buttons for
    /// _SelectedEquip. It ends by refreshing every visible row.
    /// </summary>
    public void SetSelectEquip()
    {
        if (_SelectedEquip == -1)
        {
            return;
        }

        TableMgr.Equip kEquip = SingleTon<TableMgr>.Instance.GetEquip(_SelectedEquip);
        {
            PlayerMgr.Equipdata pEquip = SingleTon<PlayerMgr>.Instance.GetEquipdata(_SelectedEquip);
            _TextureChar.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("P_Char", _SelectedChar);

            int nEquip1 = -1;
            int nEquip2 = -1;

            nEquip1 = SingleTon<PlayerMgr>.Instance.GetNowEuipEquip1(_SelectedChar);
            nEquip2 = SingleTon<PlayerMgr>.Instance.GetNowEuipEquip2(_SelectedChar);

            m_EquipName.text = SingleTon<TableMgr>.Instance.GetLanguage(kEquip.Name);

            if (nEquip1 < 0)
            {
                _TextureSlot1.mainTexture = null;
                _TextureSlot1.gameObject.SetActive(false);
            }
            else
            {
                _TextureSlot1.gameObject.SetActive(true);
                TableMgr.Equip kSlotEquip = SingleTon<TableMgr>.Instance.GetEquip(nEquip1);
                _TextureSlot1.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("CombatEquip", kSlotEquip.icon);
                Label_Stat.text = GetStat(kEquip, pEquip);
            }
            if (nEquip2 < 0)
            {
                _TextureSlot2.mainTexture = null;
                _TextureSlot2.gameObject.SetActive(false);
            }
            else
            {
                _TextureSlot2.gameObject.SetActive(true);
                TableMgr.Equip kSlotEquip = SingleTon<TableMgr>.Instance.GetEquip(nEquip2);
                _TextureSlot2.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("CombatEquip", kSlotEquip.icon);
            }

            Label_Stat.text = GetStat(kEquip, pEquip);


            TextureSelectEquip.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("CombatEquip", kEquip.icon);

            // Level 0 gives both buttons the PopupBtn04 sprite, which Click_Upgrade reads as
            // disabled, and leaves Label_Equip as it was.
            if (pEquip.level == 0)
            {
                Button_Upgrade.normalSprite = "PopupBtn04";
                Button_Equip.normalSprite = "PopupBtn04";
                Label_Upgrade.text = string.Empty;
                m_EquipLv.text = "None";
            }
            else 
            {
                // The equip button label switches to the unequip text when either of the
                // character's slots holds this item.
                if (_SelectedEquip == nEquip1 || _SelectedEquip == nEquip2)
                {
                    Label_Equip.text = SingleTon<TableMgr>.Instance.GetLanguage("해제");
                    Button_Equip.normalSprite = "PopupBtn05";
                }
                else
                {
                    Label_Equip.text = SingleTon<TableMgr>.Instance.GetLanguage("장착");
                    Button_Equip.normalSprite = "PopupBtn05";
                }
                m_EquipLv.text = string.Format("Lv {0}", pEquip.level.ToString());
                // Upgrade is offered once the owned count reaches Upgrade + Upgradeup × level.
                // Otherwise the label shows how far along the count is.
                if (pEquip.Cnt >= kEquip.Upgrade + (kEquip.Upgradeup * pEquip.level))
                {
                    Button_Upgrade.normalSprite = "PopupBtn05";
                    Label_Upgrade.text = SingleTon<TableMgr>.Instance.GetLanguage("업그레이드");
                }
                else
                {
                    
                    Button_Upgrade.normalSprite = "PopupBtn04";
                    int nEquipLv = SingleTon<PlayerMgr>.Instance.GetEquipLv(kEquip._IDX);
                    Label_Upgrade.text = string.Format("{0} / {1}", SingleTon<PlayerMgr>.Instance.GetEquipCnt(kEquip._IDX), kEquip.Upgrade + (kEquip.Upgradeup * nEquipLv));
                }
            }
            UpdateItem();
        }
    }

    /// <summary>
    /// Finds rows through the scroll view's child components, so only rows that exist right now are
    /// redrawn.
    /// </summary>
    void UpdateItem()
    {
        EquipItem[] equips = _DynamicScroll[0].gameObject.GetComponentsInChildren<EquipItem>();
        foreach (EquipItem kItem in equips)
        {
            kItem.SetScreen();
        }
    }

    /// <summary>
    /// An empty slot (negative value) changes nothing, but the rows are still redrawn.
    /// </summary>
    public void Click_Slot1()
    {
        int nEquip1 = SingleTon<PlayerMgr>.Instance.GetNowEuipEquip1(_SelectedChar);
        if (nEquip1 >= 0)
        {
            EquipSelect(nEquip1);
        }
        UpdateItem(); 
    }
    public void Click_Slot2()
    {
        int nEquip2 = SingleTon<PlayerMgr>.Instance.GetNowEuipEquip2(_SelectedChar);
        if (nEquip2 >= 0)
        {
            EquipSelect(nEquip2);
        }
        UpdateItem(); 
    }

    public void Click_Char()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
        Close();
        CharMgr.Instance.Show();
    }

    /// <summary>
    /// Order matters. An item already in slot 1 or slot 2 is removed from it. Otherwise it goes
    /// into the first empty slot, and if both are full, into slot 1 through ChangeEquipChar1.
    /// Unowned (level 0) items are ignored.
    /// </summary>
    public void Click_Equip()
    {
        int nEquip1 = -1;
        int nEquip2 = -1;

        if (SingleTon<PlayerMgr>.Instance.GetEquipLv(_SelectedEquip) == 0)
            return;

        nEquip1 = SingleTon<PlayerMgr>.Instance.GetNowEuipEquip1(_SelectedChar);
        nEquip2 = SingleTon<PlayerMgr>.Instance.GetNowEuipEquip2(_SelectedChar);

        if (_SelectedEquip == nEquip1)
        {
            SingleTon<PlayerMgr>.Instance.DelCharEquip1(_SelectedChar);
            SetSelectEquip();
        }
        else if (_SelectedEquip == nEquip2)
        {
            SingleTon<PlayerMgr>.Instance.DelCharEquip2(_SelectedChar);
            SetSelectEquip();
        }
        else
        {
            if (nEquip1 == -1)
            {
                SingleTon<PlayerMgr>.Instance.UpdateEquipChar1(_SelectedEquip, _SelectedChar);
                SetSelectEquip();
                return;
            }
            if (nEquip2 == -1)
            {
                SingleTon<PlayerMgr>.Instance.UpdateEquipChar2(_SelectedEquip, _SelectedChar);
                SetSelectEquip();
                return;
            }
            SingleTon<PlayerMgr>.Instance.ChangeEquipChar1(_SelectedEquip, _SelectedChar);
            SetSelectEquip();
        }
    }

    public void Click_Upgrade()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
        // The sprite set by SetSelectEquip acts as the enabled flag, so these names must stay the
        // same in both places.
        if (Button_Upgrade.normalSprite == "PopupBtn04")
            return;
        EquipUpgradeMgr.Instance.Show();
    }

    public override void Click_Close()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
        Close();
    }

    public void Click_OK()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
        Close();
    }


    #region EquipSetting
    /// <summary>
    /// Turns on the _Equip[1] highlight before redrawing, so EquipItem can move it onto the
    /// selected row.
    /// </summary>
    public void EquipSelect(int _Num)
    {
        _SelectedEquip = _Num;
        {
            if (!_Equip[1].gameObject.activeSelf)
            {
                _Equip[1].gameObject.SetActive(true);
            }
            SetSelectEquip();
        }
    }

    public int GetSelectedChar()
    {
        return _SelectedChar;
    }

    public int GetSelectedEquip()
    {
        return _SelectedEquip;
    }

    public void CharSelect(int _Num)
    {
        _SelectedChar = _Num;
    }

    /// <summary>
    /// Clamps at the first character instead of wrapping. Requires _CharIDXList to have at least
    /// one entry.
    /// </summary>
    public void PrevChar()
    {
        _CharIDXListIndex--;
        if (_CharIDXListIndex <= 0)
        {
            _CharIDXListIndex = 0;
        }
        _SelectedChar = _CharIDXList[_CharIDXListIndex];
        SetSelectEquip();
    }

    /// <summary>
    /// Clamps at the last character. An empty list gives index -1.
    /// </summary>
    public void NextChar()
    {
        _CharIDXListIndex++;
        if (_CharIDXListIndex >= _CharIDXList.Count)
        {
            _CharIDXListIndex = _CharIDXList.Count - 1;
        }
        _SelectedChar = _CharIDXList[_CharIDXListIndex];
        SetSelectEquip();
    }
    #endregion
    #region SettingFunctions

    /// <summary>
    /// When nChar is not in the list, both the index and _SelectedChar keep their old values.
    /// </summary>
    private void SelectChar(int nChar)
    {
        for (int i = 0; i < _CharIDXList.Count; ++i)
        {
            if (_CharIDXList[i] == nChar)
            {
                _CharIDXListIndex = i;
                _SelectedChar = nChar;
                return;
            }
        }
    }

    /// <summary>
    /// Keeps only character indices whose level is above 0, in index order.
    /// </summary>
    private void SetCharList()
    {
        _CharIDXList.Clear();
        for (int i = 0; i < SingleTon<PlayerMgr>.Instance.GetCharLvCnt(); i++)
        {
            if (SingleTon<PlayerMgr>.Instance.GetCharLvNumber(i) > 0)
            {
                _CharIDXList.Add(i);
            }
        }

        int nChar = CharMgr.Instance.GetSelectedChar();
        SelectChar(nChar);
        SetSelectEquip();

    }

    /// <summary>
    /// Adds every table equipment in table order, so scroll index i matches GetEquip(i).
    /// </summary>
    private void SetEquipList()
    {
        _EquipIDXList.Clear();
        for (int i = 0; i < SingleTon<TableMgr>.Instance.GetEquipCnt(); i++)
        {
            TableMgr.Equip kEquip = SingleTon<TableMgr>.Instance.GetEquip(i);
            _EquipIDXList.Add(kEquip);
        }

        _DynamicScroll[0].SetCnt(_EquipIDXList.Count);
        _DynamicScroll[0].SetList();
        _DynamicScroll[0].PositionReset();

    }


    /// <summary>
    /// Returns -1 for an empty list or an index past the end. EquipItem then works with -1 as the
    /// IDX.
    /// </summary>
    public int GetEquipIDX( int _Num )
    {
        if (_EquipIDXList.Count == 0)
        {
            return -1;
        }
        if (_EquipIDXList.Count <= _Num)
        {
            return -1;
        }
        return _EquipIDXList[_Num]._IDX;
    }

    public int GetEquipChar(int _Num)
    {
        return _EquipCharList[_Selected][_Num];
    }

    #endregion
}
