/*
 * Base of the game's managers: one component of type T, reached through Instance. Awake records
 * the instance. When code asks for it and none exists, as the scene would have held it, a
 * GameObject named after T is made and given the component.
 */
using UnityEngine;

public class SingleTon<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_Instance = null;

    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so a scene change makes a new one.
            if (m_Instance == null)
                m_Instance = new GameObject(typeof(T).Name).AddComponent<T>();

            return m_Instance;
        }
    }

    protected virtual void Awake()
    {
        m_Instance = this as T;
    }
}
