// Stand-in for the Unity engine's physics and camera (UnityEngine.dll of Unity 4), plain and 2D:
// box colliders in x and y (z only gives a ray's distance), RaycastAll along z, OnTriggerEnter when
// two enabled colliders start to overlap, and an orthographic camera that renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool isTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        /// <summary>The box in world space: centre and size scaled by the transform.</summary>
        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                var s = Vector3.Scale(scale, m_Size);
                return new Bounds(transform.position + Vector3.Scale(scale, m_Center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> s_overlapping = new HashSet<(Collider, Collider)>();

        static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (var go in EngineHost.Objects)
            {
                if (go.activeInHierarchy)
                {
                    list.AddRange(go.GetComponents<Collider>());
                }
            }
            return list.FindAll(c => c.enabled);
        }

        /// <summary>The enabled colliders of active objects under the ray (cast along z), nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in LiveColliders())
            {
                var b = c.bounds;
                if (ray.origin.x >= b.min.x && ray.origin.x <= b.max.x && ray.origin.y >= b.min.y && ray.origin.y <= b.max.y)
                {
                    float distance = b.min.z - ray.origin.z;
                    hits.Add(new RaycastHit { collider = c, distance = distance, point = new Vector3(ray.origin.x, ray.origin.y, b.min.z) });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;
        }

        /// <summary>Sends OnTriggerEnter(other) to both objects of each pair of colliders that began to overlap.</summary>
        internal static void CheckTriggers()
        {
            var colliders = LiveColliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; ++i)
            {
                for (int j = i + 1; j < colliders.Count; ++j)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    if (a.gameObject != b.gameObject && Overlap(a.bounds, b.bounds))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var pair in now)
            {
                if (!s_overlapping.Contains(pair))
                {
                    var (a, b) = pair;
                    EngineHost.Guarded(() => a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver));
                    EngineHost.Guarded(() => b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver));
                }
            }
            s_overlapping = now;
        }

        internal static void Reset() { s_overlapping.Clear(); }
    }

    public sealed class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled)
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        /// <summary>Orthographic: the screen's centre is the camera's position, its height 2 × orthographicSize; z is the distance from the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            var p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * unitsPerPixel, p.y + (position.y - Screen.height / 2f) * unitsPerPixel, p.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), Vector3.forward);
        }

        /// <summary>Draws nothing: the stand-in has no renderer.</summary>
        public void Render() { }
    }
}
