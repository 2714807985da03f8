/*
 * Lists every flag from the table in a scroll and lets the player pick one and apply it. FlagMgr
 * keeps the picked flag ID, which starts as the player's current flag on Show. Each FlagItem
 * compares its ID against that pick and moves the shared m_Select marker under itself, while
 * m_gSelect marks the flag the player already has.
 */
using UnityEngine;

public class FlagItem : DynamicScrollItem 
{
	public GameObject	m_gSelect;
	public UITexture	Texture_Flag;

	int m_DBnum;

	public override int GetDBNum()
	{
		return m_DBnum;
	}
	public override void SetScreen()
	{
		// Scroll rows are zero-based while flag lookups here start at 1, hence _Num + 1.
		TableMgr.Flag kFlag = SingleTon<TableMgr>.Instance.GetFlagIndex(_Num + 1);
		
		if (kFlag == null)
			return;


		m_DBnum = kFlag.IDX;
		if (FlagMgr.Instance.GetSelected() == m_DBnum)
		{
			// Reparenting the one shared marker moves it away from whichever row held it before,
			// so OnClick only needs to redraw the clicked row.
			FlagMgr.Instance.m_Select.parent = transform;
			FlagMgr.Instance.m_Select.localPosition = Vector3.zero;
		}
		Texture_Flag.mainTexture = SingleTon<TableMgr>.Instance.GetFlagTexture(m_DBnum);

		if (SingleTon<PlayerMgr>.Instance.GetFlag() == m_DBnum)
			m_gSelect.SetActive(true);
		else
			m_gSelect.SetActive(false);
	}
	public override void OnClick()
	{
		FlagMgr.Instance.SetSelect(m_DBnum);
		SetScreen();
	}
}

public class FlagMgr : ScrollPopup<FlagMgr> 
{
    public Transform m_Select;

    public UITexture Texture_Flag;

	int m_nSelectnumber;

	public int GetSelected()
	{
		return m_nSelectnumber;
	}
	public void SetSelect(int num)
	{
		m_nSelectnumber = num;
	}

	void SetScreen()
	{
		m_Select.gameObject.SetActive(true);

		Texture_Flag.mainTexture = SingleTon<TableMgr>.Instance.GetFlagTexture(SingleTon<PlayerMgr>.Instance.GetFlag());
		_DynamicScroll[0].SetCnt(SingleTon<TableMgr>.Instance.GetFlagCnt());
		_DynamicScroll[0].SetList();
        _DynamicScroll[0].PositionReset();
	}
	public override void Show()
	{
		m_nSelectnumber = SingleTon<PlayerMgr>.Instance.GetFlag();
		SetScreen();
		Open();
	}

	public void Change_Flag()
	{
		// Applies the picked flag and refreshes the game UI, then redraws so the header texture
		// and row marks follow.
		SingleTon<PlayerMgr>.Instance.AddFlag(m_nSelectnumber);
		GameUIMgr.Instance.ChangeFlag();
		SingleTon<PlayerMgr>.Instance.UpdateOnceFlag();
		SetScreen();
	}
}
