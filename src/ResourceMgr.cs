/*
 * Caches loaded prefabs and textures by key so that Resources.Load runs once per asset. Prefabs
 * are stored as loaded assets and each GetPrefab call returns a new instance, while GetTexture
 * returns the shared cached texture. The numbered overloads build both the path and the key from
 * type and number; the named overloads key by name alone.
 */
using System.Collections.Generic;
using CyraLio;
using UnityEngine;

public class ResourceMgr : SingleTon<ResourceMgr>
{
    // Resources.Load는 비용이 비싸다. 월드보스 애니메이션 끊기는거 때문에 로드 개선
    private Dictionary<string, GameObject> _Prefab = new Dictionary<string, GameObject>();
    private Dictionary<string, Texture2D> _Textures = new Dictionary<string, Texture2D>();

    public GameObject GetPrefab(string _Type, int _Num)
    {
        // The key is the type joined with the number, so GetPrefab("Char", 3) loads
        // Prefabs/Char/Char3 under the key Char3. A failed load is logged and cached as null, so
        // later calls do not retry it.
        if (!_Prefab.ContainsKey(_Type + _Num))
        {
            GameObject obj = Resources.Load("Prefabs/" + _Type + "/" + _Type + _Num) as GameObject;
            if( obj == null)
            {
                Debug.LogError("file not found Prefabs/" + _Type + "/" + _Type + _Num);
            }
            _Prefab.Add(_Type + _Num, obj);
        }

        if (!_Prefab.ContainsKey(_Type + _Num))
        {
            string szmsg = string.Format("{0} {1}", _Type, _Num);
            Debug.LogError(szmsg);
        }

        return GameObject.Instantiate(_Prefab[_Type + _Num]);
    }

    public Texture2D GetTexture(string _Type, int _Num)
    {
        // Same key scheme under Textures/; a missing file is cached as null and returned as null.
        if (!_Textures.ContainsKey(_Type + _Num))
        {
            _Textures.Add(_Type + _Num, Resources.Load("Textures/" + _Type + "/" + _Type + _Num) as Texture2D);
        }


        return _Textures[_Type + _Num];
    }

    public Texture2D GetTexture(string szdir, string szname)
    {
        // Keyed by szname alone, so the directory matters only on the first load of a name. The
        // two texture overloads share one dictionary, so the name Item5 matches the numbered key
        // for type Item and number 5.
        if (!_Textures.ContainsKey(szname))
        {
            _Textures.Add(szname, Resources.Load("Textures/" + szdir + "/" + szname) as Texture2D);
        }

        return _Textures[szname];
    }

    public GameObject GetPrefab(string szdir, string szname)
    {
        // Uses the same name-only key as the named GetTexture and returns a new instance of the
        // cached prefab.
        if (!_Prefab.ContainsKey(szname))
        {
            _Prefab.Add(szname, Resources.Load("Prefabs/" + szdir + "/" + szname) as GameObject);
        }

        return GameObject.Instantiate(_Prefab[szname]);
    }
}
