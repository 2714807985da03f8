/*
 * Popup that edits the player's name, prefilled with the current one. On accept, a non-empty input
 * is saved through PlayerMgr and an open commander screen is redrawn.
 */
using UnityEngine;

public class NameMgr : NormalPopup<NameMgr> 
{
	public		UIInput		_Input;
	public		UILabel[]	_Label;

	public override void Show()
	{
		Open();
		SetScreen();
	}

	public void SetScreen()
	{
		_Label[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[0], 0);
		_Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[1], 1);

		_Input.value = SingleTon<PlayerMgr>.Instance.GetName();
	}

	public void Click_Accept()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

		// Empty input leaves the popup open and the name unchanged.
		if (_Input.value != string.Empty)
		{
			Close();
			SingleTon<PlayerMgr>.Instance.UpdateName(_Input.value);

			if (CommanderMgr.Instance.IsShow())
				CommanderMgr.Instance.SetScreen();
		}
	}

	public override void Click_Close()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		Close();
	}
}
