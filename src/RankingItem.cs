/*
 * One row of a dynamic scroll list that draws entry _Num of RankingMgr.m_Ranklist. SetScreen shows
 * win/lose marks only outside PVP mode, a medal for ranks up to 3, labels, a flag, four character
 * portraits and their weapons. It also sets the Challenge button sprite to "PopupBtn05" when a
 * challenge is allowed and "PopupBtn04" otherwise. OnPVP re-checks the cooldown and rank distance
 * in PVP mode, then uses that sprite name to decide whether to send a PVP request.
 */
using UnityEngine;
using System;

using CyraLio;

public class RankingItem : DynamicScrollItem
{
	public GameObject Texture_Rank;
	public UILabel	Label_Rank;
	public UILabel	Label_NickName;
	public UILabel	Label_Point;
	public UILabel	Label_Mpney2Count;
	public UILabel	Label_Mpney3Count;

	public UITexture Texture_Char0;
	public UITexture Texture_Char1;
	public UITexture Texture_Char2;
	public UITexture Texture_Char3;
	
	public UITexture Texture_Weapono0;
	public UITexture Texture_Weapono1;
	public UITexture Texture_Weapono2;
	public UITexture Texture_Weapono3;
	
	public GameObject		Texture_win;
	public GameObject		Texture_lose;
	public UITexture m_kFlag;

	public override void SetScreen()
	{
		// In PVP mode both marks are hidden; otherwise bResult picks the win mark (true) or the
		// lose mark (false).
		if(BaseWindow<RankingMgr>.Instance.BPVPFlag)
		{
			Texture_win.SetActive(false);
			Texture_lose.SetActive(false);
		}
		else
		{
			if(BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].bResult)
			{
				Texture_win.SetActive(true);
				Texture_lose.SetActive(false);
			}
			else
			{
				Texture_win.SetActive(false);
				Texture_lose.SetActive(true);
			}
		}
		
		// Ranks up to 3 load a medal named after the rank; rank 2 loads "RankingMark2" from
		// "ranking". Higher ranks hide the medal object.
		if(BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nRanking <= 3)
		{
			if(Texture_Rank)
			{
				Texture_Rank.SetActive(true);
				UITexture kTexture = Texture_Rank.GetComponent<UITexture>();
				kTexture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("ranking", string.Format("RankingMark{0}", BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nRanking));
			}
		}
		else if(Texture_Rank)
		{
			Texture_Rank.SetActive(false);
		}
		
		if(Label_Rank)
		{
			Label_Rank.text = BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nRanking.ToString();
		}
		
		if(Label_NickName)
		{
			Label_NickName.text = BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].szname;
		}
		
		if(Label_Point)
		{
			Label_Point.text = BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num]._Point.ToString ();
		}

		if(m_kFlag)
		{
			m_kFlag.mainTexture = SingleTon<TableMgr>.Instance.GetFlagTexture(BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nFlag);
		}

		// The button is found by child name on every refresh. Its sprite starts as "PopupBtn05"
		// and switches to "PopupBtn04" if the row is the player's own, the target's cooldown has
		// not ended, or the rank gap is too large. OnPVP later reads this sprite back as its allow
		// flag.
		GameObject obj = CWLib.FindChild(gameObject, "Button_Challenge");
		UIButton Ranking_Challenge = obj.GetComponent<UIButton>();

		if(Ranking_Challenge)
		{
			Ranking_Challenge.normalSprite = "PopupBtn05";

			if(BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num]._IDX == SingleTon<PlayerMgr>.Instance.GetIDX())
			{	
				Ranking_Challenge.normalSprite = "PopupBtn04";
			}

			if(!IsAttackAllow())
			{
				Ranking_Challenge.normalSprite = "PopupBtn04";
			}

			if(!IsMyAttackAllow())
			{
				Ranking_Challenge.normalSprite = "PopupBtn04";
			}
		}

		if (Label_Mpney2Count) 
		{
			
			Label_Mpney2Count.text = string.Format("{0}", BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nRes2);

		}
		
		if (Label_Mpney3Count) 
		{
			
			Label_Mpney3Count.text = string.Format("{0}", BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nRes3);

		}

		// Outside PVP mode, a lost entry overwrites both counts with red negative text; nRes2 = 50
		// becomes "[ff0000]-50", where the bracket is an NGUI colour tag.
		if (!BaseWindow<RankingMgr>.Instance.BPVPFlag && !BaseWindow<RankingMgr>.Instance.m_Ranklist [_Num].bResult) 
		{
			if (Label_Mpney2Count) 
			{
				Label_Mpney2Count.text = string.Format("[ff0000]-{0}", BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nRes2);
			}
			
			if (Label_Mpney3Count) 
			{
				Label_Mpney3Count.text = string.Format ("[ff0000]-{0}", BaseWindow<RankingMgr>.Instance.m_Ranklist [_Num].nRes3);
			}
		}
		
		// A negative character index marks an empty slot, and its portrait is cleared.
		if (BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nChar1 >= 0) 
		{
			Texture_Char0.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Char", BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nChar1);
		}
		else 
		{
			Texture_Char0.mainTexture = null;
		}
		
		if (BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nChar2  >= 0) 
		{
			Texture_Char1.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Char", BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nChar2);
		}
		else 
		{
			Texture_Char1.mainTexture = null;
		}
		
		if (BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nChar3 >= 0) 
		{
			Texture_Char2.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Char", BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nChar3);
		}
		else 
		{
			Texture_Char2.mainTexture = null;
		}
		
		if (BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nChar4 >= 0) 
		{
			Texture_Char3.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Char", BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nChar4);
		}
		else 
		{
			Texture_Char3.mainTexture = null;
		}
		
		//weapon
		if (BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nChar1 >= 0 && BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nW1 >= 0) 
		{
			// A weapon is drawn only when both its character and weapon indices are non-negative;
			// character -1 with weapon 5 still clears the weapon texture.
			Texture_Weapono0.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Weapon", BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nW1);
		}
		else 
		{
			Texture_Weapono0.mainTexture = null;
		}
		
		if (BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nChar2 >=0 && BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nW2 >= 0) 
		{
			Texture_Weapono1.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Weapon", BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nW2);
		}
		else 
		{
			Texture_Weapono1.mainTexture = null;
		}
		
		if (BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nChar3 >=0 && BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nW3 >= 0) 
		{
			Texture_Weapono2.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Weapon", BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nW3);
		}
		else 
		{
			Texture_Weapono2.mainTexture = null;
		}
		
		if (BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nChar4 >=0  && BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nW4 >= 0) 
		{
			Texture_Weapono3.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Weapon", BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nW4);
		}
		else 
		{
			Texture_Weapono3.mainTexture = null;
		}

		// The base refresh runs last, after every field of this row is set.
		base.SetScreen();
	}
	
	public override void OnClick()
	{
		base.OnClick();
	}

	/// <summary>
	/// The rank-distance limit applies only when the list shown is not the player's own. Example:
	/// MyRank 10, row rank 25, m_nLimitAttack 10 gives a gap of 15 &gt; 10, so false.
	/// </summary>
	private bool IsMyAttackAllow()
	{
		if(!BaseWindow<RankingMgr>.Instance.IsMyList())
		{
			if(Mathf.Abs(BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nRanking - BaseWindow<RankingMgr>.Instance.MyRank) > BaseWindow<RankingMgr>.Instance.m_nLimitAttack)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// A missing time (null, shorter than 10 characters, or the text "null") means no cooldown, so
	/// true. Otherwise the string goes through DateTime.Parse, which throws on text it cannot
	/// parse, and is compared with local DateTime.Now; a time 300 seconds ahead returns false.
	/// </summary>
	private bool IsAttackAllow()
	{
		if (BaseWindow<RankingMgr>.Instance.m_Ranklist [_Num].szDetecttime == null ||
			BaseWindow<RankingMgr>.Instance.m_Ranklist [_Num].szDetecttime.Length < 10 ||
		    BaseWindow<RankingMgr>.Instance.m_Ranklist [_Num].szDetecttime == "null") 
		{
		} 
		else
		{
			DateTime endTime = DateTime.Parse(BaseWindow<RankingMgr>.Instance.m_Ranklist [_Num].szDetecttime);
			TimeSpan ts = endTime - DateTime.Now;
			
			double seconds = ts.TotalSeconds; 
			
			if (seconds > 0) 
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Only PVP mode shows the cooldown and rank-gap messages, each with its own message ID. After
	/// that the target's flag is passed to PvpMgr, even when no request follows.
	/// </summary>
	public void OnPVP()
	{
		if(BaseWindow<RankingMgr>.Instance.BPVPFlag)
		{
			if(!IsAttackAllow())
			{
				BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 575);
				return;
			}

			if(!IsMyAttackAllow())
			{
				BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 592);
				return;
			}
		}

		SingleTon<PvpMgr>.Instance.SetFlag(BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num].nFlag);

		GameObject obj = CWLib.FindChild(this.gameObject, "Button_Challenge");
		UIButton Ranking_Challenge = obj.GetComponent<UIButton>();

		// "PopupBtn05" creates the PVP state, asks the server to fight the row's _IDX and hides
		// the ranking window. Otherwise the player's own row returns silently, and any other row
		// shows the same message as a cooldown.
		if(Ranking_Challenge.normalSprite == "PopupBtn05")
		{
			SingleTon<PvpMgr>.Instance.Create();

			SingleTon<NetworkMgr>.Instance.SendAskPVP(BaseWindow<RankingMgr>.Instance.m_Ranklist [_Num]._IDX);

			BaseWindow<RankingMgr>.Instance.Hide();
		}
		else
		{
			if(BaseWindow<RankingMgr>.Instance.m_Ranklist[_Num]._IDX == SingleTon<PlayerMgr>.Instance.GetIDX())
				return;

			BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 575);
		}
	}
}
