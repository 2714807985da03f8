/*
 * Shows a floating damage number. Set shows the text and restarts the position and alpha tweens
 * from the start, and while enabled Update turns the label toward the camera. When the position
 * tween finishes forward, TweenEnd hands the object back to EffectMgr's damage pool.
 */
using UnityEngine;

public class DamageEffect : MonoBehaviour {
    public UILabel _Label;
    public TweenPosition _TweenPosition;
    public TweenAlpha _TweenAlpha;

    bool _Enable;

    void Awake()
    {
        // Registered once in Awake, so every pooled reuse through Set keeps the same handler.
        EventDelegate.Add(_TweenPosition.onFinished, new EventDelegate(TweenEnd));
    }

    void Update()
    {
        if (_Enable)
        {
            _Label.transform.LookAt(CameraMgr.Instance.transform);
        }
    }

    public void TweenEnd()
    {
        switch (_TweenPosition.direction)
        {
            case AnimationOrTween.Direction.Forward:
                // Clearing the flag first stops the billboard update before the object goes back
                // to the pool.
                _Enable = false;
                EffectMgr.Instance.RemoveDamageEffect(this);
                break;
            case AnimationOrTween.Direction.Reverse:
                break;
        }
    }

    public void Set(string _Text)
    {
        _Enable = true;
        _Label.text = _Text;
        _TweenPosition.ResetToBeginning();
        _TweenPosition.PlayForward();

        _TweenAlpha.ResetToBeginning();
        _TweenAlpha.PlayForward();
    }
}
