/*
 * Shows the stage and its gold reward, then credits resource 0 on close: once through Accept, or
 * doubled through Close when 100 of resource 1 can be paid.
 */
using UnityEngine;

public class GameinfoMgr : NormalPopup<GameinfoMgr>
{
    public UILabel[] _Label;

    private int m_nGold = 0;
    private int m_nStage = 0;
	
    public void Show(int stage, int gold)
    {
        Open();

        _Label[0].text = stage.ToString();
        _Label[1].text = gold.ToString();
        _Label[2].text = "100";

        m_nStage = stage;
        m_nGold = gold;
    }

    public void Click_Accept()
    {
        // Without a PlayerMgr the popup just closes and no gold is credited.
        if (SingleTon<PlayerMgr>.Instance == null) //unity editor null, device android lost focus
        {
            Close();
            return;
        }
        SingleTon<PlayerMgr>.Instance.AddResource(0, m_nGold, true);
        Close();
    }

    public override void Click_Close()
    {
        int iGold = (int)SingleTon<PlayerMgr>.Instance.GetResource(1);
        // Under 100 of resource 1, the popup closes without adding any gold.
        if (iGold >= 100)
        {
            SingleTon<PlayerMgr>.Instance.AddResource(0, m_nGold * 2, true);
            SingleTon<PlayerMgr>.Instance.AddResource(1, -100, false);
        }
        else
        {
        }

        Close();
    }
}
