/*
 * A pooled particle effect. Set stores its pool number, can align it to the parent's forward,
 * plays the particles and sets any child audio volume from the FX setting. Once the particles
 * stop, Update returns it to EffectMgr.RemoveEffect under the same number.
 */
using UnityEngine;

public class Effect : MonoBehaviour
{
    public bool Direction;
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
                    EffectMgr.Instance.RemoveEffect(this, _Num);
                }
            }
        }
    }

    public void Set(int _Num, Transform tParent = null)
    {
        this._Num = _Num;
        _Enable = true;
        // Only effects marked with Direction take the target's facing.
        if (Direction && tParent)
        {
            transform.forward = tParent.forward;
        }

        _ParticleSystem.Play();
       
        AudioSource _AudioSource = transform.GetComponentInChildren<AudioSource>();
        if (_AudioSource != null)
        {
            _AudioSource.volume = SingleTon<PrefsMgr>.Instance.GetFX();
        }
    }
}
