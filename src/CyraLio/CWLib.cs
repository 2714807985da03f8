/*
 * Static helpers: number conversion of table cells and server values (empty, missing or "null"
 * text gives -1, text that is not a number gives 0), a search for a child object by name at any
 * depth, a layer setter for a whole object tree, and a timer that runs a callback after some
 * seconds through a CWCloseEvent object destroyed at that time.
 */
using UnityEngine;
using System;
using System.Globalization;

namespace CyraLio
{
    public class CWLib
    {
        public static int ConvertInt(string szValues)
        {
            if (IsEmpty(szValues))
                return -1;

            int result = 0;
            try { result = Convert.ToInt32(szValues); }
            catch (OverflowException) { }
            catch (FormatException) { }
            return result;
        }

        public static long ConvertLong(string szValues)
        {
            if (IsEmpty(szValues))
                return -1;

            long result = 0;
            try { result = Convert.ToInt64(szValues); }
            catch (OverflowException) { }
            catch (FormatException) { }
            return result;
        }

        // Tables and the server write decimals with a point, whatever the machine's culture.
        public static float ConvertFloat(string szValues)
        {
            if (IsEmpty(szValues))
                return -1;

            float result = 0;
            try { result = Convert.ToSingle(szValues, CultureInfo.InvariantCulture); }
            catch (OverflowException) { }
            catch (FormatException) { }
            return result;
        }

        public static double ConvertDouble(string szValues)
        {
            if (IsEmpty(szValues))
                return -1;

            double result = 0;
            try { result = Convert.ToDouble(szValues, CultureInfo.InvariantCulture); }
            catch (OverflowException) { }
            catch (FormatException) { }
            return result;
        }

        static bool IsEmpty(string szValues)
        {
            return szValues == null || szValues.Length == 0 || szValues == "null";
        }

        /// <summary>
        /// The first object named szName below gRoot, at any depth, or null.
        /// </summary>
        public static GameObject FindChild(GameObject gRoot, string szName)
        {
            Transform tFind = FindChild(gRoot.transform, szName);
            // Transform.Find also takes a path such as "A/B".
            if (tFind == null)
                tFind = gRoot.transform.Find(szName);

            return tFind != null ? tFind.gameObject : null;
        }

        static Transform FindChild(Transform tParent, string szName)
        {
            foreach (Transform tChild in tParent)
            {
                if (tChild.name == szName)
                    return tChild;

                Transform tFind = FindChild(tChild, szName);
                if (tFind != null)
                    return tFind;
            }
            return null;
        }

        public static T FindChildT<T>(GameObject gRoot, string szName) where T : Component
        {
            GameObject gFind = FindChild(gRoot, szName);

            return gFind != null ? gFind.GetComponent<T>() : null;
        }

        public static void SetGameObjectLayer(GameObject gObject, int nLayer)
        {
            gObject.layer = nLayer;
            foreach (Transform tChild in gObject.transform)
                SetGameObjectLayer(tChild.gameObject, nLayer);
        }

        public static void TimerFuc(float fTime, CallBackCloseEvent kEvent)
        {
            GameObject gTimer = new GameObject("Timer");
            gTimer.AddComponent<CWCloseEvent>().CloseEvent = kEvent;
            UnityEngine.Object.Destroy(gTimer, fTime);
        }
    }
}
