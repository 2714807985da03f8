// Stand-in for UnityEngine.MonoBehaviour: the base of the game's scripts, with Invoke and coroutines.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        public void Invoke(string methodName, float time) { Runtime.AddInvoke(this, methodName, time); }
        public void CancelInvoke(string methodName) { Runtime.CancelInvoke(this, methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object r = Runtime.Invoke(this, methodName, value, true, out bool found);
            if (!found) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return r is IEnumerator e ? Runtime.StartCoroutine(this, e, methodName) : null;
        }
        public void StopCoroutine(string methodName) { Runtime.StopCoroutines(this, c => c.m_Name == methodName); }
        public void StopCoroutine(IEnumerator routine) { Runtime.StopCoroutines(this, c => c.m_Routine == routine); }
        public void StopCoroutine(Coroutine routine) { Runtime.StopCoroutines(this, c => c == routine); }
        public void StopAllCoroutines() { Runtime.StopCoroutines(this, c => true); }
    }
}
