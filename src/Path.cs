/*
 * Scene component holding a list of waypoints. On Start it registers with PathMgr according to
 * _PathType: the start and idle types pass only the first point, so they need at least one entry,
 * while the path types register the whole component.
 */
using System.Collections.Generic;
using UnityEngine;

public class Path : MonoBehaviour
{
    public enum PathType
    {
        CharStart,
        CharPath,
        MobStart,
        MobPath,
        CharIdle,
        MobIdle,
    }
	public List<Vector3> _Path = new List<Vector3>();
    public PathType _PathType;

	void Start()
	{
		switch (_PathType)
		{
			case PathType.CharStart: SingleTon<PathMgr>.Instance.SetCharStart(_Path[0]); break;
			case PathType.MobStart: SingleTon<PathMgr>.Instance.SetMobStart(_Path[0]); break;
            case PathType.CharPath: SingleTon<PathMgr>.Instance.SetCharPath(this); break;
			case PathType.MobPath: SingleTon<PathMgr>.Instance.SetMobPath(this); break;
			case PathType.CharIdle: SingleTon<PathMgr>.Instance.SetCharIdle(_Path[0]); break;
			case PathType.MobIdle: SingleTon<PathMgr>.Instance.SetMobIdle(_Path[0]); break;
		}
	}
}
