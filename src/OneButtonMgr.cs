/*
 * Single-button popup with three Show overloads that take raw text or language table ids. The
 * callback passed to the most recent Show runs after the button closes the popup.
 */
using UnityEngine;
using System;

public class OneButtonMgr : NormalPopup<OneButtonMgr>
{
	public UILabel[] _Label;
	private System.Action _OnFinished;

	public OneButtonMgr()
	{
	}

	public void Show(System.Action _OnFinished, string szMessage, string szMessage2)
	{
		Open();
		this._OnFinished = _OnFinished;
		_Label[0].text = szMessage;
		// The button label is only replaced when button text is given, and in that case a Trans
		// component on the popup, if present, is disabled.
		if (szMessage2.Length > 0)
		{
			_Label[1].text = szMessage2;
			Trans _trans = GetComponent<Trans>();
			if (_trans != null)
			{
				_trans.enabled = false;
			}
		}
	}

	public void Show(System.Action _OnFinished, int _Button, int _Info)
	{
		Open();
		this._OnFinished = _OnFinished;
		_Label[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[0], _Info);
		if (_Button > 0)
		{
			_Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[1], _Button);
			Trans _trans = GetComponent<Trans>();
			if (_trans != null)
			{
				_trans.enabled = false;
			}
		}
	}
    
	public void Show(System.Action _OnFinished, int _Button, string _Info)
	{
		Open();
		this._OnFinished = _OnFinished;
		_Label[0].text = _Info;
		if (_Button > 0)
		{
			_Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[1], _Button);
			Trans _trans = GetComponent<Trans>();
			if (_trans != null)
			{
				_trans.enabled = false;
			}
		}
	}

	public override void Click_Close()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		Close();
		// Close runs first, so a callback that opens a popup is not undone by this close.
		if (_OnFinished != null)
		{
			_OnFinished.Invoke();
		}
	}
}
