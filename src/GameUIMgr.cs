/*
 * Runs the main in-game HUD. Start hooks the blind tween's end, fills the labels through SetScreen
 * and starts SetResource. That coroutine restarts itself and rolls the shown resource counters
 * toward PlayerMgr's values. Buttons open other windows, and Hit and Critical replay overlay
 * tweens. SetNextScene stores a scene name that TweenAlphaEnd loads when the blind tween finishes
 * in reverse.
 */
using UnityEngine;
using System.Collections;

public class GameUIMgr : BaseWindow<GameUIMgr>
{
    /// <summary>
    /// Indices 0 to 3 are resource counters, 4 is the stage or mode text, and 5 is the rebirth
    /// count.
    /// </summary>
    public UILabel[] _Label;
    public UITexture _Commander;
    public CharBtn[] _CharBtn;

    public UITexture _Grade;
    public UILabel _GradeStep;

    public UITexture m_kFlag;

    public UIButton m_kFlagBtt;

    public GameObject m_kZombiAttack;

    /// <summary>
    /// The counters shown on screen start at 0, so they count up on the first frames.
    /// </summary>
    long[] _Resource = new long[4];

    public TweenAlpha[] _TweenHit;
    public TweenAlpha _TweenCritical;

    string _NextScene;

    public TweenAlpha _TweenBlind;

    void Start()
    {
        EventDelegate.Add(_TweenBlind.onFinished, new EventDelegate(TweenAlphaEnd));
		SetScreen();	
		
		// Stopping by name first ensures only one SetResource chain runs.
		StopCoroutine("SetResource");
        StartCoroutine("SetResource");
    }

    void Check_notice_new()
    {
    }

    public void ClickFlag()
    {
        if (PlayerMgr.Instance.m_bOnceFlag == 1)
        {
            return;
        }

        FlagMgr.Instance.Show();
    }

    IEnumerator SetResource()
    {
        for (int i = 0; i < _Resource.Length; ++i)
        {
            if (_Resource[i] > PlayerMgr.Instance.GetResource(i))
            {
                // Each step is the largest power of ten not above the gap. From 0 toward 3450 it
                // moves 0, 1000, 2000, 3000, then by 100 up to 3400, then by 10 to 3450.
                _Resource[i] -= (long)Mathf.Pow(10, (int)Mathf.Log10((float)(_Resource[i] - PlayerMgr.Instance.GetResource(i))));
            }
            else if (_Resource[i] < PlayerMgr.Instance.GetResource(i))
            {
                _Resource[i] += (long)Mathf.Pow(10, (int)Mathf.Log10((float)(PlayerMgr.Instance.GetResource(i) - _Resource[i])));
            }

            _Label[i].text = string.Format("{0}", _Resource[i]);
        }
        yield return new WaitForSeconds(0.025f);

        // It restarts itself instead of looping, which is why Start can stop it by name.
        StartCoroutine("SetResource");
    }

    public void ChangeFlag()
    {
        m_kFlag.mainTexture = TableMgr.Instance.GetFlagTexture(PlayerMgr.Instance.GetFlag());
    }

	public void SetScreen()
	{
        if (SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.NORMAL)
        {
            // Normal mode shows localized text 15 with the zero-based stage plus 1, so stage 0
            // displays as 1.
            _Label[4].text = string.Format("{0} {1}", TableMgr.Instance.GetLanguage(_Label[4], 15), PlayerMgr.Instance.GetStage() + 1);
        }

        if (SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON)
            _Label[4].text = string.Format("LEVEL {0}", DungeonMgr.Instance.m_nLevel);

        if (SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.PVP)
            _Label[4].text = "PVP";

        _Label[5].text = string.Format("{0}", PlayerMgr.Instance.GetRebirth());

        _Commander.mainTexture = ResourceMgr.Instance.GetTexture("Commander", PlayerMgr.Instance.GetCommander());

        var _Cmd = PlayerMgr.Instance.GetCommanderGrade(PlayerMgr.Instance.GetCommander());
        // A commander grade of 0 or below is shown as grade 1.
        if (_Cmd <= 0) _Cmd = 1;
        TableMgr.Grade kTableGrade = TableMgr.Instance.GetGrade(0, _Cmd);
        if (kTableGrade._Step == 0)
        {
            _GradeStep.text = string.Empty;
        }
        else
        {
            _GradeStep.text = kTableGrade._Step.ToString();
        }

        this._Grade.mainTexture = ResourceMgr.Instance.GetTexture("Grade", kTableGrade._Icon);

        ChangeFlag();
        Check_notice_new();

        // Once the flag has been used, the button shows PopupBtn07, and ClickFlag ignores further
        // clicks.
        if (PlayerMgr.Instance.m_bOnceFlag == 1)
        {
            m_kFlagBtt.normalSprite = "PopupBtn07";
        }

    }

    public void Click_Commander()
    {
        SystemMgr.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        CommanderMgr.Instance.Show();
    }

    public void Click_Item0()
    {
        SystemMgr.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        ShopMgr.Instance.Show(1);
    }

    public void Click_Item1()
    {
        SystemMgr.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        ShopMgr.Instance.Show(2);
    }

    public void Click_Item2()
    {
        SystemMgr.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        // The rebirth window opens only after the first stage.
        if (PlayerMgr.Instance.GetStage() > 0)
            RebirthMgr.Instance.Show();
    }

    public void Click_Dungeon()
    {
        DungeonMgr.Instance.Show();
    }
    
    public void ZombiAttack()
    {
        GameObject obj = GameObject.Instantiate(m_kZombiAttack);
        obj.transform.parent = transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;

        // The spawned attack overlay is destroyed after 2 seconds.
        Destroy(obj, 2);
    }

    public void Hit()
    {
		int i = Random.Range(0,_TweenHit.Length);		
        // Places a random hit overlay within ±490 by ±215 local units, with a random z rotation.
        _TweenHit[i].transform.localPosition = new Vector3(Random.Range(-490f, 490f), Random.Range(-215f, 215f), 0);
        _TweenHit[i].transform.localRotation = Quaternion.Euler(new Vector3(0, 0 , Random.Range(0f, 359f)));
        _TweenHit[i].ResetToBeginning();
        _TweenHit[i].PlayForward();
    }

    public void Critical()
    {
        _TweenCritical.ResetToBeginning();
        _TweenCritical.PlayForward();
    }

    public void SetNextScene(string _Scene)
    {
        _NextScene = _Scene;
    }

    public void TweenAlphaEnd()
    {
        switch (_TweenBlind.direction)
        {
            case AnimationOrTween.Direction.Forward:
                break;
            case AnimationOrTween.Direction.Reverse:
                // Only the reverse finish loads a scene, so SetNextScene must be called before the
                // blind tween plays back.
                SystemMgr.Instance.MoveScene(_NextScene, false);
                break;
        }
    }
}
