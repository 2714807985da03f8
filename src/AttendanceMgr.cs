/*
 * Fills eight attendance reward slots from the table, marking each slot whose day CountDay has
 * reached, shows the login count, and keeps a countdown to ten days after m_BeginDay running every
 * frame. CountDay and m_BeginDay must be set before Show, because Show reads them at once. Closing
 * moves on to the tutorial or stage scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class AttendanceMgr : NormalPopup<AttendanceMgr> {

    #region Var
    // 로긴 카운터
    int countDay = 0;
    public int CountDay
    {
        set { countDay = value; }
        get { return countDay; }
    }

    public System.DateTime m_BeginDay;


    #endregion

    #region Label
    public UILabel Label_SeasonTime;
    public UILabel Label_MyInfoCount;
    #endregion

    /// <summary>
    /// A missing table row, slot object or child stops the work here and leaves the rest of that
    /// slot untouched.
    /// </summary>
    void Slot(int num)
    {
        TableMgr.AttendanceReward kReward = SingleTon<TableMgr>.Instance.GetAttendanceRewardIndex(num);
        if (kReward == null)
            return;

        GameObject temp = CyraLio.CWLib.FindChild(this.gameObject, string.Format("Sprite_Slot ({0})", num));
        if (temp == null)
            return;

        UILabel _day = CyraLio.CWLib.FindChildT<UILabel>(temp, "Label_day (1)");
        if (_day == null)
            return;
        _day.text = string.Format("{0} day", kReward.Day);
        UITexture _texture = CyraLio.CWLib.FindChildT<UITexture>(temp, "Texture_Reward");
        if (_texture == null)
            return;
        _texture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", kReward.Image);

        UILabel _name = CyraLio.CWLib.FindChildT<UILabel>(temp, "Label_Name");
        if (_name == null) return;
        _name.text = string.Format("{0}", SingleTon<TableMgr>.Instance.GetLanguage(kReward.Name));
        UILabel _count = CyraLio.CWLib.FindChildT<UILabel>(temp, "Label_Count");
        if (_count == null) return;
        _count.text = string.Format("X{0}", kReward.ItemCount);

        UISprite _complate = CyraLio.CWLib.FindChildT<UISprite>(temp, "Sprite_Complate");
        if (_complate == null) return;

        // Uses the singleton's count, so a CountDay of 3 marks the slots for days 1 to 3 and
        // leaves day 4 unmarked.
        if (BaseWindow<AttendanceMgr>.Instance.CountDay >= kReward.Day)
        {
            _complate.gameObject.SetActive(true);
        }
        else
        {
            _complate.gameObject.SetActive(false);
        }


    }

    public override void Show()
    {
        // Expects slot objects numbered 0 through 7.
        for (int i = 0; i < 8; i++)
        {
            Slot(i);
        }

        StartCoroutine("Run");

        Label_MyInfoCount.text = countDay.ToString();
        Open();
    }

    protected override void Close()
    {
        // A Tuto of 0 picks the tutorial scene, and any other value picks the stage scene.
        if (SingleTon<PlayerMgr>.Instance.Tuto == 0)
        {
            SingleTon<SystemMgr>.Instance.CheckMoveScene("Tutorial");
        }
        else
        {
            SingleTon<SystemMgr>.Instance.CheckMoveScene("Stage");
        }
        base.Close();
    }


    IEnumerator Run()
    {
        // Each pass waits a frame, updates the label, then starts a fresh copy of itself, so the
        // countdown ticks once per frame.
        yield return null;

        System.DateTime kdtime = m_BeginDay.AddDays(10);
        System.TimeSpan span = kdtime - System.DateTime.Now;


        // TotalDays is cut toward zero, so 2 days 5 hours 30 minutes left reads "2d 5h 30m".
        Label_SeasonTime.text = string.Format("{0}d {1}h {2}m", (int)span.TotalDays, span.Hours, span.Minutes);

        StartCoroutine("Run");
    }
}
