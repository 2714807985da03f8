/*
 * Supplies small helpers: a component that runs a callback when its object is destroyed, and math
 * for 2D interface coordinates and directions. The coordinate helpers map between screen pixels
 * and a 1280x720 design space whose origin is at the centre. The direction helpers build and read
 * yaw and pitch angles on the XZ plane.
 */
using UnityEngine;
using System;

namespace CyraLio
{
    public class CWCloseEvent : MonoBehaviour
    {
        public CallBackCloseEvent CloseEvent = null;

        void OnDestroy()
        {
            // Runs during Unity's destroy phase, including scene unloads, and only when a callback
            // has been assigned.
            if (CloseEvent != null) { CloseEvent(); }
        }
    }

    public class CWMath
    {
        public static Vector3 ConvertMousePos(GameObject gObject)
        {
            return ConvertMousePos(gObject.transform.localPosition);
        }

        /// <summary>
        /// Shifts a centre-origin 1280x720 position to the corner origin and then scales it to
        /// pixels. On a 1920x1080 screen, (0,0) becomes (960,540). The z value stays 0.
        /// </summary>
        public static Vector3 ConvertMousePos(Vector3 vPos)
        {
            Vector3 v3Ret = new Vector3();

            float _fWRatio = (float)Screen.width / 1280.0f;
            float _fHRatio = (float)Screen.height / 720.0f;

            v3Ret.x = vPos.x + 640.0f;
            v3Ret.y = vPos.y + 360.0f;

            v3Ret.x *= _fWRatio;
            v3Ret.y *= _fHRatio;

            return v3Ret;
        }

        /// <summary>
        /// This is the inverse of ConvertMousePos. On a 1920x1080 screen, the pixel (960,540) maps
        /// back to (0,0).
        /// </summary>
        public static Vector3 ConvertByMousePos(Vector3 vMousePos)
        {
            Vector3 v3Ret = new Vector3();

            float _fWRatio = 1280.0f / (float)Screen.width;
            float _fHRatio = 720.0f / (float)Screen.height;

            vMousePos.x *= _fWRatio;
            vMousePos.y *= _fHRatio;

            v3Ret.x = vMousePos.x - 640.0f;
            v3Ret.y = vMousePos.y - 360.0f;

            return v3Ret;
        }

        public static float VectorDistSQ(Vector3 v1, Vector3 v2)
        {
            // Squared distance on the XZ plane only. Height is ignored and no square root is
            // taken.
            return ((v1.x - v2.x) * (v1.x - v2.x)) + ((v1.z - v2.z) * (v1.z - v2.z));
        }

        // 특정예에 관한 각도
        public static Vector3 CalYaw(float fYaw, Vector3 vForward)
        {
            Quaternion _qRot = Quaternion.Euler(new Vector3(0.0f, fYaw, 0.0f));

            return (_qRot * vForward);
        }

        // 한방향 벡터를 기준으로 예와 피치/////////////////////////////////////////////////////////
        public static Vector3 CalPitch(float fPitch)
        {
            Quaternion qRot = Quaternion.Euler(new Vector3(fPitch, 0.0f, 0.0f));

            return (qRot * Vector3.forward);
        }

        public static Vector3 CalAngle(float fYaw, float fPitch, Vector3 vForward)
        {
            // The pitched forward vector and the yawed vector are added and then normalized. This
            // blends the two directions rather than composing the rotations.
            Vector3 v = CalPitch(fPitch) + CalYaw(fYaw, vForward);
            v.Normalize();

            return v;
        }

        // 방향벡터로부터 오일러 크기//////////////////////////////////////////////////////////////
        public static float CalRadian_Yaw(Vector3 vDir)
        {
            // Returns degrees clockwise from +Z toward +X, in the range [0,360). For example,
            // (1,0,0) gives 90, (0,0,-1) gives 180 and (-1,0,0) gives 270.
            float rad = 0.0f;
            if (vDir.x > 0.0f)
                rad = -Mathf.Atan(vDir.z / vDir.x) + (float)Math.PI / 2.0f;
            else
                if (vDir.x == 0.0f)
                {
                    if (vDir.z > 0.0f)
                        rad = 0.0f;
                    else
                        rad = (float)Math.PI;
                }
                else
                {
                    rad = -Mathf.Atan(vDir.z / vDir.x) - (float)Math.PI / 2.0f;
                }

            // Adding 360 before the modulo turns negative angles into positive ones, so -90
            // becomes 270.
            return (360f + (rad * Mathf.Rad2Deg)) % 360f;
        }
    }
} // namespace CyraLio
