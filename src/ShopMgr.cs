/*
 * Drives a shop popup with six tabs that share one scroll list. Show opens the popup and hands the
 * store index to SetScreen. SetScreen localizes seven labels and dispatches to the matching Click_
 * handler. ReFresh repeats that for the tab held in _Selected. Each Click_ handler plays the tap
 * sound, restores the old tab's button sprite, records the new index and refills _DynamicScroll[0]
 * with the item count that TableMgr reports for that tab.
 */
using UnityEngine;

public class ShopMgr : ScrollPopup<ShopMgr>
{
	/// <summary>
	/// Indexed by tab number 0 to 5, so it needs at least six entries; _Label is read at indexes 0
	/// to 6, so it needs at least seven.
	/// </summary>
	public UIButton[] _Button;

	public UILabel[] _Label;

	/// <summary>
	/// Index of the highlighted tab, starting at 0, so the first tab change after load restores
	/// button 0's sprite before highlighting the new one.
	/// </summary>
	private int _Selected;

	public void Show(int _Store = 0)
	{
		Open();
		SetScreen(_Store);
	}

	public void ReFresh()
	{
		SetScreen(_Selected);
	}

	public void SetScreen(int _Store)
	{
		_Label[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[0], 23);
		_Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[1], 12);
		_Label[2].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[2], 13);
		_Label[3].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[3], 25);
		_Label[4].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[4], 215);
		_Label[5].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[5], 232);
		_Label[6].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[6], 650);
		// A value outside 0 to 5 matches no case: the labels are refreshed, but the highlight and
		// the list stay as they were.
		switch (_Store)
		{
		case 0:
			Click_Weapon();
			break;
		case 1:
			Click_Gold();
			break;
		case 2:
			Click_Diamond();
			break;
		case 3:
			Click_CombatEquipBox();
			break;
		case 4:
			Click_Package();
			break;
		case 5:
			Click_Package2();
			break;
		}
	}

	public override void Click_Close()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		Close();
	}

	public void Click_Weapon()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		// The old sprite must be restored before _Selected is overwritten, because this line uses
		// the old index to find the button.
		_Button[_Selected].normalSprite = "PopupBtn09";
		_Selected = 0;
		_Button[_Selected].normalSprite = "PopupBtn11";
		// Tabs 0 to 3 pass _Selected straight to GetShopCnt; the two package tabs go through
		// GetOrdertype instead.
		_DynamicScroll[0].SetCnt(SingleTon<TableMgr>.Instance.GetShopCnt(_Selected));
		_DynamicScroll[0].SetList();
		_DynamicScroll[0].PositionReset();
	}

	public void Click_Gold()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		_Button[_Selected].normalSprite = "PopupBtn09";
		_Selected = 1;
		_Button[_Selected].normalSprite = "PopupBtn11";
		_DynamicScroll[0].SetCnt(SingleTon<TableMgr>.Instance.GetShopCnt(_Selected));
		_DynamicScroll[0].SetList();
		_DynamicScroll[0].PositionReset();
	}

	public void Click_Diamond()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		_Button[_Selected].normalSprite = "PopupBtn09";
		_Selected = 2;
		_Button[_Selected].normalSprite = "PopupBtn11";
		_DynamicScroll[0].SetCnt(SingleTon<TableMgr>.Instance.GetShopCnt(_Selected));
		_DynamicScroll[0].SetList();
		_DynamicScroll[0].PositionReset();
	}

	public void Click_CombatEquipBox()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		_Button[_Selected].normalSprite = "PopupBtn09";
		_Selected = 3;
		_Button[_Selected].normalSprite = "PopupBtn11";
		_DynamicScroll[0].SetCnt(SingleTon<TableMgr>.Instance.GetShopCnt(_Selected));
		_DynamicScroll[0].SetList();
		_DynamicScroll[0].PositionReset();
	}

	public void Click_Package()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		_Button[_Selected].normalSprite = "PopupBtn09";
		_Selected = 4;
		_Button[_Selected].normalSprite = "PopupBtn11";
		// Goes through GetOrdertype, so tab 4 asks for the count of shop type 8 rather than 4.
		_DynamicScroll[0].SetCnt(SingleTon<TableMgr>.Instance.GetShopCnt(GetOrdertype()));
		_DynamicScroll[0].SetList();
		_DynamicScroll[0].PositionReset();
	}

	public void Click_Package2()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		_Button[_Selected].normalSprite = "PopupBtn09";
		_Selected = 5;
		_Button[_Selected].normalSprite = "PopupBtn11";
		// GetOrdertype maps tab 5 to shop type 9.
		_DynamicScroll[0].SetCnt(SingleTon<TableMgr>.Instance.GetShopCnt(GetOrdertype()));
		_DynamicScroll[0].SetList();
		_DynamicScroll[0].PositionReset();
	}

	/// <summary>
	/// Maps the current tab to a shop type number: tabs 0 to 3 map to themselves, tab 4 to 8 and
	/// tab 5 to 9. Any other value falls back to 0.
	/// </summary>
	public int GetOrdertype()
	{
		if (_Selected == 0)
		{
			return 0;
		}
		if (_Selected == 1)
		{
			return 1;
		}
		if (_Selected == 2)
		{
			return 2;
		}
		if (_Selected == 3)
		{
			return 3;
		}
		if (_Selected == 4)
		{
			return 8;
		}
		if (_Selected == 5)
		{
			return 9;
		}
		return 0;
	}
}
