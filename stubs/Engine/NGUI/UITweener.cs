// Stand-in for NGUI's tweens: UITweener (base), TweenAlpha, TweenPosition, TweenRotation and
// AnimationOrTween.Direction. A playing tween is an enabled component: each frame (real time, as
// NGUI's default ignoreTimeScale) it moves its factor toward the end it plays to, applies it, and
// on arrival disables itself and runs its onFinished delegates. A tween waits idle (disabled)
// until the game plays it.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
    public enum Direction
    {
        Reverse = -1,
        Forward = 1,
    }
}

public abstract class UITweener : MonoBehaviour
{
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    float mSign = 1f;
    bool mStarted;
    float mWait;

    // Forward or Reverse: the way it last played.
    public AnimationOrTween.Direction direction
    {
        get { return mSign < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; }
    }

    // Idle until played (set before the component is on an object, so no OnDisable runs).
    protected UITweener()
    {
        enabled = false;
    }

    public void PlayForward() { Play(true); }

    public void PlayReverse() { Play(false); }

    public void Play(bool forward)
    {
        mSign = forward ? 1f : -1f;
        enabled = true;
    }

    // Puts the tween back at the start of the way it plays (0 forward, 1 reverse).
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mSign < 0f ? 1f : 0f;
        OnUpdate(mFactor);
    }

    protected void Update()
    {
        float dt = Time.unscaledDeltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mWait = delay;
        }
        if (mWait > 0f)
        {
            mWait -= dt;
            return;
        }

        mFactor += duration > 0f ? mSign * dt / duration : mSign;
        bool done = mFactor >= 1f || mFactor <= 0f;
        mFactor = Mathf.Clamp(mFactor, 0f, 1f);
        OnUpdate(mFactor);
        if (done)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    // Applies the tween at a factor from 0 (from) to 1 (to).
    protected abstract void OnUpdate(float factor);

    protected static Vector3 Lerp(Vector3 a, Vector3 b, float f)
    {
        return new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        // GetComponents: a placeholder object would create a missing GetComponent target.
        foreach (UIRect rect in GetComponents<UIRect>())
            rect.alpha = from + (to - from) * factor;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = Lerp(from, to, factor);
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localRotation = Quaternion.Euler(Lerp(from, to, factor));
    }
}
