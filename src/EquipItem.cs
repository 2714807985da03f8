/*
 * Fills one row of the equipment scroll list and lets the player select it. The row index _Num is
 * turned into an equipment IDX through EquipMgr, and the player's level, count and owners for that
 * IDX decide what is shown. A level of 0 shows the row as unowned. Otherwise a progress bar is
 * drawn toward the next upgrade, with a marker if some character holds the item. Clicking selects
 * the item in EquipMgr, which redraws every row.
 */
using UnityEngine;

public class EquipItem : DynamicScrollItem
{
    private int _EquipIDX;

    public UISprite[] _Sprite;
    public UITexture _Texture;
    public UISlider _Slider;
    public UISprite _Foreground;
    public UILabel _Label;

    public UILabel _Label_equip;

    /// <summary>
    /// Returns -1 when _Num is outside EquipMgr's list.
    /// </summary>
    public override int GetDBNum()
    {
        return EquipMgr.Instance.GetEquipIDX(_Num);
    }

    public override int GetGroup()
    {
        return base.GetGroup();
    }

    public override void SetScreen()
    {
        _EquipIDX = EquipMgr.Instance.GetEquipIDX(_Num);
        // The table row is fetched by the row index _Num, while player data uses _EquipIDX.
        TableMgr.Equip kEquip = SingleTon<TableMgr>.Instance.GetEquip(_Num);
        _Texture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("CombatEquip", kEquip.icon);
        _Sprite[0].gameObject.SetActive(false);
        // Level 0 empties the bar and label and shows _Sprite[1]. Any other level hides
        // _Sprite[1].
        if (SingleTon<PlayerMgr>.Instance.GetEquipLv(_EquipIDX) == 0)
        {
            _Slider.value = 0;
            _Label.text = string.Empty;
            _Sprite[0].gameObject.SetActive(false);
            _Sprite[1].gameObject.SetActive(true);
        }
        else
        {
            int nEquipLv = SingleTon<PlayerMgr>.Instance.GetEquipLv(_EquipIDX);

            // The required count grows with level. Example: Upgrade 10, Upgradeup 5, level 2 needs
            // 10 + 5 × 2 = 20.
            _Label.text = string.Format("{0} / {1}", SingleTon<PlayerMgr>.Instance.GetEquipCnt(_EquipIDX), kEquip.Upgrade + (kEquip.Upgradeup * nEquipLv));
            _Slider.value = (float)SingleTon<PlayerMgr>.Instance.GetEquipCnt(_EquipIDX) / SingleTon<PlayerMgr>.Instance.GetEquipUpgrade(_EquipIDX);
            _Sprite[1].gameObject.SetActive(false);

            // At a ratio of 1 or more the bar turns green, and below that it is blue.
            if (_Slider.value >= 1.0f)
            {
                _Foreground.spriteName = "SliderGreen";
            }
            else
            {
                _Foreground.spriteName = "SliderBlue";
            }

            PlayerMgr.Equipdata pEquipData = SingleTon<PlayerMgr>.Instance.GetEquipdata(_EquipIDX);
            // A value of 0 or more in either owner field counts as held. The currently selected
            // character gets the "Select" sprite and a text; another holder gets "WeaponEquip" and
            // an empty text.
            if (pEquipData.Char1 >= 0 || pEquipData.Char2 >= 0)
            {
                _Sprite[0].gameObject.SetActive(true);
                if (pEquipData.Char1 == EquipMgr.Instance.GetSelectedChar() || pEquipData.Char2 == EquipMgr.Instance.GetSelectedChar())
                {
                    _Sprite[0].spriteName = "Select";
                    _Label_equip.text = SingleTon<TableMgr>.Instance.GetLanguage(_Label_equip, 501);
                }
                else
                {
                    _Sprite[0].spriteName = "WeaponEquip";
                    _Label_equip.text = string.Empty;
                }
            }
            else
            {
                _Sprite[0].gameObject.SetActive(false);
            }
        }

        // Moves the shared _Equip[1] highlight onto this row when it holds the selected item.
        if (EquipMgr.Instance.GetSelectedEquip() == _EquipIDX)
        {
            EquipMgr.Instance._Equip[1].parent = _Texture.transform;
            EquipMgr.Instance._Equip[1].localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Only a row whose icon loaded can be selected. EquipSelect redraws the panel and all rows,
    /// and this row is then redrawn again.
    /// </summary>
    public override void OnClick()
    {
        base.OnClick();
        if (_Texture.mainTexture != null)
        {
            EquipMgr.Instance.EquipSelect(_EquipIDX);
            SetScreen();
        }
    }
}
