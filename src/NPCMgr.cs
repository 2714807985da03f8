/*
 * Singleton registry of characters and mobs. Each side has two lists: _CharList/_MobList keep
 * registration order, so the index returned by SetCharList/SetMobList stays a stable slot.
 * _CharNPC/_MobNPC hold the live members that Remove* shrinks and that random selection, range
 * queries and enemy searches use. FindEnemy and FindEnemyChar pick uniformly among members that
 * are attackable.
 */
using System.Collections.Generic;
using CyraLio;
using UnityEngine;

public class NPCMgr : SingleTon<NPCMgr>
{
	// Character
	private List<NPC> _CharList = new List<NPC>();
    private List<NPC> _MobList = new List<NPC>();

    /// <summary>
    /// Maps a prefab number to its slot. If none matches it asserts and returns -1.
    /// </summary>
    public int ConvertChartoUI(int num)
    {
        for(int i = 0; i < _CharList.Count; i++)
        {
            if(_CharList[i]._PrefabNum == num)
            {
                return _CharList[i]._ListNum;
            }
        }
        Debug.Assert(false);
        return -1;
    }
    public int GetCharListCnt()
    {
        return _CharList.Count;
    }
    public int GetMobListCnt()
    {
        return _MobList.Count;
    }
	/// <summary>
	/// The duplicate check is done against the live list. A repeat returns its existing slot index;
	/// a new NPC is appended to both lists and gets index Count - 1.
	/// </summary>
	public int SetCharList(NPC _NPC)
	{
        foreach (var kChar in _CharNPC)
        {
            if(kChar == _NPC)
            {
                Debug.Log("중복 ");
                return _CharList.IndexOf(_NPC);
            }
        }
        _CharList.Add(_NPC);
        _CharNPC.Add(_NPC);
		return _CharList.Count - 1;
	}
	/// <summary>
	/// -1 stands for no slot, and indexes past the end give null.
	/// </summary>
	public NPC GetCharList(int _Num)
	{
        if(_Num == -1)
        {
            return null;
        }
        if (_Num >= _CharList.Count) return null;
		return _CharList[_Num];
	}
    public NPC GetMobList(int _Num)
    {
        if (_Num == -1)
        {
            return null;
        }
        if (_Num >= _MobList.Count) return null;
        return _MobList[_Num];
    }
    /// <summary>
    /// Appends without a duplicate check, so registering twice yields two slots.
    /// </summary>
    public int SetMobList(NPC _NPC)
    {
        _MobList.Add(_NPC);
        _MobNPC.Add(_NPC);
        return _MobList.Count - 1;
    }

	// character NPC
	private List<NPC> _CharNPC = new List<NPC>();
	public int GetCharNPCCnt()
	{
		return _CharNPC.Count;
	}
	public NPC GetCharNPC()
	{
		if (_CharNPC.Count > 0) return _CharNPC[Random.Range(0, _CharNPC.Count)];
		return null;
	}

	public NPC FindCharNPC(int _Num)
	{
		foreach (NPC _Char in _CharNPC)
		{
			if (_Char._PrefabNum == _Num) return _Char;
		}
		return null;
	}

	public NPC GetCharNPC(int _Num)
	{
		return _CharNPC[_Num];
	}

	/// <summary>
	/// Uses local positions, and includes the centre itself when it is one of the characters
	/// (distance 0).
	/// </summary>
	public List<NPC> GetRangeCharNPC(NPC _Center, float _DamageRange)
	{
		if (_Center == null) return null;
		return _CharNPC.FindAll(_Char => Vector3.Distance(_Char.transform.localPosition, _Center.transform.localPosition) <= _DamageRange);
	}
    
    /// <summary>
    /// Refills PathMgr's character path pool, destroys every live character object and empties both
    /// character lists.
    /// </summary>
    public void ClearChar()
    {
        SingleTon<PathMgr>.Instance.ResetData();
        foreach (var kChar in _CharNPC)
        {
            Destroy(kChar.gameObject);
        }
        _CharNPC.Clear();
        _CharList.Clear();
    }
    public void RemoveCharNPC(NPC _Char)
    {
        _CharNPC.Remove(_Char);
    }

	// mob NPC
	private List<NPC> _MobNPC = new List<NPC>();
	public int GetMobNPCCnt()
	{
		return _MobNPC.Count;
	}
    //적 아무나 
    public NPC FindEnemy()
    {
        List<NPC> kTemplist = new List<NPC>();
        int nCnt = _MobNPC.Count;
        for (int i = 0; i < nCnt; ++i)
        {
            var kTemp = _MobNPC[i];
            
            if (kTemp)
            {
                if (kTemp.IsAttackAllow() == false)
                {
                    continue;
                }
                kTemplist.Add(kTemp);
            }
        }
        if(kTemplist.Count == 0)
        {
            return null;
        }
		return kTemplist[UnityEngine.Random.Range(0, kTemplist.Count)];
    }

    public NPC FindEnemyChar()
    {
        List<NPC> kTemplist = new List<NPC>();
        int nCnt = _CharNPC.Count;
        for (int i = 0; i < nCnt; ++i)
        {
             var kTemp = _CharNPC[i];
             
             if (kTemp)
             {
                 if (kTemp.IsAttackAllow() == false)
                 {
                     continue;
                 }
                 kTemplist.Add(kTemp);
             }
        }
        if(kTemplist.Count == 0)
        {
            return null;
        }
		return kTemplist[UnityEngine.Random.Range(0, kTemplist.Count)];
    }
	public NPC GetMobNPC()
	{
		if (_MobNPC.Count > 0) return _MobNPC[Random.Range(0, _MobNPC.Count)];
		return null;
	}

	/// <summary>
	/// Out-of-range indexes on either side give null.
	/// </summary>
	public NPC GetMobNPC(int _Num)
	{
		if (_Num >= _MobNPC.Count) return null;
        if (_Num < 0) return null;
		return _MobNPC[_Num];
	}

	public List<NPC> GetRangeMobNPC(NPC _Center, float _DamageRange)
	{
		if (_Center == null) return null;
		return _MobNPC.FindAll(_Mob => Vector3.Distance(_Mob.transform.localPosition, _Center.transform.localPosition) <= _DamageRange);
	}

    public void RemoveMobNPC(NPC _Mob)
    {
        _MobNPC.Remove(_Mob);
    }
}
