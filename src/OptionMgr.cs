/*
 * Options popup: it fills its labels from the language table, mirrors the stored BGM and FX
 * volumes into two sliders, and shows or hides account buttons based on the stored login type.
 * Slider handlers registered in Start write volume changes back to PrefsMgr, and the language
 * button cycles the stored language and redraws both this popup and GameUIMgr. Every login or
 * logout path stores a login type and ID, sets the time scale to 0, and shows a one-button dialog
 * wired to SystemMgr.Restart. Click_Out instead asks for confirmation, and its accept callback
 * tears down game state and deletes all PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

using CyraLio;

using Facebook.Unity;

public class OptionMgr : NormalPopup<OptionMgr> 
{
	public UILabel[] _LabelUUID;
	public UILabel[] _LabelLanguage;
	public UILabel[] _LabelBtn;
	public UILabel[] _LabelSound;
	public UISlider[] _SliderSound;
	public GameObject[] _ObjButton;
	public GameObject[] _ObjCoupon;
	public UILabel	m_kVersion;

	/// <summary>
	/// Permission list handed to the Facebook login; Click_Facebook clears it before adding the
	/// three scopes, so repeated taps never build up duplicate entries.
	/// </summary>
	List<string> _Permissions = new List<string>();

	/// <summary>
	/// Handlers are registered once here; slider 0 is background music and slider 1 is effects, and
	/// the same indices are used by SetScreen and the slider callbacks.
	/// </summary>
	void Start()
	{
		EventDelegate.Add(_SliderSound[0].onChange, new EventDelegate(Slider_BGM));
		EventDelegate.Add(_SliderSound[1].onChange, new EventDelegate(Slider_FX));
	}

	/// <summary>
	/// The popup is opened first and then refreshed, so its text and sliders always match the
	/// current language and stored preferences.
	/// </summary>
	public override void Show()
	{
		base.Open();

		SetScreen();
	}

	/// <summary>
	/// Called both on Show and after a language change, so every text is re-read from the table
	/// each time. Button rule: any login type other than "Guest" shows only _ObjButton[0]; a guest
	/// sees _ObjButton[1], plus _ObjButton[2] unless the system type is 1.
	/// </summary>
	public void SetScreen()
	{
		m_kVersion.text = "Ver. "+SingleTon<SystemMgr>.Instance._Version;

		_LabelUUID[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelUUID[0], 17);
		_LabelUUID[1].text = SingleTon<PlayerMgr>.Instance.GetIDX().ToString();

		_LabelLanguage[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelLanguage[0], 19);
		_LabelLanguage[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelLanguage[1], 18);

		_LabelBtn[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[0], 16);
		_LabelBtn[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[1], 22);
		_LabelBtn[2].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[2], 91);
		_LabelBtn[4].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[4], 215);

		// Button 3 takes one of two text IDs depending on whether the game runs on iPhone.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			_LabelBtn[3].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[3], 93);
		else
			_LabelBtn[3].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[3], 92);
		
		_LabelSound[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelSound[0], 20);
		_LabelSound[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelSound[1], 21);

		_SliderSound[0].value = SingleTon<PrefsMgr>.Instance.GetBGM();
		_SliderSound[1].value = SingleTon<PrefsMgr>.Instance.GetFX();

		if(SingleTon<PrefsMgr>.Instance.GetLoginType() != "Guest")
		{
			_ObjButton[0].SetActive(true);
			_ObjButton[1].SetActive(false);
			_ObjButton[2].SetActive(false);
		}
		else
		{
			_ObjButton[0].SetActive(false);
			_ObjButton[1].SetActive(true);

			// Example: a guest with system type 1 sees only _ObjButton[1]; with any other system
			// type both [1] and [2] are shown.
			if(SingleTon<ConfigMgr>.Instance.GetSystemType() != 1)
				_ObjButton[2].SetActive(true);
			else
				_ObjButton[2].SetActive(false);
		}
	}

	public void Click_Coupon()
	{
		BaseWindow<CouponMgr>.Instance.Show();
	}

	public override void Click_Close()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

		Close();
	}

	/// <summary>
	/// Only stores the music volume; Slider_FX below also pushes its value to SystemMgr at once.
	/// </summary>
	public void Slider_BGM()
	{
		SingleTon<PrefsMgr>.Instance.SetBGM(_SliderSound[0].value);
	}

	public void Slider_FX()
	{
		SingleTon<PrefsMgr>.Instance.SetFX(_SliderSound[1].value);
		SingleTon<SystemMgr>.Instance.SetSoundVol(_SliderSound[1].value);
	}

	public void Click_Language()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

		int nID = SingleTon<PrefsMgr>.Instance.GetLanguage();

		// Wraps around the language list; with 3 languages and current index 2, (2 + 1) % 3 gives
		// 0, the first language.
		nID = (nID + 1) % SingleTon<SystemMgr>.Instance._LanguageList.Count;

		SingleTon<PrefsMgr>.Instance.SetLanguage(nID);

		// Both the main UI and this popup are redrawn so the new language appears without
		// reopening anything.
		BaseWindow<GameUIMgr>.Instance.SetScreen();

		SetScreen();

		Trans.Clear();
	}

	/// <summary>
	/// Accept callback of the Click_Out confirmation. It sets the mode back to NORMAL, leaves the
	/// network session, clears the listed managers, deletes every PlayerPrefs key, then clears
	/// SystemMgr, disconnects the socket and marks the stage as not ready.
	/// </summary>
	public void onfinished1()
	{
		SingleTon<SystemMgr>.Instance.m_Mode = SystemMgr.GAMEMODE.NORMAL;
		SingleTon<NetworkMgr>.Instance.Out();
		BaseWindow<DungeonMgr>.Instance.Clear();
		
		SingleTon<PlayerMgr>.Instance.Clear();
		SingleTon<CameraMgr>.Instance.Clear();
		SingleTon<NoticeMgr>.Instance.Clear();
		SingleTon<CWVariableMgr>.Instance.Clear();
		
		PlayerPrefs.DeleteAll();
		
		SingleTon<SystemMgr>.Instance.Clear();
		
		SingleTon<SocketMgr>.Instance.DisConnect();

		SingleTon<StageMgr>.Instance.m_StageReady = false;
	}
	
	/// <summary>
	/// Decline callback of the Click_Out confirmation; it adds no action of its own.
	/// </summary>
	public void onfinished2()
	{
	}
	
	public void Click_Out()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		
		// The options popup closes before the confirmation dialog opens.
		Close();
		
		BaseWindow<TwoButtonMgr>.Instance.Show(onfinished1, onfinished2, 0, 1, 360);
	}

	/// <summary>
	/// Resets the stored login type and ID to "None", freezes time, and leaves restarting to the
	/// dialog's button.
	/// </summary>
	public void Click_Logout()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		
		Close();

		SingleTon<PrefsMgr>.Instance.SetLoginType("None");
		SingleTon<PrefsMgr>.Instance.SetLoginID("None");
		
		SingleTon<SystemMgr>.Instance.SetTimeScale(0);

		BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Restart, 0, 7);
	}

	/// <summary>
	/// SystemMgr is cleared before the login starts, and the waiting indicator stays up until
	/// Facebook_AuthBack hides it.
	/// </summary>
	public void Click_Facebook()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		SingleTon<SystemMgr>.Instance.Clear();
		
		BaseWindow<WaitingMgr>.Instance.Show();
		_Permissions.Clear();
		_Permissions.Add("email");
		_Permissions.Add("public_profile");
		_Permissions.Add("user_friends");
		
		FB.LogInWithReadPermissions(_Permissions, Facebook_AuthBack);
	}
	
	/// <summary>
	/// The waiting indicator is hidden whatever the outcome. Success is judged by FB.IsLoggedIn,
	/// not by the result object; on failure the popup stays open and nothing is stored.
	/// </summary>
	void Facebook_AuthBack(IResult result) 
	{
		BaseWindow<WaitingMgr>.Instance.Hide();

		if (FB.IsLoggedIn) 
		{
			Close();
			
			SingleTon<PrefsMgr>.Instance.SetLoginType("Facebook");
			SingleTon<PrefsMgr>.Instance.SetLoginID(AccessToken.CurrentAccessToken.UserId);

			SingleTon<SystemMgr>.Instance.SetTimeScale(0);

			BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Restart, 0, 7);
		}
	}

	public void Click_GPGS()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

		// On a device this authenticates through Social and waits for GPGS_AuthBack. In the editor
		// it stores the login directly if _GoogleID is set; otherwise only the tap sound plays.
		if(!Application.isEditor)
		{
			BaseWindow<WaitingMgr>.Instance.Show();
			Social.localUser.Authenticate(GPGS_AuthBack);
		}
		else if(SingleTon<SystemMgr>.Instance._GoogleID != string.Empty)
		{
			Close();
			
			// In the editor path, iPhone stores type "GameCenter" with _GameCenterID, and other
			// platforms store "Google" with _GoogleID.
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				SingleTon<PrefsMgr>.Instance.SetLoginType("GameCenter");
				SingleTon<PrefsMgr>.Instance.SetLoginID(SingleTon<SystemMgr>.Instance._GameCenterID);
			}
			else
			{
				SingleTon<PrefsMgr>.Instance.SetLoginType("Google");
				SingleTon<PrefsMgr>.Instance.SetLoginID(SingleTon<SystemMgr>.Instance._GoogleID);
			}
			
			SingleTon<SystemMgr>.Instance.SetTimeScale(0);
			
			BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Restart, 0, 7);
		}
	}
	
	void GPGS_AuthBack(bool _Result)
	{
		BaseWindow<WaitingMgr>.Instance.Hide();

		if(_Result)
		{
			Close();
			
			// After device authentication the stored type is "IOS" on iPhone and "GPGS" elsewhere,
			// and the ID always comes from Social.localUser.
			if(Application.platform == RuntimePlatform.IPhonePlayer)
				SingleTon<PrefsMgr>.Instance.SetLoginType("IOS");
			else
				SingleTon<PrefsMgr>.Instance.SetLoginType("GPGS");

			SingleTon<PrefsMgr>.Instance.SetLoginID(Social.localUser.id);

			SingleTon<SystemMgr>.Instance.SetTimeScale(0);

			BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Restart, 0, 7);
		}
	}

	public void Click_GAchieve()
	{
		// Only system type 0 opens the achievements UI; any other type returns before the tap
		// sound plays.
		if(SingleTon<ConfigMgr>.Instance.GetSystemType() != 0)
			return;

		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		Social.ShowAchievementsUI();
	}

	public void Click_GLeader()
	{
		if(SingleTon<ConfigMgr>.Instance.GetSystemType() != 0)
			return;

		// The cast needs the Google Play Games platform to be the active Social platform.
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		((GooglePlayGames.PlayGamesPlatform)Social.Active).ShowLeaderboardUI("LEADERBOARD_ID_PLACEHOLDER");
	}
}
