/*
 * Grants the attendance reward for the current CountDay by mail, shows its count, and reopens the
 * attendance popup on close.
 */
using UnityEngine;

public class AttendanceRewardMgr : NormalPopup<AttendanceRewardMgr> {

    #region Texture
    public UITexture Texture_Reward;
    #endregion
    #region Label
    public UILabel Label_RewardCount;
    #endregion

    TableMgr.AttendanceReward m_kReward;

    public override void Show()
    {
        m_kReward = SingleTon<TableMgr>.Instance.GetAttendanceReward(BaseWindow<AttendanceMgr>.Instance.CountDay);

        // 보상없음
        if (m_kReward == null)
        {
            // With no reward this popup never opens, but the Close override still reopens the
            // attendance list.
            Close();
            return;
        }

        AddRewordResource(m_kReward.ItemType, m_kReward.ItemCount);

        // 쇼에 출력할 내용
        Label_RewardCount.text = string.Format("X{0}", m_kReward.ItemCount);

        Open();
    }

    protected override void Close()
    {
        BaseWindow<AttendanceMgr>.Instance.Show();
        base.Close();
    }

    public override void Click_Close()
    {
        // Closing is ignored while no reward is loaded.
        if (m_kReward == null)
        { return; }

        base.Click_Close();
    }

    public void AddRewordResource(int nResourcetype , int nCnt, bool bhide = false, bool bshop = false)
    {
        // Only the type and count reach the mail, and bhide and bshop are not used.
        SingleTon<NetworkMgr>.Instance.InsertMailResource(nResourcetype, 584, 588, nCnt);
    }
}
