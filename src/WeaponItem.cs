/*
 * Draws one weapon slot in the WeaponMgr scroll, mapping slot _Num to a weapon index through
 * WeaponMgr and reading level, count and upgrade figures from PlayerMgr. A weapon at level 0 gets
 * a locked look, while any other shows a progress bar and, where it applies, an equip badge. The
 * selected slot carries the shared marker _Equip[1]. Clicking a slot with a loaded texture selects
 * it, redraws it and then has WeaponMgr run ClearEmpty.
 */
using UnityEngine;

public class WeaponItem : DynamicScrollItem
{
    #region Variable
    public UISprite[]	_Sprite;
    public UITexture	_Texture;
    public UISlider		_Slider;
    public UISprite		_Foreground;
    public UILabel		_Label;
    public UILabel		_Label_select;

    private int			_WeaponIDX = 0;
    #endregion

    #region Function
    #region Public
    /// <summary>
    /// Returns this slot's weapon index, not its slot number.
    /// </summary>
    public override int GetDBNum()
    {
        return BaseWindow<WeaponMgr>.Instance.GetWeaponIDX(_Num);
    }
		
    public override int GetGroup()
    {
        return BaseWindow<WeaponMgr>.Instance.GetGroup();
    }
		
    public override void SetScreen()
    {
        // Kept in a field so the texture, the progress figures and the badge check all use the
        // same index.
        _WeaponIDX = BaseWindow<WeaponMgr>.Instance.GetWeaponIDX(_Num);

        _Texture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Weapon", _WeaponIDX);
				
        // Level 0 counts as not owned: the bar and label are empty, the badge is hidden and
        // _Sprite[1] is shown.
        if (SingleTon<PlayerMgr>.Instance.GetWeaponLv(_WeaponIDX) == 0)
        {
            _Slider.value = 0.0f;
            _Label.text = string.Empty;

            _Sprite[0].gameObject.SetActive(false);
            _Sprite[1].gameObject.SetActive(true);
        }
        else
        {
            // The fill is the count divided by the upgrade requirement as a float. For example, 3
            // of 5 gives 0.6 and a blue bar, and 5 of 5 gives 1.0 and a green bar.
            _Slider.value = (float)SingleTon<PlayerMgr>.Instance.GetWeaponCnt(_WeaponIDX) / SingleTon<PlayerMgr>.Instance.GetWeaponUpgrade(_WeaponIDX);
            _Label.text = string.Format("{0} / {1}", SingleTon<PlayerMgr>.Instance.GetWeaponCnt(_WeaponIDX), SingleTon<PlayerMgr>.Instance.GetWeaponUpgrade(_WeaponIDX));

            if (_Slider.value >= 1.0f)
            {						
                _Foreground.spriteName = "SliderGreen";			
            }
            else
            {				
                _Foreground.spriteName = "SliderBlue";
            }
						
            // A negative result from GetWeaponChar hides the badge. Otherwise the character's
            // current weapon gets the Select badge with language 501, and any other weapon gets
            // the WeaponEquip badge with no text.
            if (BaseWindow<WeaponMgr>.Instance.GetWeaponChar(_Num) < 0)
            {
                _Sprite[0].gameObject.SetActive(false);
            }
            else
            {
                if (_WeaponIDX == BaseWindow<WeaponMgr>.Instance.GetCharWeapon())
                {
                    _Sprite[0].gameObject.SetActive(true);
                    _Sprite[0].spriteName = "Select";
                    _Label_select.text = SingleTon<TableMgr>.Instance.GetLanguage(_Label_select, 501);
                }
                else
                {
                    _Sprite[0].gameObject.SetActive(true);
                    _Sprite[0].spriteName = "WeaponEquip";
                    _Label_select.text = string.Empty;
                }							
            }
						
            _Sprite[1].gameObject.SetActive(false);
        }
				
        if (BaseWindow<WeaponMgr>.Instance.GetSelectedWeapon() == _Num)
        {
            // The marker is parented to the texture, not the slot root, and centred on it.
            BaseWindow<WeaponMgr>.Instance._Equip[1].parent = _Texture.transform;
            BaseWindow<WeaponMgr>.Instance._Equip[1].localPosition = Vector3.zero;
        }

        base.SetScreen();
    }
	
    public override void OnClick()
    {
        if (_Texture.mainTexture != null)
        {
            // ClearEmpty runs only after this slot is selected and redrawn.
            BaseWindow<WeaponMgr>.Instance.WeaponSelect(_Num);
            SetScreen();
            BaseWindow<WeaponMgr>.Instance.ClearEmpty();
        }
		
        base.OnClick();
    }
    #endregion
    #endregion
}
