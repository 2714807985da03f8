/*
 * Pools three kinds of effect objects. Effect and HitEffect keep a list pair per prefab number (0
 * to 24), and DamageEffect keeps one pair. Create takes the first idle instance, or instantiates
 * the prefab under this manager when none is idle. It then places and activates it, calls Set, and
 * moves it to the enabled list. Remove deactivates the object and moves it back. Start must run
 * before any Create, because the array slots hold no lists until then.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectMgr : SingleTon<EffectMgr> {
    /// <summary>
    /// Prefab numbers passed to the Effect and HitEffect methods must be 0 to 24, or array indexing
    /// throws.
    /// </summary>
    const int EFFECTMAXNUM = 25;
    List<Effect>[] _EnabledEffect = new List<Effect>[EFFECTMAXNUM];
    List<Effect>[] _DisabledEffect = new List<Effect>[EFFECTMAXNUM];

    List<HitEffect>[] _EnabledHitEffect = new List<HitEffect>[EFFECTMAXNUM];
    List<HitEffect>[] _DisabledHitEffect = new List<HitEffect>[EFFECTMAXNUM];

    List<DamageEffect> _EnabledDamageEffect = new List<DamageEffect>();
    List<DamageEffect> _DisabledDamageEffect = new List<DamageEffect>();

    void Start()
    {
        for (int i = 0; i < _EnabledEffect.Length; ++i)
        {
            _EnabledEffect[i] = new List<Effect>();
            _DisabledEffect[i] = new List<Effect>();
        }

        for (int i = 0; i < _EnabledHitEffect.Length; ++i)
        {
            _EnabledHitEffect[i] = new List<HitEffect>();
            _DisabledHitEffect[i] = new List<HitEffect>();
        }
    }

    public void CreateEffect(Transform _Target, int _Num)
    {
        if (_Target == null) return;

        // A new instance is made only when the idle list is empty, so each pool grows to the most
        // effects live at once.
        if (_DisabledEffect[_Num].Count == 0)
        {
            GameObject E = ResourceMgr.Instance.GetPrefab("Effect", _Num);
            E.transform.parent = transform;
            E.transform.localScale = Vector3.one;

            _DisabledEffect[_Num].Add(E.GetComponent<Effect>());
        }

        // The first idle instance is always the one reused.
        _DisabledEffect[_Num][0].transform.position = _Target.position;
        _DisabledEffect[_Num][0].gameObject.SetActive(true);
        // The target is passed as parent, so directional effects take the target's forward.
        _DisabledEffect[_Num][0].Set(_Num, _Target); 

        _EnabledEffect[_Num].Add(_DisabledEffect[_Num][0]);

        _DisabledEffect[_Num].RemoveAt(0);
    }

    public void RemoveEffect(Effect _Effect, int _Num)
    {
        _Effect.gameObject.SetActive(false);

        // Enabled and idle lists swap by reference, so each instance sits in exactly one of them.
        _EnabledEffect[_Num].Remove(_Effect);
        _DisabledEffect[_Num].Add(_Effect);
    }

    public void CreateHitEffect(Transform _Target, int _Num)
    {
        if (_DisabledHitEffect[_Num].Count == 0)
        {
            GameObject E = ResourceMgr.Instance.GetPrefab("HitEffect", _Num);
            E.transform.parent = transform;
            E.transform.localScale = Vector3.one;

            _DisabledHitEffect[_Num].Add(E.GetComponent<HitEffect>());
        }

        // Spawns at a random offset up to 0.25 sideways and 1 to 1.5 above the target. Because
        // 1.5f is a float, Random.Range uses its float overload here.
        _DisabledHitEffect[_Num][0].transform.position = _Target.position + new Vector3(Random.Range(-0.25f, 0.25f), Random.Range(1, 1.5f), Random.Range(-0.25f, 0.25f)); 
        _DisabledHitEffect[_Num][0].gameObject.SetActive(true);
        _DisabledHitEffect[_Num][0].Set(_Num);

        _EnabledHitEffect[_Num].Add(_DisabledHitEffect[_Num][0]);

        _DisabledHitEffect[_Num].RemoveAt(0);
    }

    public void RemoveHitEffect(HitEffect _HitEffect, int _Num)
    {
        _HitEffect.gameObject.SetActive(false);

        _EnabledHitEffect[_Num].Remove(_HitEffect);
        _DisabledHitEffect[_Num].Add(_HitEffect);
    }

    /// <summary>
    /// Damage text always uses DamageEffect prefab 0 and shares one pool.
    /// </summary>
    public void CreateDamageEffect(Transform _Target, string _Text)
    {
        if (_DisabledDamageEffect.Count == 0)
        {
            GameObject E = ResourceMgr.Instance.GetPrefab("DamageEffect", 0);
            E.transform.parent = transform;
            E.transform.localScale = Vector3.one;

            _DisabledDamageEffect.Add(E.GetComponent<DamageEffect>());
        }
        _DisabledDamageEffect[0].transform.position = _Target.position + new Vector3(Random.Range(-0.25f, 0.25f), Random.Range(1, 1.5f), Random.Range(-0.25f, 0.25f));
        _DisabledDamageEffect[0].gameObject.SetActive(true);
        _DisabledDamageEffect[0].Set(_Text);

        _EnabledDamageEffect.Add(_DisabledDamageEffect[0]);

        _DisabledDamageEffect.RemoveAt(0);
    }

    public void RemoveDamageEffect(DamageEffect _DamageEffect)
    {
        _DamageEffect.gameObject.SetActive(false);

        _EnabledDamageEffect.Remove(_DamageEffect);
        _DisabledDamageEffect.Add(_DamageEffect);
    }
}
