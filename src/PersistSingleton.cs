/*
 * A singleton whose object outlives scene loads.
 */
using UnityEngine;

public class PersistSingleton<T> : SingleTon<T> where T : MonoBehaviour
{
    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }
}
