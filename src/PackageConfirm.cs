/*
 * Confirmation popup for a shop package. Show reads the package, cost type and cost value for a
 * shop slot, and SetScreen lists up to five items, three notices and the price. Purchase checks
 * limits in IsBuyCheck, then pays by store, ad or in-game resource, each with Buy as the follow-up
 * that hands out the items. Items of type 12 or less are added as resources, and higher types go
 * through DefineBuy. CouponBuy grants a package by its number directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Platform;

public class PackageConfirm : NormalPopup<PackageConfirm>
{
	public UILabel[] _Label;
	public UITexture Texture_Money;
	/// <summary>
	/// Amount added to the player's ad count when an ad-linked timed item (types 19, 25, 28 and 30)
	/// is granted.
	/// </summary>
	public int m_ADNumber = 0;
	/// <summary>
	/// Shop slot of the shown package, used for payment and for shop logs.
	/// </summary>
	private int _Num;

	private int m_nPakage;
	private int m_CostType;
	private int m_CostValue;

	public PackageConfirm()
	{
	}

	public void Show(int _Num)
	{
		this._Num = _Num;

		// All three values come from the shop table for the current order type; m_CostValue
		// depends on the cost type read just before it.
		m_nPakage = SingleTon<TableMgr>.Instance.GetShopPakage(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _Num);
		m_CostType = SingleTon<TableMgr>.Instance.GetShopCostType(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _Num);
		m_CostValue = SingleTon<TableMgr>.Instance.GetShopCostValue(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _Num, m_CostType);

        Open();
        Texture_Money.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", m_CostType);
        SetScreen();
	}

	/// <summary>
	/// Hands out one non-resource item of a package. Types 13 to 16 draw one equipment grade from
	/// random tables 0 to 3 and add nCount copies of it, while 17 and 18 unlock one random
	/// character or commander still at level 0. Type 21 sends a date PaymentCount days ahead to the
	/// server with nCount, 22 draws nCount separate weapons, and 33 opens the name window. The
	/// other types up to 32 register timed effects lasting the item table's LifeTime.
	/// </summary>
	private void DefineBuy(int nType, int nCount)
	{
		if (nType == 13) {
			int nGradeRandom = SingleTon<TableMgr> .Instance.GetEquipGradeRandom (0);
			SingleTon<PlayerMgr> .Instance.AddEquipCnt (nGradeRandom, nCount);
			SingleTon<ShowProductionMgr> .Instance.Show (ShowProductionMgr.TYPE.EQUIP, SingleTon<TableMgr> .Instance.GetEquipName (nGradeRandom), nGradeRandom);
		}
		if (nType == 14) {
			int nGradeRandom = SingleTon<TableMgr> .Instance.GetEquipGradeRandom (1);
			SingleTon<PlayerMgr> .Instance.AddEquipCnt (nGradeRandom, nCount);
			SingleTon<ShowProductionMgr> .Instance.Show (ShowProductionMgr.TYPE.EQUIP, SingleTon<TableMgr> .Instance.GetEquipName (nGradeRandom), nGradeRandom);
		}
		if (nType == 15) {
			int nGradeRandom = SingleTon<TableMgr> .Instance.GetEquipGradeRandom (2);
			SingleTon<PlayerMgr> .Instance.AddEquipCnt (nGradeRandom, nCount);
			SingleTon<ShowProductionMgr> .Instance.Show (ShowProductionMgr.TYPE.EQUIP, SingleTon<TableMgr> .Instance.GetEquipName (nGradeRandom), nGradeRandom);
		}
		if (nType == 16) {
			int nGradeRandom = SingleTon<TableMgr> .Instance.GetEquipGradeRandom (3);
			SingleTon<PlayerMgr> .Instance.AddEquipCnt (nGradeRandom, nCount);
			SingleTon<ShowProductionMgr> .Instance.Show (ShowProductionMgr.TYPE.EQUIP, SingleTon<TableMgr> .Instance.GetEquipName (nGradeRandom), nGradeRandom);
		}

		if (nType == 17) {
            List<int> listChar = new List<int>();
            for (int a = 0; a < SingleTon<PlayerMgr>.Instance.GetCharLvCnt(); ++a)
            {
                if (SingleTon<PlayerMgr>.Instance.GetCharLvNumber(a) == 0)
                {
                    listChar.Add(a);
                }
            }
            // Returns without granting when the roster is full, matching the refusal in
            // IsBuyCheck.
            if (SingleTon<PlayerMgr>.Instance.IsCharFull())
            {
                return;
            }
            // Random.Range with int bounds excludes the upper bound, so the pick is a valid index
            // of a non-empty list.
            int nCha = listChar[UnityEngine.Random.Range(0, listChar.Count)];
            SingleTon<PlayerMgr>.Instance.AddCharLv(nCha, 1);

            SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.CHAR, SingleTon<TableMgr>.Instance.GetCharName(nCha), nCha);
		}

		if (nType == 18) {
            List<int> listComm = new List<int>();
            for (int a = 0; a < SingleTon<TableMgr>.Instance.GetCommanderCnt(); ++a)
            {
                if (SingleTon<PlayerMgr>.Instance.GetCommanderLv(a) == 0)
                {
                    listComm.Add(a);
                }
            }
            if (SingleTon<PlayerMgr>.Instance.IsCommanderFull())
            {
                return;
            }

            int nComm = listComm[UnityEngine.Random.Range(0, listComm.Count)];
            SingleTon<PlayerMgr>.Instance.AddCommanderLv(nComm, 1);

            SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.COMMANDER, SingleTon<TableMgr>.Instance.GetCommanderName(nComm), nComm);
        }

		if (nType == 19)
		{
			TableMgr.ItemType kInfo = SingleTon<TableMgr>.Instance.GetItemType(nType);
			SingleTon<PlayerMgr>.Instance.RegAutoSkill(kInfo.LifeTime);
			// Ad-linked variants also raise the ad count and refresh the shop so its display
			// follows.
			SingleTon<PlayerMgr>.Instance.AddADCount(m_ADNumber);
			BaseWindow<ShopMgr>.Instance.ReFresh();
		}

		if (nType == 20) {
			TableMgr.ItemType kInfo = SingleTon<TableMgr> .Instance.GetItemType (nType);
			SingleTon<PlayerMgr> .Instance.RegAutoSkill (kInfo.LifeTime);
		}

		if (nType == 21) {
			TableMgr.ItemType kInfo = SingleTon<TableMgr> .Instance.GetItemType (nType);
			// Expiry is counted from the local clock. With PaymentCount 30, the ticks sent are
			// those of now plus 30 days.
			DateTime AddTime = DateTime.Now.AddDays (kInfo.PaymentCount);
			SingleTon<NetworkMgr> .Instance.CheckDia (AddTime.Ticks, nCount, 0);
		}

		//무작위무기 패키지지급
		if (nType == 22) {
			for (int i = 0; i < nCount; ++i) {
				int nGradeRandom = SingleTon<TableMgr>.Instance.GetWeaponGradeRandom (3);
				SingleTon<PlayerMgr> .Instance.AddWeaponCnt (nGradeRandom, 1);
				SingleTon<ShowProductionMgr> .Instance.Show (ShowProductionMgr.TYPE.WEAPON, SingleTon<TableMgr> .Instance.GetWeaponName (nGradeRandom), nGradeRandom);
			}
		}

		if (nType == 23) {
			TableMgr.ItemType kInfo = SingleTon<TableMgr> .Instance.GetItemType (nType);
			SingleTon<PlayerMgr> .Instance.RegAutoSkill (kInfo.LifeTime);
		}
		if (nType == 24) {
			TableMgr.ItemType kInfo = SingleTon<TableMgr> .Instance.GetItemType (nType);
			SingleTon<PlayerMgr> .Instance.RegAutoSkill (kInfo.LifeTime);
		}

		if (nType == 25) {
			TableMgr.ItemType kInfo = SingleTon<TableMgr> .Instance.GetItemType (nType);
			SingleTon<PlayerMgr> .Instance.RegAutoLevel (kInfo.LifeTime);
			SingleTon<PlayerMgr> .Instance.AddADCount (m_ADNumber);
			BaseWindow<ShopMgr> .Instance.ReFresh ();
		}

		if (nType == 26) {
			TableMgr.ItemType kInfo = SingleTon<TableMgr> .Instance.GetItemType (nType);
			SingleTon<PlayerMgr> .Instance.RegAutoLevel (kInfo.LifeTime);
		}
		if (nType == 27) {
			TableMgr.ItemType kInfo = SingleTon<TableMgr> .Instance.GetItemType (nType);
			SingleTon<PlayerMgr> .Instance.RegAutoLevel (kInfo.LifeTime);
		}

		if (nType == 28) {
			TableMgr.ItemType kInfo = SingleTon<TableMgr> .Instance.GetItemType (nType);
			SingleTon<PlayerMgr> .Instance.Reg10stage (kInfo.LifeTime);
			SingleTon<PlayerMgr> .Instance.AddADCount (m_ADNumber);
			BaseWindow<ShopMgr> .Instance.ReFresh ();
		}
		
		if (nType == 29) {
			TableMgr.ItemType kInfo = SingleTon<TableMgr> .Instance.GetItemType (nType);
			SingleTon<PlayerMgr> .Instance.Reg10stage (kInfo.LifeTime);
		}

		if (nType == 30) {
			TableMgr.ItemType kInfo = SingleTon<TableMgr> .Instance.GetItemType (nType);
			SingleTon<PlayerMgr> .Instance.RegGOLD10 (kInfo.LifeTime);
			SingleTon<PlayerMgr> .Instance.AddADCount (m_ADNumber);
			BaseWindow<ShopMgr> .Instance.ReFresh ();
		}
		if (nType == 31) {
			TableMgr.ItemType kInfo = SingleTon<TableMgr> .Instance.GetItemType (nType);
			SingleTon<PlayerMgr> .Instance.RegGOLD10 (kInfo.LifeTime);
		}
		if (nType == 32) {
			TableMgr.ItemType kInfo = SingleTon<TableMgr> .Instance.GetItemType (nType);
			SingleTon<PlayerMgr> .Instance.RegGOLD10 (kInfo.LifeTime);
		}

		// 이름 변경
		if( nType == 33 ) {
			BaseWindow<NameMgr> .Instance.Show();
		}
	}

	public void CouponBuy(int num)
	{
		// 없는 상품 번호일때 처리 안함.
		if( num == 0 ) {
			return;
		}

		// A coupon names a package number directly, so Show, IsBuyCheck and payment are all
		// skipped.
		m_nPakage = num;

		Buy ();
	}

	private void Buy()
	{
		TableMgr.Package kInfo = SingleTon<TableMgr>.Instance.GetPackage(m_nPakage);
		// Packages with overlap 1 update the player's flag, and IsBuyCheck refuses such packages
		// while m_ChoboSet is 1.
		if (kInfo.overlap == 1)
			SingleTon<PlayerMgr>.Instance.UpdateChoboFlag();
		// Each package has five slots, and a slot with a count below 1 is empty.
		for (int i = 0; i < 5; ++i)
		{
			if (kInfo.Count[i] < 1)
				continue;
			if (kInfo.ItemType[i] <= 12)
			{
				SingleTon<SystemMgr>.Instance.AddRewordResource(kInfo.ItemType[i], kInfo.Count[i], false, true);
			}
			else
			{
				DefineBuy(kInfo.ItemType[i], kInfo.Count[i]);
			}
		}
		SingleTon<NetworkMgr>.Instance.UpdateShoplog(_Num, m_CostType, m_CostValue, "package");
	}

	/// <summary>
	/// Shows the reason (language id 443 or 444) and returns false when the package would exceed a
	/// limit that Buy or DefineBuy cannot satisfy.
	/// </summary>
	private bool IsBuyCheck()
	{
		TableMgr.Package kInfo = SingleTon<TableMgr>.Instance.GetPackage(m_nPakage);

		if (kInfo.overlap == 1) {
			if (SingleTon<PlayerMgr>.Instance.m_ChoboSet == 1) {
				BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 443);
				return false;
			}
		}

		for (int i = 0; i < 5; ++i)
		{
			if (kInfo.Count[i] < 1)
				continue;
			if (kInfo.ItemType[i] == 17 && SingleTon<PlayerMgr>.Instance.IsCharFull())
			{
				BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 444);
				return false;
			}

			if (kInfo.ItemType[i] == 18 && SingleTon<PlayerMgr>.Instance.IsCommanderFull())
			{
				BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 444);
				return false;
			}

			if (kInfo.ItemType[i] == 21 && SingleTon<PlayerMgr>.Instance.GetMailDia())
			{
				BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 443);
				return false;
			}
		}

		return true;
	}

	private void OnBuy(SimpleJSON.JSONNode JsData)
	{
		// A failed server reply shows message 599, and the game quits when that popup is closed.
		if (JsData["Result"].Value == "Fail")
		{
			BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Quit, 0, 599);
			return;
		}

		SingleTon<NetworkMgr>.Instance.UpdateShoplog(_Num, m_CostType, m_CostValue, "package");
		Buy();
	}

	public void Purchase()
	{
		if (!IsBuyCheck())
		{
			return;
		}

		// Negative cost types are paid outside the game's currencies: -3 and -1 by store purchase,
		// and -2 by watching an ad.
		switch (m_CostType)
		{
			case -3:
            case -1:
                // System type 0 uses InAppMgr and any other value uses OneStoreMgr; both call Buy
                // once payment completes.
                if (SingleTon<ConfigMgr>.Instance.GetSystemType() == 0)
                {
                    InAppMgr.Instance.Purchase(Buy, _Num);

                }
                else
                {
                    SingleTon<OneStoreMgr>.Instance.RequestPaymenet(Buy, _Num);
                }
				break;
			case -2:
				// When no ad is ready nothing is bought, and the popup still closes.
				if (SingleTon<UnityADMgr>.Instance.ShowReady())
				{
					SingleTon<UnityADMgr>.Instance.ShowAD(Buy);
				}
				break;
			default:
				// Other cost types spend an in-game resource, and OnBuy receives the server reply.
				if (SingleTon<PlayerMgr>.Instance.UseResource(m_CostType, m_CostValue, OnBuy))
				{
				}
				break;
		}

		// Closes on every payment path without waiting for the callback that grants the items.
		Close();
	}

	public void SetScreen()
	{
		TableMgr.Package kInfo = SingleTon<TableMgr>.Instance.GetPackage(m_nPakage);

		// Label 0 is the title. Labels 13 to 15 show the package notices and stay empty when a
		// notice id is 0 or less.
		_Label[0].text = SingleTon<TableMgr>.Instance.GetLanguage(350);
		if( kInfo.notice1 > 0 ) {
			_Label[13].text = SingleTon<TableMgr>.Instance.GetLanguage( kInfo.notice1 );
		} else {
			_Label[13].text = string.Empty;
		}
		if( kInfo.notice2 > 0 ) {
			_Label[14].text = SingleTon<TableMgr>.Instance.GetLanguage( kInfo.notice2 );
		} else {
			_Label[14].text = string.Empty;
		}
		if( kInfo.notice3 > 0 ) {
			_Label[15].text = SingleTon<TableMgr>.Instance.GetLanguage( kInfo.notice3 );
		} else {
			_Label[15].text = string.Empty;
		}
		for (int i = 0; i < 5; ++i)
		{
			if (kInfo.Count[i] > 0)
			{
				// Slot i fills labels 2i+1 and 2i+2. For example, slot 2 writes its name to label
				// 5 and, for a count of 3, "X3" to label 6.
				_Label[(i * 2) + 1].text = SingleTon<TableMgr>.Instance.GetLanguage(kInfo.ItemName[i]);
				_Label[(i * 2) + 2].text = string.Format("X{0}", kInfo.Count[i]);
			}
			else
			{
				_Label[(i * 2) + 1].text = string.Empty;
				_Label[(i * 2) + 2].text = string.Empty;
			}
		}

		// "n0" formats with group separators and no decimals, so 12500 shows as 12,500 under an
		// English culture.
		_Label[12].text = string.Format("{0:n0}", m_CostValue);
	}
}
