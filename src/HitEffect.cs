/*
 * A pooled hit particle. Set records its pool number and plays the particles, and Update returns
 * it to EffectMgr.RemoveHitEffect once they stop.
 */
using UnityEngine;

public class HitEffect : MonoBehaviour
{
    public ParticleSystem _ParticleSystem;

    int _Num;
    bool _Enable;

    void Update()
    {
        if (_Enable)
        {
            if (_ParticleSystem != null)
            {
                if (_ParticleSystem.isStopped)
                {
                    // Cleared first, so each playback returns to the pool only once.
                    _Enable = false;
                    EffectMgr.Instance.RemoveHitEffect(this, _Num);
                }
            }
        }
    }

    public void Set(int _Num, string _Text = "")
    {
        this._Num = _Num;
        _Enable = true;
        _ParticleSystem.Play();
    }
}
