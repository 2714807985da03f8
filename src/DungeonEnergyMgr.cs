/*
 * Offers two energy purchases priced from shop table 7, rows 0 and 1, and shows each cost with its
 * currency icon. A buy is refused while resource 4 is at 20 or more. Otherwise UseResource spends
 * the row's currency, and on the server's reply resource 4 rises by 1 or 10 and a production
 * effect plays. A failed reply shows a message that carries SystemMgr.Quit.
 */
using UnityEngine;
using SimpleJSON;

public class DungeonEnergyMgr : NormalPopup<DungeonEnergyMgr> {

    public UILabel Label_PurchaseCount1;
    public UILabel Label_PurchaseCount2;

    public UITexture Texture_PurchaseItem1;
    public UITexture Texture_PurchaseItem2;

    public override void Show()
    {
        Open();

        // The same table arguments are passed in the buy calls, so the shown price matches the one
        // spent.
        Label_PurchaseCount1.text = string.Format("{0}", SingleTon<TableMgr>.Instance.GetShopCostValue(7, 0, 0));
        Label_PurchaseCount2.text = string.Format("{0}", SingleTon<TableMgr>.Instance.GetShopCostValue(7, 1, 0));

        Texture_PurchaseItem1.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", SingleTon<TableMgr>.Instance.GetShopCostType(7, 0));
        Texture_PurchaseItem2.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", SingleTon<TableMgr>.Instance.GetShopCostType(7, 1));
    }

    bool CheckEnergy()
    {
        // Returns true only below 20, so 19 allows a buy. Nothing caps the result, so buying 10 at
        // 19 gives 29.
        if (SingleTon<PlayerMgr>.Instance.GetResource(PlayerMgr.RESOURCE.ENERGY) >= 20)
            return false;
        return true;
    }
    void OnBuy2(JSONNode JsData)
    {
        // A failed reply changes no resource and hands SystemMgr.Quit to the message popup.
        if (JsData["Result"].Value == "Fail")
        {
            // 서버에서 친절하게 거절 메세지를 안보낸다.....
            BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Quit, 0, 599);
            return;
        }
        SingleTon<PlayerMgr>.Instance.AddResource((int)PlayerMgr.RESOURCE.ENERGY, 1);
        string szName = string.Format("X{0}", 1);
        SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.ITEM, szName, 4);
    }
    public void Click_Buy1()
    {
        
        // Row 0 is paired with OnBuy2, which grants 1.
        if(CheckEnergy() == false)
        {
            BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 642);
            return;
        }

            // 재화 체크
        if (SingleTon<PlayerMgr>.Instance.UseResource(SingleTon<TableMgr>.Instance.GetShopCostType(7, 0), SingleTon<TableMgr>.Instance.GetShopCostValue(7, 0, 0), OnBuy2))
        {
        }
        else // 돈이 부족하더라
        {
            BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 340);
        }
    }

    void OnBuy(JSONNode JsData)
    {
        if (JsData["Result"].Value == "Fail")
        {
            // 서버에서 친절하게 거절 메세지를 안보낸다.....
            BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Quit, 0, 599);
            return;
        }
        SingleTon<PlayerMgr>.Instance.AddResource((int)PlayerMgr.RESOURCE.ENERGY, 10);
        string szName = string.Format("X{0}", 10);
        SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.ITEM, szName, 4);
    }
    public void Click_Buy2()
    {
        if (CheckEnergy() == false)
        {
            BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 642);
            return;
        }
        // Row 1 is paired with OnBuy, which grants 10.
        if (SingleTon<PlayerMgr>.Instance.UseResource(SingleTon<TableMgr>.Instance.GetShopCostType(7, 1), SingleTon<TableMgr>.Instance.GetShopCostValue(7, 1, 0), OnBuy))
        {
        }
        else // 돈이 부족하더라
        {
            BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 340);
        }
    }

    public override void Click_Close()
    {
        Close();
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
