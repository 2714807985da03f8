/*
 * Shows the player's mail in a scroll, with timed expiry and claimable attachments. MailMgr keeps
 * each mail's fields in six parallel lists indexed by scroll row and filled through SetMail; every
 * list must be appended to and removed from at the same index, or the rows fall out of step. Show
 * clears the mail notice and asks NetworkMgr for the mail with the waiting overlay up, and
 * SetScroll rebuilds the rows and hides the overlay. MailItem reads its row from these lists and
 * removes its mail through ResetMail.
 */
using UnityEngine;
using System.Collections.Generic;

public class MailItem : DynamicScrollItem 
{
	public	UITexture			_Texture;
	public	UIButton			_Button;
	public	UILabel[]			_Label;

	double _Time;

	void Update ()
	{
		// Runs every frame. Remaining time is the stored time minus the current timestamp: 1000 -
		// 940 = 60 is formatted for display, while any negative result removes the mail at once.
		_Time = MailMgr.Instance.GetMailTime(_Num) - SingleTon<SystemMgr>.Instance.GetTimestamp();
		
		if (_Time < 0)
		{
			_Label[3].text = string.Empty;
			MailMgr.Instance.ResetMail(_Num);
		}
		else
			_Label[3].text = string.Format(SingleTon<TableMgr>.Instance.GetLanguage(_Label[3], 155), SingleTon<SystemMgr>.Instance.GetDateTime(_Time, 4));
	}

    public override int GetDBNum()
	{
		return MailMgr.Instance.GetMailItemIDX(_Num);
	}
	public override void SetScreen()
	{
		_Label[0].text = MailMgr.Instance.GetMailTitle(_Num);
		_Label[1].text = MailMgr.Instance.GetMailInfo(_Num);

		_Label[2].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[2], 154);
        
        	
		// A non-negative item index means the mail carries an attachment. The PopupBtn08 sprite
		// set here is the flag Click_Get checks before granting the attachment.
		if (MailMgr.Instance.GetMailItemIDX(_Num) >= 0)
		{
			_Label[4].text = string.Format("x{0}", MailMgr.Instance.GetMailItemValue(_Num));
			
			_Texture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", MailMgr.Instance.GetMailItemIDX(_Num));

            _Button.normalSprite = "PopupBtn08";
		}
		else
		{
			_Label[4].text = string.Empty;

			_Texture.mainTexture = null;

			_Button.normalSprite = "PopupBtn07";
        }
	}

	public void Click_Get()
	{	
		if (_Button.normalSprite == "PopupBtn08")
		{
			// Grants the attachment, then removes the mail and its row.
			SingleTon<SystemMgr>.Instance.AddRewordResource(MailMgr.Instance.GetMailItemIDX(_Num), MailMgr.Instance.GetMailItemValue(_Num), false, false);
			MailMgr.Instance.ResetMail(_Num);
		}
	}
}

public class MailMgr : ScrollPopup<MailMgr> 
{
	public	UILabel		  _Label;
	public	UILabel[]	  _LabelBtn;


	List<int>			_IDXList = new List<int>();			// 번호
	List<string>		_TitleList = new List<string>();	// 제목
	List<string>		_InfoList = new List<string>();		// 정보 
	List<int>			_ItemIDXList = new List<int>();		// 아이템 번호
	List<int>			_ItemValueList = new List<int>();	// 아이템 값
	List<double>		_TimeList = new List<double>();		// 보낸 시간

	public override void Show()
	{		
		Open();
		SingleTon<PlayerMgr>.Instance.SetMailNotice(0);
		SetScreen();
	}

	void Update ()
	{	
		if(Input.GetKeyDown(KeyCode.A))
		{
			SingleTon<NetworkMgr>.Instance.InsertMail();
		}
	}

	public void SetScreen()
	{
		_Label.text = SingleTon<TableMgr>.Instance.GetLanguage(_Label, 153);
		_LabelBtn[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[0], 215);

		WaitingMgr.Instance.Show();
		SingleTon<NetworkMgr>.Instance.SelectMail();
	}

	/// <summary>
	/// Ends the loading started in SetScreen by hiding the waiting overlay, so the fetch path must
	/// reach this method.
	/// </summary>
	public void SetScroll()
	{
        _DynamicScroll[0].SetCnt(_IDXList.Count);
        _DynamicScroll[0].SetList();
        _DynamicScroll[0].PositionReset();

		WaitingMgr.Instance.Hide();
	}

	public void SetMail(int _IDX, string _Title, string _Info, int _ItemIDX, int _ItemValue, double _Time)
	{
		_IDXList.Add(_IDX);
		_TitleList.Add(_Title);
		_InfoList.Add(_Info);
		_ItemIDXList.Add(_ItemIDX);
		_ItemValueList.Add(_ItemValue);
		_TimeList.Add(_Time);
	}

	public string GetMailTitle(int _Num)
	{
		return _TitleList[_Num];
	}

	public string GetMailInfo(int _Num)
	{
		return _InfoList[_Num];
	}

	public int GetMailItemIDX(int _Num)
	{
		return _ItemIDXList[_Num];
	}

	public int GetMailItemValue(int _Num)
	{
		return _ItemValueList[_Num];
	}

	public double GetMailTime(int _Num)
	{
		return _TimeList[_Num];
	}

	/// <summary>
	/// Deletes by the stored mail ID before the row entries are removed. It then rebuilds the
	/// scroll, so every later row shifts up by one index.
	/// </summary>
	public void ResetMail(int _Num)
	{
		SingleTon<NetworkMgr>.Instance.DeleteMail(_IDXList[_Num]);

		_IDXList.RemoveAt(_Num);
		_TitleList.RemoveAt(_Num);
		_InfoList.RemoveAt(_Num);
		_ItemIDXList.RemoveAt(_Num);
		_ItemValueList.RemoveAt(_Num);
		_TimeList.RemoveAt(_Num);

		SetScroll();
	}

	public override void Click_Close()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		// Emptying the lists on close keeps the next Show from appending fetched mail onto the old
		// entries, since SetMail only adds.
		_IDXList.Clear();			// 번호
		_TitleList.Clear();
		_InfoList.Clear();	
		_ItemIDXList.Clear();		// 아이템 번호
		_ItemValueList.Clear();	
		_TimeList.Clear();		// 보낸 시간
		
		Close();
	}
}
