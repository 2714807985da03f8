/*
 * Fills one ranking row from TotalRankingMgr.m_Ranklist at index _Num and handles that row's
 * challenge button. SetScreen writes the rank mark, name, points, flag, two resource counts and
 * four character and weapon portraits, and calls SetCommander for the commander portrait and grade
 * badge. OnPVP applies two gates in PVP mode, a cooldown time and a rank-distance limit. It then
 * asks the server for a match only when the row's challenge button shows the PopupBtn05 sprite.
 */
using UnityEngine;

using Data;

public class TotalRankingItem : DynamicScrollItem
{
	public GameObject Texture_Rank;

	public UILabel Label_Rank;

	public UILabel Label_NickName;

	public UILabel Label_Point;

	public UILabel Label_Mpney2Count;

	public UILabel Label_Mpney3Count;

	public UITexture Texture_Char0;

	public UITexture Texture_Char1;

	public UITexture Texture_Char2;

	public UITexture Texture_Char3;

	public UITexture Texture_Weapono0;

	public UITexture Texture_Weapono1;

	public UITexture Texture_Weapono2;

	public UITexture Texture_Weapono3;

	public UITexture m_kFlag;

	public UITexture Texture_Commander;

	public UILabel _GradeStep;

	public UITexture _Grade;

	/// <summary>
	/// A grade of 0 or below is shown as grade 1, and a grade step of 0 leaves the step label
	/// blank.
	/// </summary>
	private void SetCommander()
	{
		int nCommander = BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nCommander;
		Texture_Commander.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Commander", nCommander);
		int nGrade = BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nGrade;
		if (nGrade <= 0)
		{
			nGrade = 1;
		}
		TableMgr.Grade grade = SingleTon<TableMgr>.Instance.GetGrade(0, nGrade);
		if (grade._Step == 0)
		{
			_GradeStep.text = string.Empty;
		}
		else
		{
			_GradeStep.text = grade._Step.ToString();
		}
		_Grade.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Grade", grade._Icon);
	}

	public override void SetScreen()
	{
		// A rank of 3 or below gets the texture named RankingMark plus the rank, for example
		// RankingMark2 for rank 2; other ranks hide the mark.
		if (BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nRanking <= 3)
		{
			if (Texture_Rank)
			{
				Texture_Rank.SetActive(true);
				UITexture kTexture = Texture_Rank.GetComponent<UITexture>();
				kTexture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("ranking", string.Format("RankingMark{0}", BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nRanking));
			}
		}
		else if (Texture_Rank)
		{
			Texture_Rank.SetActive(false);
		}
		// These labels are null-checked, so a row prefab may leave them out. The portrait textures
		// below are not checked and must be assigned.
		if (Label_Rank)
		{
			Label_Rank.text = BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nRanking.ToString();
		}
		if (Label_NickName)
		{
			Label_NickName.text = BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].szname;
		}
		if (Label_Point)
		{
			Label_Point.text = BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num]._Point.ToString();
		}
		if (m_kFlag)
		{
			m_kFlag.mainTexture = SingleTon<TableMgr>.Instance.GetFlagTexture(BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nFlag);
		}
		if (Label_Mpney2Count)
		{
			Label_Mpney2Count.text = string.Format("{0}", BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nRes2);
		}
		if (Label_Mpney3Count)
		{
			Label_Mpney3Count.text = string.Format("{0}", BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nRes3);
		}
		// In PVP mode, an entry whose bResult is false shows both resource counts in red with a
		// minus sign, using NGUI color markup, for example [ff0000]-120.
		if (BaseWindow<TotalRankingMgr>.Instance.TypeMode == (int)Define.TotalRanking.TYPE_PVP && !BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].bResult)
		{
			if (Label_Mpney2Count)
			{
				Label_Mpney2Count.text = string.Format("[ff0000]-{0}", BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nRes2);
			}
			if (Label_Mpney3Count)
			{
				Label_Mpney3Count.text = string.Format("[ff0000]-{0}", BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nRes3);
			}
		}
		// A negative character id clears that slot's portrait.
		if (BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nChar1 >= 0)
		{
			Texture_Char0.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Char", BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nChar1);
		}
		else
		{
			Texture_Char0.mainTexture = null;
		}
		if (BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nChar2 >= 0)
		{
			Texture_Char1.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Char", BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nChar2);
		}
		else
		{
			Texture_Char1.mainTexture = null;
		}
		if (BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nChar3 >= 0)
		{
			Texture_Char2.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Char", BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nChar3);
		}
		else
		{
			Texture_Char2.mainTexture = null;
		}
		if (BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nChar4 >= 0)
		{
			Texture_Char3.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Char", BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nChar4);
		}
		else
		{
			Texture_Char3.mainTexture = null;
		}
		// A weapon is drawn only when both its character id and its weapon id are non-negative, so
		// an empty character slot never shows a weapon.
		if (BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nChar1 >= 0 && BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nW1 >= 0)
		{
			Texture_Weapono0.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Weapon", BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nW1);
		}
		else
		{
			Texture_Weapono0.mainTexture = null;
		}
		if (BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nChar2 >= 0 && BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nW2 >= 0)
		{
			Texture_Weapono1.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Weapon", BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nW2);
		}
		else
		{
			Texture_Weapono1.mainTexture = null;
		}
		if (BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nChar3 >= 0 && BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nW3 >= 0)
		{
			Texture_Weapono2.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Weapon", BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nW3);
		}
		else
		{
			Texture_Weapono2.mainTexture = null;
		}
		if (BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nChar4 >= 0 && BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nW4 >= 0)
		{
			Texture_Weapono3.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Weapon", BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nW4);
		}
		else
		{
			Texture_Weapono3.mainTexture = null;
		}
		SetCommander();
		base.SetScreen();
	}

	public override void OnClick()
	{
		base.OnClick();
	}

	/// <summary>
	/// Outside the player's own list, the target's rank must lie within m_nLimitAttack of MyRank.
	/// For example, with a limit of 10 and my rank 50, ranks 40 to 60 are allowed.
	/// </summary>
	private bool IsMyAttackAllow()
	{
		if (!BaseWindow<TotalRankingMgr>.Instance.IsMyList() && Mathf.Abs(BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nRanking - BaseWindow<TotalRankingMgr>.Instance.MyRank) > BaseWindow<TotalRankingMgr>.Instance.m_nLimitAttack)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// An attack is blocked while szDetecttime lies in the future, compared with local time. A
	/// value that is null, shorter than 10 characters or the text null counts as no cooldown.
	/// DateTime.Parse throws if the string does not parse.
	/// </summary>
	private bool IsAttackAllow()
	{
		if (BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].szDetecttime != null && BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].szDetecttime.Length >= 10 && !(BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].szDetecttime == "null"))
		{
			System.DateTime dateTime = System.DateTime.Parse(BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].szDetecttime);
			if ((dateTime - System.DateTime.Now).TotalSeconds > 0.0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The two gates apply only in PVP mode; other modes go straight to the flag and button check.
	/// </summary>
	public void OnPVP()
	{
		if (BaseWindow<TotalRankingMgr>.Instance.TypeMode == (int)Define.TotalRanking.TYPE_PVP)
		{
			if (!IsAttackAllow())
			{
				BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 575);
				return;
			}
			if (!IsMyAttackAllow())
			{
				BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 592);
				return;
			}
		}
		// The flag is set on PvpMgr before the button check, so it is set even when the challenge
		// is then refused.
		SingleTon<PvpMgr>.Instance.SetFlag(BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num].nFlag);
		GameObject obj = CyraLio.CWLib.FindChild(base.gameObject, "Button_Challenge");
		UIButton kButton = obj.GetComponent<UIButton>();
		// With the PopupBtn05 sprite, the row creates the PVP session, sends the request with the
		// row's IDX and hides the ranking window. With any other sprite, the player's own row does
		// nothing and any other row shows a message.
		if (kButton.normalSprite == "PopupBtn05")
		{
			SingleTon<PvpMgr>.Instance.Create();
			SingleTon<NetworkMgr>.Instance.SendAskPVP(BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num]._IDX);
			BaseWindow<TotalRankingMgr>.Instance.Hide();
		}
		else
		{
			if (BaseWindow<TotalRankingMgr>.Instance.m_Ranklist[_Num]._IDX == SingleTon<PlayerMgr>.Instance.GetIDX())
			{
				return;
			}
			BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 575);
		}
	}
}
