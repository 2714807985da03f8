/*
 * Shows the player's rank and, on close, pays out the ranking rewards and moves to the next scene.
 * Callers set the reward row, the three ranking values and the scene name before Show, which
 * writes only the rank label. Click_Close shows and grants each of the four items with a positive
 * count, adds resource 1 by the sumstage of the rows for the summed and total rankings, then moves
 * to m_szScean and closes.
 */
using UnityEngine;
using CyraLio;

public class RankingRewardMgr : NormalPopup<RankingRewardMgr>
{
    public UILabel Label_Rank;
    public UITexture[] Texture_RewardItem;
    public UILabel[] Label_RewardCount;

    public TableMgr.RankingReward m_RankingReward;
    public int m_Ranking;
    public int m_SumRanking;
    public int m_TotalRanking;
    /// <summary>
    /// Name of the scene that MoveScene loads after the rewards are paid.
    /// </summary>
    public string m_szScean;

    private void SetScreen()
    {
        Label_Rank.text = string.Format("{0}", m_Ranking);
        
    }
    public override void Show()
    {
        SetScreen();
        base.Open();
    }

    public override void Click_Close()
    {  
        // Rewards are granted here and not in Show, so each close pays out and changes scene. A
        // slot with a count of 0 is neither shown nor granted and keeps whatever visibility it
        // had. Example: counts 200, 0, 5, 0 grant items 1 and 3 only.
        if (m_RankingReward != null)
        {
            if (m_RankingReward.ItemCount1 > 0)
            {
                Texture_RewardItem[0].gameObject.SetActive(true);
                Texture_RewardItem[0].mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", m_RankingReward.ItemType1);
                Label_RewardCount[0].gameObject.SetActive(true);
                Label_RewardCount[0].text = string.Format("{0}", m_RankingReward.ItemCount1);

                SingleTon<SystemMgr>.Instance.AddRewordResource(m_RankingReward.ItemType1, m_RankingReward.ItemCount1);
            }
            if (m_RankingReward.ItemCount2 > 0)
            {
                Texture_RewardItem[1].gameObject.SetActive(true);
                Texture_RewardItem[1].mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", m_RankingReward.ItemType2);
                Label_RewardCount[1].gameObject.SetActive(true);
                Label_RewardCount[1].text = string.Format("{0}", m_RankingReward.ItemCount2);

                SingleTon<SystemMgr>.Instance.AddRewordResource(m_RankingReward.ItemType2, m_RankingReward.ItemCount2);
            }
            if (m_RankingReward.ItemCount3 > 0)
            {
                Texture_RewardItem[2].gameObject.SetActive(true);
                Texture_RewardItem[2].mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", m_RankingReward.ItemType3);
                Label_RewardCount[2].gameObject.SetActive(true);
                Label_RewardCount[2].text = string.Format("{0}", m_RankingReward.ItemCount3);

                SingleTon<SystemMgr>.Instance.AddRewordResource(m_RankingReward.ItemType3, m_RankingReward.ItemCount3);
            }
            if (m_RankingReward.ItemCount4 > 0)
            {
                Texture_RewardItem[3].gameObject.SetActive(true);
                Texture_RewardItem[3].mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", m_RankingReward.ItemType4);
                Label_RewardCount[3].gameObject.SetActive(true);
                Label_RewardCount[3].text = string.Format("{0}", m_RankingReward.ItemCount4);

                SingleTon<SystemMgr>.Instance.AddRewordResource(m_RankingReward.ItemType4, m_RankingReward.ItemCount4);
            }            
        }
        
        // Both extra payouts come from GetRankingReward rows; a null row skips its payout, and
        // each row adds resource 1 by its sumstage.
        TableMgr.RankingReward kResult = SingleTon<TableMgr>.Instance.GetRankingReward(m_SumRanking);
        if(kResult != null)
        {
            SingleTon<SystemMgr>.Instance.AddRewordResource(1, kResult.sumstage);
        }

        TableMgr.RankingReward kResult2 = SingleTon<TableMgr>.Instance.GetRankingReward(m_TotalRanking);
        if(kResult2 != null)
        {
            SingleTon<SystemMgr>.Instance.AddRewordResource(1, kResult2.sumstage);
        }

        // The scene move is requested before this popup closes.
        SingleTon<SystemMgr>.Instance.MoveScene(m_szScean);
        base.Close();
    }
}
