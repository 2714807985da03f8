/*
 * Shows or hides a notice marker sprite on an item or button, based on counts held by NoticeMgr.
 * On Start it registers with NoticeMgr and hooks a parent DynamicScrollItem's display and click
 * callbacks. It also adds ClearData to a parent UIButton's onClick. Refresh caches the DB number
 * that ClearData later uses, so Refresh must run before any clear. Start ensures this by calling
 * Refresh at the end.
 */
using UnityEngine;

/* 
    Type
    Group
    num   -> DB 숫자
*/

public class CheckNotice : MonoBehaviour
{
    public SystemMgr.TYPE mType; // 미션
    public SystemMgr.EMGROUP Group; //구분
    public int m_Num;       // 미션 DB 번호
    int m_DBNumber;


    // Use this for initialization
    void Start()
    {
        if (SingleTon<NoticeMgr>.Instance) { SingleTon<NoticeMgr>.Instance.AddCheck(this); }

        DynamicScrollItem item = this.gameObject.GetComponentInParent<DynamicScrollItem>();

        if (item != null)
        {
            item.CBDisplayFuc = this.Refresh;
            item.CBClick = this.ClearData;
        }

        UIButton button = this.gameObject.GetComponentInParent<UIButton>();
        if (button != null)
        {
            // NGUI looks up the method by its name, so renaming ClearData silently breaks this
            // hook.
            EventDelegate ed = new EventDelegate(this, "ClearData");
            EventDelegate.Add(button.onClick, ed);
        }


        Refresh();
    }

    int GetGroup()
    {
        // ALLCHECK is checked first and maps to -1, ahead of the positive-group rule.
        if (Group == SystemMgr.EMGROUP.ALLCHECK) return -1;

        if (Group > 0) return (int)Group;

        DynamicScrollItem item = this.gameObject.GetComponentInParent<DynamicScrollItem>();

        if (item != null) return item.GetGroup();

        return 0;
    }



    public void ClearData()
    {
        // Only items without a fixed group clear their own notice. Every item still triggers the
        // manager-wide Refresh.
        if (Group <= 0)
        {
            int group = GetGroup();

            SingleTon<NoticeMgr>.Instance.ClearNotice(mType, group, m_DBNumber);
        }

        SingleTon<NoticeMgr>.Instance.Refresh();
    }

    public void Refresh()
    {
        if (SingleTon<NoticeMgr>.Instance == null) return;

        int DBnumber = m_Num;



        if (mType == SystemMgr.TYPE.MISSION && Group == SystemMgr.EMGROUP.ALLCHECK)
        {           
           Debug.Log(string.Empty);
        }



        DynamicScrollItem item = this.gameObject.GetComponentInParent<DynamicScrollItem>();

        // An item inside a scroll list takes its DB number from the list item, overriding m_Num.
        if (item != null) DBnumber = item.GetDBNum();

        m_DBNumber = DBnumber;


        UISprite sprite = this.gameObject.GetComponent<UISprite>();

        // A fixed group reads the count for the whole group. Otherwise the lookup is per item,
        // keyed by type, group and DB number. In both cases the sprite is shown only when the
        // count is 0.
        if (Group != 0)
        {
            //전체 카운트 얻기
            if (SingleTon<NoticeMgr>.Instance.GetNoticeGroup((int)mType, (int)Group) == 0)
            {
                sprite.enabled = (true);
            }
            else
            {
                sprite.enabled = (false);
            }
        }
        else
        {
            int nGroup = GetGroup();

            if (SingleTon<NoticeMgr>.Instance.GetNotice((int)mType, nGroup, DBnumber) == 0)
            {

                sprite.enabled = (true);
            }
            else
            {

                sprite.enabled = (false);
            }
        }

    }

}
