// Stand-in for UnityEngine.Camera (a perspective camera, plain maths), Ray, RaycastHit, Collider and
// Physics (no physics world: a collider stands for its object's body, a sphere of half a unit around
// its position, and a cast hits the active ones it passes through).
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float FieldOfView = 60f;
        public int cullingMask { get; set; } = -1;

        // the enabled camera tagged MainCamera; a scene always holds one, so a placeholder is made if none
        public static Camera main
        {
            get
            {
                Camera cam = Runtime.LiveComponents().OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.tag == "MainCamera");
                if (cam != null) return cam;
                var go = new GameObject("Main Camera") { tag = "MainCamera" };
                go.m_Placeholder = true;
                return go.AddComponent<Camera>();
            }
        }

        float TanHalf { get { return Mathf.Sin(FieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(FieldOfView * 0.5f * Mathf.Deg2Rad); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        // camera-space direction through a screen pixel, at depth 1
        Vector3 Direction(Vector3 p)
        {
            float nx = p.x / Screen.width * 2f - 1f, ny = p.y / Screen.height * 2f - 1f;
            return new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1f);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(transform.position, transform.rotation * Direction(position));
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + transform.rotation * (Direction(position) * position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (v.z == 0f) return new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            float nx = v.x / (v.z * TanHalf * Aspect), ny = v.y / (v.z * TanHalf);
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, v.z);
        }
    }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public float distance { get; set; }
    }

    public class Collider : Component { }

    public static class Physics
    {
        const float BodyRadius = 0.5f;

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            return Runtime.LiveComponents().OfType<Collider>().Where(c => c.gameObject.activeInHierarchy).Select(c =>
            {
                Vector3 to = c.transform.position - ray.origin;
                float along = to.x * ray.direction.x + to.y * ray.direction.y + to.z * ray.direction.z;
                bool hit = along >= 0f && along <= maxDistance && (to - ray.direction * along).magnitude <= BodyRadius;
                return new RaycastHit { collider = hit ? c : null, distance = along };
            }).Where(h => h.collider != null).ToArray();
        }
    }
}
