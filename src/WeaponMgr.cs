/*
 * Runs the weapon equip and upgrade popup: it lists the unlocked characters in one scroll and the
 * weapons of one type (AR, SR, MG or SG) in another, and shows the details of the picked weapon.
 * Show rebuilds two paired sets of lists from PlayerMgr: character to equipped weapon, and weapon
 * to owning character. Equip clicks change only these local lists and keep both directions in
 * step. Close writes every changed entry back to PlayerMgr and updates the scene NPCs. Upgrades go
 * to PlayerMgr at once. Which weapon type is shown, and which character and weapon are picked, is
 * kept in three index fields that every method reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponMgr : ScrollPopup<WeaponMgr>
{
    public Transform[]      _Equip;
    public UILabel[]        _LabelStatus;
    public UILabel[]        _LabelBtn;
    public UIButton[]       _Button;
    public UIButton[]       _ButtonWeapon;
    public UISprite         _SpriteGrade;
    public UITexture        _TextureWeapon;
    public GameObject       m_gEmpty;

    /// <summary>
    /// Index of the weapon type tab: 0 AR, 1 SR, 2 MG, 3 SG. It indexes _Button, _WeaponIDXList and
    /// _WeaponCharList.
    /// </summary>
    private int             _Selected = 0;

    // 캐릭터 선택 리스트
    List<int> _CharIDXList = new List<int>();
    /// <summary>
    /// Runs in step with _CharIDXList and holds the weapon id each character has equipped, where 0
    /// means none. _SelectedChar is a position in both lists, not a character id.
    /// </summary>
    List<int> _CharWeaponList = new List<int>();
    int _SelectedChar = -1;

    // 무기 보유 리스트
    List<int>[] _WeaponIDXList = new List<int>[4];
    /// <summary>
    /// For each type, runs in step with _WeaponIDXList and holds the character id that owns each
    /// weapon, or -1 when no character owns it.
    /// </summary>
    List<int>[] _WeaponCharList = new List<int>[4];
    int _SelectedWeapon = -1;

    public void ClearEmpty()
    {
        m_gEmpty.SetActive(false);
    }

    void Awake()
    {
        base.Awake();

        // 필요한 것만 있는 리스트
        for (int n = 0; n < _WeaponIDXList.Length; n++)
            _WeaponIDXList[n] = new List<int>();
        for (int n = 0; n < _WeaponCharList.Length; n++)
            _WeaponCharList[n] = new List<int>();
    }

    /// <summary>
    /// Gives the tab as a 1-based group number, so the SR tab (_Selected 1) gives 2.
    /// </summary>
    public int GetGroup()    {        return _Selected + 1;    }

    /// <summary>
    /// Switches to the tab that matches the type of the picked character's equipped weapon. If no
    /// character is picked or the position is past the list, nothing changes.
    /// </summary>
    void SelectFocus()
    {
        if (_SelectedChar == -1)
            return;

        if (_CharWeaponList.Count <= _SelectedChar)
            return;

        int nWeapon = _CharWeaponList[_SelectedChar];
        string TypeID = SingleTon<TableMgr>.Instance.GetWeaponType(nWeapon);
        if (TypeID == "AR")
            Click_AR();

        if (TypeID == "SR")
            Click_SR();

        if (TypeID == "MG")
            Click_MG();

        if (TypeID == "SG")
            Click_SG();
    }

    public override void Show()
    {
        // The lists must be rebuilt before SelectFocus, because it reads _CharWeaponList.
        Open();

        SetCharList();
        SetWeaponList();

        // 타입을 정해준다
        SelectFocus();

        // 현재 무기창 타입에 대한 리스트를 보여준다
        switch (_Selected)
        {
            case 0: Click_AR(); break;
        case 1: Click_SR(); break;
        case 2: Click_MG(); break;
        case 3: Click_SG(); break;
        }
    }

    public void SetScreen()
    {
        // 무기는 타입별로 갯수가 다르다
        _DynamicScroll[1].SetCnt(_WeaponIDXList[_Selected].Count);
        _DynamicScroll[1].SetList();
        _DynamicScroll[1].PositionReset();

        _LabelBtn[2].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[2], 228);
        _LabelBtn[3].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[3], 215);
    }

    public int GetSelectedChar()    {   return _SelectedChar;   }
	public int GetSelectedWeapon()  {   return _SelectedWeapon; }

    public override void Click_Close()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
        Close();
    }
    /// <summary>
    /// Moves the cursor to the first weapon in the current type that some character owns, and
    /// clicks that row to fill the detail panel. If none is owned, the detail panel is hidden and
    /// the empty marker is shown.
    /// </summary>
    void SelectItemCursor()
    {
        int nSelect = -1;
        for (int i = 0; i < _WeaponCharList[_Selected].Count; i++)
        {
            if (_WeaponCharList[_Selected][i] > -1)
            {
                nSelect = i;
                break;
            }
        }

        // 빈화면에 대한 처리
        if (nSelect == -1)
        {
            _Equip[1].gameObject.SetActive(false);
            m_gEmpty.gameObject.SetActive(true);
        }
        else
        {
            _Equip[1].gameObject.SetActive(true);
            _DynamicScroll[1].GetItem(nSelect).OnClick();
            ClearEmpty();
        }

    }
    public void Click_AR()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        // Sets the old tab's button back to the normal sprite before _Selected changes, then marks
        // the new tab.
        _Button[_Selected].normalSprite = "PopupBtn07";
        _Selected = 0;
        _Button[_Selected].normalSprite = "PopupBtn11";

        SetScreen();
        // 아이템 커서를 이동해야 한다
        SelectItemCursor();
    }

    public void Click_SR()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        _Button[_Selected].normalSprite = "PopupBtn07";
        _Selected = 1;
        _Button[_Selected].normalSprite = "PopupBtn11";

        SetScreen();
        // 아이템 커서를 이동해야 한다
        SelectItemCursor();
    }

    public void Click_MG()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        _Button[_Selected].normalSprite = "PopupBtn07";
        _Selected = 2;
        _Button[_Selected].normalSprite = "PopupBtn11";

        SetScreen();
        // 아이템 커서를 이동해야 한다
        SelectItemCursor();
    }

    public void Click_SG()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        _Button[_Selected].normalSprite = "PopupBtn07";
        _Selected = 3;
        _Button[_Selected].normalSprite = "PopupBtn11";

        SetScreen();
        // 아이템 커서를 이동해야 한다
        SelectItemCursor();
    }

    public void Click_Char()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        Close();
        CharMgr.Instance.Show();
    }

    public void Click_Shop()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        Close();
        ShopMgr.Instance.Show(0);
    }

    // 장착 처리
    public void Click_Equip()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        // 무기 선택은 없다
        if (_Selected == -1)
            return;

        // 무기 선택을 안하면 못한다
        if (_SelectedWeapon == -1)
            return;

        // 리스트 에러
        if (_WeaponCharList.Length <= _Selected)
            return;

        // 앞뒤로 커서움직이면 에러 발생
        if (_WeaponCharList[_Selected].Count <= _SelectedWeapon)
            return;

        // 구매한 무기만 장착 가능
        if (_ButtonWeapon[0].normalSprite == "PopupBtn05")
        {
            // 장착 처리 있다
            if (_CharIDXList[_SelectedChar] == _WeaponCharList[_Selected][_SelectedWeapon])
            {
                _CharWeaponList[_SelectedChar] = 0;
                _WeaponCharList[_Selected][_SelectedWeapon] = -1;
            }
            else
            {
                // 예전 무기 제거
                if ( _CharWeaponList[_SelectedChar] > 0 )
                {
                    // The old weapon may be of any type, so the loop searches each type list in
                    // turn until FindIndex finds it. Afterwards n is one past the type where it
                    // was found.
                    int _TypeNum = -1;
                    int n = 0;
                    while ( _TypeNum == -1 )
                    {
                        _TypeNum = _WeaponIDXList[n].FindIndex(_IDX => _IDX == _CharWeaponList[_SelectedChar]);
                        n++;
                    }
                    _WeaponCharList[n - 1][_TypeNum] = -1;
                }

                // 다른 캐릭이 착용하고 있는지에 대한 처리
                if (_WeaponCharList[_Selected][_SelectedWeapon] >= 0)
                {
                    // 캐릭터 제거에 대한 처리
                    int nOwner = _CharIDXList.FindIndex(_IDX => _IDX == _WeaponCharList[_Selected][_SelectedWeapon]);
                    _CharWeaponList[nOwner] = 0;
                }

                _CharWeaponList[_SelectedChar] = _WeaponIDXList[_Selected][_SelectedWeapon];
                _WeaponCharList[_Selected][_SelectedWeapon] = _CharIDXList[_SelectedChar];
            }

            // 화면 갱신
            SetScreen();
            // 방금했던 무기에 대한 처리 해야 한다
            WeaponSelect(_SelectedWeapon);
        }
    }

    // 무기 강화 처리
    public void Click_Upgrade()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        // The upgrade button gets this sprite from WeaponSelect only when the part count covers
        // the upgrade cost.
        if (_ButtonWeapon[1].normalSprite == "PopupBtn05")
        {
            // Uses up as many parts as the current upgrade cost, then raises the level by one. The
            // refresh below reads the new level, so the text passed to ShowProductionMgr already
            // has the raised damage bonus.
            SingleTon<PlayerMgr>.Instance.UseWeaponCnt(_WeaponIDXList[_Selected][_SelectedWeapon]
                , SingleTon<PlayerMgr>.Instance.GetWeaponUpgrade(_WeaponIDXList[_Selected][_SelectedWeapon]) );
            SingleTon<PlayerMgr>.Instance.AddWeaponLv(_WeaponIDXList[_Selected][_SelectedWeapon], 1);

            // 화면 갱신
            SetScreen();
            // 방금했던 무기에 대한 처리 해야 한다
            WeaponSelect(_SelectedWeapon);

            SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.WEAPONUPGRADE, SingleTon<TableMgr>.Instance.GetWeaponName(_WeaponIDXList[_Selected][_SelectedWeapon]), _WeaponIDXList[_Selected][_SelectedWeapon], _LabelStatus[2].text);
        }
    }

    /// <summary>
    /// Passes nWeapon to the scene NPC of character nChar, if NPCMgr finds one.
    /// </summary>
    private void ChangeWeapon(int nChar, int nWeapon)
    {
        NPC _npc = SingleTon<NPCMgr>.Instance.FindCharNPC(nChar);
        if (_npc)
            _npc.ChangeWeapon(nWeapon);
    }

    protected override void Close()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        // 캐릭터 변경된 것은 변경 시킨다 (최대한 조심 조심)
        for (int i = 0; i < _CharIDXList.Count; i++)
        {
            if (_CharWeaponList[i] != SingleTon<PlayerMgr>.Instance.GetCharWeapon(_CharIDXList[i]))
            {
                SingleTon<PlayerMgr>.Instance.UpdateCharWeapon(_CharIDXList[i], _CharWeaponList[i]);

                // 씬에서도 변경
                ChangeWeapon(_CharIDXList[i], _CharWeaponList[i]);
            }
        }

        // 무기 범위 처리
        for (int t = 0; t < _WeaponIDXList.Length; t++)
        { 
            for (int i = 0; i < _WeaponIDXList[t].Count; i++)
            {
                if (_WeaponCharList[t][i] != SingleTon<PlayerMgr>.Instance.GetWeaponChar(_WeaponIDXList[t][i]))
                {
                    SingleTon<PlayerMgr>.Instance.UpdateWeaponChar(_WeaponIDXList[t][i], _WeaponCharList[t][i]);
                }
            }
        }

        base.Close();
    }

    public void Click_OK()
    {
        Close();
    }

    /// <summary>
    /// Sets the picked character and jumps to the tab of that character's weapon.
    /// </summary>
    public void CharSelect(int _Num)
    {
        _SelectedChar = _Num;

        // 캐릭터 선택 경우에 현재 사용 무기를 보여준다
        SelectFocus();
    }

    /// <summary>
    /// _Num is a row in the current type list. Besides the labels, this sets the button sprites
    /// that Click_Equip and Click_Upgrade check.
    /// </summary>
    public void WeaponSelect(int _Num)
    {
        // 선택 되었으니 보여줘야 한다
        _Equip[1].gameObject.SetActive(true);

        _SelectedWeapon = _Num;
        _TextureWeapon.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("B_Weapon", _WeaponIDXList[_Selected][_Num]);
        _SpriteGrade.spriteName = string.Format("WeaponGrade{0}", SingleTon<TableMgr>.Instance.GetWeaponGrade(_WeaponIDXList[_Selected][_Num]) );

        _LabelStatus[0].text = SingleTon<TableMgr>.Instance.GetWeaponName(_WeaponIDXList[_Selected][_Num]);
        _LabelStatus[1].text = string.Format("Lv.{0}", SingleTon<PlayerMgr>.Instance.GetWeaponLv(_WeaponIDXList[_Selected][_Num]) );
        // The bonus shown is the level times the damage-up value. For example, level 3 with
        // damage-up 2 shows "(+ 6)" after the base damage.
        _LabelStatus[2].text = string.Format("[ffd800]{0} : [ffffff]{1} [FF7E00](+ {2})", SingleTon<TableMgr>.Instance.GetLanguage(null, 45), SingleTon<TableMgr>.Instance.GetWeaponDamage(_WeaponIDXList[_Selected][_Num]), SingleTon<PlayerMgr>.Instance.GetWeaponLv(_WeaponIDXList[_Selected][_Num]) * SingleTon<TableMgr>.Instance.GetWeaponDamageup(_WeaponIDXList[_Selected][_Num]));
        _LabelStatus[3].text = string.Format("[ffd800]{0} : [ffffff]{1}", SingleTon<TableMgr>.Instance.GetLanguage(_LabelStatus[3],49), SingleTon<TableMgr>.Instance.GetWeaponBullet(_WeaponIDXList[_Selected][_Num]) );
        _LabelStatus[4].text = string.Format("[ffd800]{0} : [ffffff]{1}", SingleTon<TableMgr>.Instance.GetLanguage(_LabelStatus[4],359), SingleTon<TableMgr>.Instance.GetWeaponDamageRange(_WeaponIDXList[_Selected][_Num]) );

        // A weapon at level 0 counts as not owned, so both buttons get the disabled sprite and
        // blank labels.
        if (SingleTon<PlayerMgr>.Instance.GetWeaponLv(_WeaponIDXList[_Selected][_Num]) == 0)
        {
            _ButtonWeapon[0].normalSprite = "PopupBtn04";
            _ButtonWeapon[1].normalSprite = "PopupBtn04";

            _LabelBtn[0].text = string.Empty;
            _LabelBtn[1].text = string.Empty;

        }
        else
        {
            _ButtonWeapon[0].normalSprite = "PopupBtn05";

            // 무기 파츠 강화 갯수
            if (SingleTon<PlayerMgr>.Instance.GetWeaponCnt(_WeaponIDXList[_Selected][_Num]) >= SingleTon<PlayerMgr>.Instance.GetWeaponUpgrade(_WeaponIDXList[_Selected][_Num]))
            {
                _ButtonWeapon[1].normalSprite = "PopupBtn05";
                _LabelBtn[1].text = SingleTon<TableMgr>.Instance.GetLanguage(127);
            }
            else
            {
                _ButtonWeapon[1].normalSprite = "PopupBtn04";
                // Shows the progress as parts held over the cost, for example "3 / 5", while the
                // upgrade button stays disabled.
                _LabelBtn[1].text = string.Format("{0} / {1}", SingleTon<PlayerMgr>.Instance.GetWeaponCnt(_WeaponIDXList[_Selected][_Num]), SingleTon<PlayerMgr>.Instance.GetWeaponUpgrade(_WeaponIDXList[_Selected][_Num]));
            }

            // 장착 가능 여부
            if (_CharIDXList[_SelectedChar] == _WeaponCharList[_Selected][_Num])
                _LabelBtn[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[0], 47);
            else
                _LabelBtn[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[0], 46);
        }
    }

    /// <summary>
    /// Only characters whose level is above 0 are listed, so a list position can differ from the
    /// character id.
    /// </summary>
    void SetCharList()
    {
        _CharIDXList.Clear();
        _CharWeaponList.Clear();
        for (int i = 0; i < SingleTon<TableMgr>.Instance.GetCharCnt(); i++)
        {
            if (SingleTon<PlayerMgr>.Instance.GetCharLv(i) > 0)
            {
                _CharIDXList.Add(i);
                _CharWeaponList.Add(SingleTon<PlayerMgr>.Instance.GetCharWeapon(i));
            }
        }

        // 리스트 처리
        _DynamicScroll[0].SetCnt(_CharIDXList.Count);
        _DynamicScroll[0].SetList();
        _DynamicScroll[0].PositionReset();

        // When no character has been picked yet, the first row is clicked. Otherwise the last pick
        // is restored.
        if (_SelectedChar < 0)
            _DynamicScroll[0].GetItem(0).OnClick();
        else
            CharSelect(_SelectedChar);
    }

    // 캐릭터 인덱스
    public int GetCharIDX(int _Num)     {   return _CharIDXList[_Num];  }
    public int GetCharWeapon()     
    {
        if (_SelectedChar >= 0)
        {
            return _CharWeaponList[_SelectedChar];
        }
        return -1;
    }

    void SetWeaponList()
    {
        for (int t = 0; t < _WeaponIDXList.Length; t++)
        {
            _WeaponIDXList[t].Clear();
            _WeaponCharList[t].Clear();
        }

        // 타입을 구분하여 리스트에 넣은다
        for (int i = 1; i < SingleTon<TableMgr>.Instance.GetWeaponCnt(); i++)
        {
            string stype = SingleTon<TableMgr>.Instance.GetWeaponType(i);
            switch(stype)
            {
                case "AR":
                    _WeaponIDXList[0].Add(i);
                    _WeaponCharList[0].Add(SingleTon<PlayerMgr>.Instance.GetWeaponChar(i));
                    break;
                case "SR":
                    _WeaponIDXList[1].Add(i);
                    _WeaponCharList[1].Add(SingleTon<PlayerMgr>.Instance.GetWeaponChar(i));
                    break;
                case "MG":
                    _WeaponIDXList[2].Add(i);
                    _WeaponCharList[2].Add(SingleTon<PlayerMgr>.Instance.GetWeaponChar(i));
                    break;
                case "SG":
                    _WeaponIDXList[3].Add(i);
                    _WeaponCharList[3].Add(SingleTon<PlayerMgr>.Instance.GetWeaponChar(i));
                    break;
            }
        }
    }

    /// <summary>
    /// Gives -1 for an empty type or a row past the end, so the scroll can ask for rows beyond the
    /// list.
    /// </summary>
    public int GetWeaponIDX(int _Num)   
    { 
        // 에러 방지
        if (_WeaponIDXList[_Selected].Count == 0)
            return -1;

        if (_WeaponIDXList[_Selected].Count <= _Num)
            return -1;
                    
        return _WeaponIDXList[_Selected][_Num];   
    }

    public int GetWeaponChar(int _Num)
    {
        return _WeaponCharList[_Selected][_Num];
    }
}

/// <summary>
/// A scroll row that fills each child label and texture from the parent CWBridgeList. The record is
/// looked up by this row's number and the child's object name.
/// </summary>
public class CWSlotItem : DynamicScrollItem 
{
    public CWSlotItem()
    {
    }

    public override void SetScreen()
    {
        CWBridgeList _bridge = gameObject.GetComponentInParent<CWBridgeList>();

        UILabel[] _labels = gameObject.GetComponentsInChildren<UILabel>();
        if (_labels.Length > 0)
        {
            foreach (UILabel _label in _labels)
            {
                _label.text = _bridge.GetRecord(_Num, _label.name);
            }
        }

        UITexture[] _textures = gameObject.GetComponentsInChildren<UITexture>();
        if (_textures.Length > 0)
        {
            foreach (UITexture _texture in _textures)
            {
                string strrecord = _bridge.GetRecord(_Num, _texture.name);
                // A texture record must split on '_' into exactly two parts, which are passed to
                // GetTexture. Any other record leaves the texture unchanged.
                string[] strsplit = strrecord.Split('_');
                if (strsplit.Length == 2)
                {
                    _texture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture(strsplit[0], strsplit[1]);
                }
            }
        }

        base.SetScreen();
    }
}
