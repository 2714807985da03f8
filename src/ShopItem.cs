/*
 * A shop row. SetScreen uses the shop tab from ShopMgr's order type, together with _Num, to fill
 * the cost, sprites and labels. OnClick picks the purchase path by cost type: -1 and -3 go to an
 * in-app store, -2 goes to an ad, and any other cost goes through a confirm dialog into
 * UseResource. The three paths can all end in Buy, which grants goods by tab and sends a shop log.
 * m_CostType and m_CostValue are stored in OnClick for BuybyDia and the log. m_szLog gets a source
 * tag before Buy, and Buy appends a description to it.
 */
using UnityEngine;
using SimpleJSON;

public class ShopItem : DynamicScrollItem
{
	public UILabel[] _Label;
	public UISprite[] _Sprite;
	public UITexture _Texture;

	public GameObject daybkimage;
	public UILabel m_daycount;

	int _OrderNum;

	int m_CostType;
	int m_CostValue;
	string m_szLog;

	/// <summary>
	/// Maps row numbers 0, 2, 5 and 7 to daily-count slots 0 to 3; any other number maps to slot 0,
	/// so 5 gives 2 and 4 gives 0.
	/// </summary>
	int GetDayNumber(int num)
	{
		if (num == 0) {
			return 0;
		}
		else if (num == 2) {
			return 1;
		}
		else if (num == 5) {
			return 2;
		}
		else if (num == 7) {
			return 3;
		}
		return 0;
	}

	public override int GetDBNum()
	{
		return _OrderNum;
	}

	public override void SetScreen()
	{
		_OrderNum = SingleTon<TableMgr>.Instance.GetShopNum(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _Num);

		int nPackage = SingleTon<TableMgr>.Instance.GetShopPakage(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _Num);

		int _CostType = SingleTon<TableMgr>.Instance.GetShopCostType(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _Num);
		int _CostValue = SingleTon<TableMgr>.Instance.GetShopCostValue(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _Num, _CostType);

		m_daycount.text = string.Empty;
		daybkimage.SetActive(false); // a row reused from a package ad at its daily limit is not greyed on another tab
        // Cost -2 marks an ad row; on tabs 8 and above it shows "n/3" and is greyed once its daily
        // count reaches 3, and OnClick ignores a greyed row.
        if (_CostType == -2)
        {
            _Label[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[1], 35);
			if (BaseWindow<ShopMgr>.Instance.GetOrdertype() >= 8) {
				int nPackageNum = GetDayNumber(_Num);
				if (SingleTon<PlayerMgr>.Instance.m_DayCount[nPackageNum] >= 3) {
					daybkimage.SetActive(true);
				} else {
					daybkimage.SetActive(false);
				}
				m_daycount.gameObject.SetActive(true);
				m_daycount.text = string.Format("{0}/3", SingleTon<PlayerMgr>.Instance.m_DayCount[nPackageNum]);
			}
        }
        else
        {
            daybkimage.SetActive(false);
			m_daycount.gameObject.SetActive(false);
            _Label[0].text = string.Format("{0}", _CostValue);
        }
		// The cost type is also used as the item id of the cost icon.
		_Texture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", _CostType);

		// Tabs 0 to 3, 8 and 9 each set the full sprite and label layout; any other tab leaves the
		// row's sprites and text from its last use.
		switch (BaseWindow<ShopMgr>.Instance.GetOrdertype())
		{

		case 0:
			_Sprite[0].spriteName = "ShopBtn1";
			_Sprite[1].spriteName = "Empty";
			_Sprite[2].spriteName = string.Format("ShopWeapon{0}", _OrderNum);
			_Sprite[3].spriteName = "Empty";

			_Sprite[4].spriteName = "GoodsBG3";
			_Sprite[5].spriteName = "Empty";

			switch (_OrderNum)
			{
			case 0:
				_Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[4], 36);
				break;
			case 1:
				_Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[4], 37);
				break;
			case 2:
				_Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[4], 38);
				break;
			case 3:
				_Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[4], 39);
				break;
			}

			_Label[2].text = string.Format("[b2b6b9]Normal : {0}%", SingleTon<TableMgr>.Instance.GetWeaponBoxPercent(_OrderNum, 0));
			_Label[3].text = string.Format("[65ec4f]Rare : {0}%", SingleTon<TableMgr>.Instance.GetWeaponBoxPercent(_OrderNum, 1));
			_Label[4].text = string.Format("[4e65f1]Epic : {0}%", SingleTon<TableMgr>.Instance.GetWeaponBoxPercent(_OrderNum, 2));
			_Label[5].text = string.Format("[c73cf5]Legend : {0}%", SingleTon<TableMgr>.Instance.GetWeaponBoxPercent(_OrderNum, 3));
			break;

		case 1:
		case 2:
			int nItem = SingleTon<TableMgr>.Instance.GetProductType(_OrderNum);
			int nCount = SingleTon<TableMgr>.Instance.GetProductValue(_OrderNum);
			_Sprite[0].spriteName = "ShopBtn0";
			_Sprite[1].spriteName = string.Format("ShopItem{0}", _OrderNum);
			_Sprite[2].spriteName = "Empty";
			_Sprite[3].spriteName = "Empty";

			_Sprite[4].spriteName = "GoodsBG2";
			_Sprite[5].spriteName = "Empty";
			switch (nItem)
			{
			case 0:
				_Label[1].text = string.Format("{0} {1}", nCount, SingleTon<TableMgr>.Instance.GetLanguage(_Label[0], 12));
				break;
			case 1:
				// Product type 1 adds the table's bonus count in highlight colour.
				_Label[1].text = string.Format("{0} {1} [ffc600]{2}", nCount, SingleTon<TableMgr>.Instance.GetLanguage(_Label[0], 13), SingleTon<TableMgr>.Instance.GetBonusCount(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _Num));
				break;
			case 2:
				_Label[1].text = string.Format("{0} {1}", nCount, SingleTon<TableMgr>.Instance.GetLanguage(_Label[0], 97));
				break;
			}

			_Label[2].text = string.Empty;
			_Label[3].text = string.Empty;
			_Label[4].text = string.Empty;
			_Label[5].text = string.Empty;
			break;

		case 3:
			_Sprite[0].spriteName = "ShopBtn2";
			_Sprite[1].spriteName = "Empty";
			_Sprite[2].spriteName = "Empty";
			_Sprite[3].spriteName = "CombatEquipAll";

			_Sprite[4].spriteName = "GoodsBG1";
			_Sprite[5].spriteName = "CombatEquip";

			switch (_OrderNum)
			{
			case 0:
				_Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[4], 232);
				break;
			case 1:
				_Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[4], 259);
				break;
			case 2:
				_Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[4], 260);
				break;
			case 3:
				_Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[4], 261);
				break;
			}

			_Label[2].text = string.Empty;
			_Label[3].text = string.Empty;
			_Label[4].text = string.Empty;
			_Label[5].text = string.Empty;

			break;

		case 8:
		case 9:
			TableMgr.Package pdata = SingleTon<TableMgr>.Instance.GetPackage(nPackage);
			_Sprite[0].spriteName = "ShopBtn1";
			_Sprite[1].spriteName = "Empty";
			_Sprite[2].spriteName = pdata.ShopImage;
			_Sprite[3].spriteName = "Empty";

			_Sprite[4].spriteName = "GoodsBG3";
			_Sprite[5].spriteName = "Empty";
			_Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(pdata.Name);
			_Label[2].text = string.Empty;
			_Label[3].text = string.Empty;
			_Label[4].text = string.Empty;
			_Label[5].text = string.Empty;
			break;

		}

	}

	void OnBuy(JSONNode JsData)
	{
		// A "Fail" result shows a one-button dialog wired to SystemMgr.Quit; any other result tags
		// the log "Dia" and grants the goods.
		if (JsData["Result"].Value == "Fail")
		{
			BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Quit, 0, 599);
		}
		else
		{
			m_szLog = "Dia";
			Buy();
		}
	}

	void BuybyDia()
	{
		if (SingleTon<PlayerMgr>.Instance.UseResource(m_CostType, m_CostValue, OnBuy))
		{
		}
	}

	public override void OnClick()
	{
		if (daybkimage.activeSelf) {
			return;
		}

		base.OnClick();

		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

		int _CostType = SingleTon<TableMgr>.Instance.GetShopCostType(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _Num);
		int _CostValue = SingleTon<TableMgr>.Instance.GetShopCostValue(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _Num, _CostType);

		m_CostType = _CostType;
		m_CostValue = _CostValue;

		int num = BaseWindow<ShopMgr>.Instance.GetOrdertype();
		// Package tabs skip the cost switch and open PackageConfirm with the row's daily-count
		// slot.
		if (num == 8 || num == 9) {
			BaseWindow<PackageConfirm>.Instance.m_ADNumber = GetDayNumber(_Num);
			BaseWindow<PackageConfirm>.Instance.Show(_Num);
			return;
		}

		switch (_CostType)
		{
		case -3:
		case -1:
			// The mission counter and the "Money" tag are set only on system type 0; the OneStore
			// path leaves m_szLog as it was.
			if (SingleTon<ConfigMgr>.Instance.GetSystemType() == 0)
			{
				Platform.InAppMgr.Instance.Purchase(this.Buy, _Num);
				SingleTon<PlayerMgr>.Instance.AddMissionValue(7, 1);
				m_szLog = "Money";
			}
			else
			{
				SingleTon<OneStoreMgr>.Instance.RequestPaymenet(this.Buy, _Num);

			}
			break;
		case -2:
			// If no ad is ready, the click does nothing.
			if (SingleTon<UnityADMgr>.Instance.ShowReady())
			{
				SingleTon<UnityADMgr>.Instance.ShowAD(this.Buy);
				m_szLog = "AD";
			}
			break;
		default:
			// Spends m_CostType and m_CostValue only after the player confirms; BuybyDia then
			// hands OnBuy to UseResource as its callback.
			BaseWindow<TwoButtonMgr>.Instance.Show(BuybyDia, null, 0, 1, 350);
			break;
		}
	}

	/// <summary>
	/// Grants goods according to the current tab: a weapon from a box, a resource amount, or
	/// equipment. On any other tab nothing is granted, but the log is still sent.
	/// </summary>
	void Buy()
	{
		switch (BaseWindow<ShopMgr>.Instance.GetOrdertype())
		{
		case 0:
			int nMission = SingleTon<TableMgr>.Instance.GetWeaponBoxWeapon(_OrderNum);
			SingleTon<PlayerMgr>.Instance.AddWeaponCnt(nMission, 1);
			SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.WEAPON, SingleTon<TableMgr>.Instance.GetWeaponName(nMission), nMission);
			m_szLog += " weapon";
			break;
		case 1:
		case 2:
			int nType = SingleTon<TableMgr>.Instance.GetProductType(_OrderNum);
			int nValue = SingleTon<TableMgr>.Instance.GetProductValue(_OrderNum);
			SingleTon<PlayerMgr>.Instance.AddResource(nType, nValue, false);
			string szData = string.Format("X{0}", nValue);
			SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.ITEM,szData, nType);


			m_szLog += " Resource " + nType + ":" + nValue;
			break;
		case 3:
			int nequip = SingleTon<TableMgr>.Instance.GetShopequipBoxequip(_OrderNum);
			SingleTon<PlayerMgr>.Instance.AddEquipCnt(nequip, 1);
			SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.EQUIP, SingleTon<TableMgr>.Instance.GetEquipName(nequip), nequip);
			m_szLog += " Equip";
			break;
		}

		SingleTon<NetworkMgr>.Instance.UpdateShoplog(_Num, m_CostType, m_CostValue, m_szLog);
	}
}
