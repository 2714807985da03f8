/*
 * A question with two buttons. Show sets the message and the two captions from the Language table
 * and keeps an action for each button; either button closes the popup, then runs its action when
 * there is one. Escape and the close button count as the second button.
 */
using UnityEngine;
using System;

public class TwoButtonMgr : NormalPopup<TwoButtonMgr>
{
	// [0] message, [1] first button, [2] second button.
	public UILabel[] _Label;
	private System.Action _OnAccept;
	private System.Action _OnCancel;

	public void Show(System.Action _OnAccept, System.Action _OnCancel, int _Button1, int _Button2, int _Info)
	{
		Open();
		this._OnAccept = _OnAccept;
		this._OnCancel = _OnCancel;
		_Label[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[0], _Info);
		_Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[1], _Button1);
		_Label[2].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[2], _Button2);
	}

	public void Click_Accept()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		Close();
		if (_OnAccept != null)
		{
			_OnAccept.Invoke();
		}
	}

	public override void Click_Close()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		Close();
		if (_OnCancel != null)
		{
			_OnCancel.Invoke();
		}
	}
}
