/*
 * Singleton store for the start points, idle points and paths that Path components register.
 * Character paths are handed out without repeats through the index pool m_TempPath, which
 * ResetData refills with every registered path. Mob paths are removed from their list when drawn.
 * Example: with three character paths the pool is [0,1,2]; drawing 1 leaves [0,2].
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PathMgr : SingleTon<PathMgr>
{
	private Vector3 _CharStart;
	private Vector3 _MobStart;
	private Vector3 _CharIdle;
	private Vector3 _MobIdle;

	private List<Path> _CharPath = new List<Path>();
	private List<Path> _MobPath = new List<Path>();

    private List<int> m_TempPath= new List<int>();

	public void SetCharStart(Vector3 _Start) { _CharStart = _Start; }
	public Vector3 GetCharStart() { return _CharStart; }
	public void SetMobStart(Vector3 _Start) { _MobStart = _Start; }
	public Vector3 GetMobStart() { return _MobStart; }

	public void SetCharIdle(Vector3 _Idle) { _CharIdle = _Idle; }
	public Vector3 GetCharIdle() { return _CharIdle; }
	public void SetMobIdle(Vector3 _Idle) { _MobIdle = _Idle; }
	public Vector3 GetMobIdle() { return _MobIdle; }

	/// <summary>
	/// A newly registered path is added straight to the pool, so it can be drawn without a reset.
	/// </summary>
	public void SetCharPath(Path _Path) {
        m_TempPath.Add(_CharPath.Count);
		_CharPath.Add(_Path); }

    public void ResetData()
    {
        m_TempPath.Clear();
        for(int i = 0; i < _CharPath.Count; i++)
        {
            m_TempPath.Add(i);
        }
    }
	/// <summary>
	/// Random.Range(int, int) excludes its upper bound, so an empty pool gives 0, which is not
	/// below Count 0, and the method returns null. Remove works by value, which matches the drawn
	/// entry because pool values are unique.
	/// </summary>
	public Path GetCharPath()
	{
        int num = UnityEngine.Random.Range(0, m_TempPath.Count);
        if(num >= m_TempPath.Count)
        {
            return null;
        }
        int listnum  = m_TempPath[num];

        Path _Path = _CharPath[listnum];
        m_TempPath.Remove(listnum);
        return  _Path;
	}

	public void SetMobPath(Path _Path) { _MobPath.Add(_Path); }
	/// <summary>
	/// Draws a random mob path and removes it from the list itself, so each path is served once and
	/// an empty list yields null.
	/// </summary>
	public Path GetMobPath()
	{
        int num = UnityEngine.Random.Range(0,  _MobPath.Count);
        if(num >= _MobPath.Count)
        {
            return null;
        }
        Path _Path = _MobPath[num];
        _MobPath.RemoveAt(num);
        return _Path;
	}
}
