// Stand-in for Unity (UnityEngine): colliders, rigidbodies (no dynamics), trigger messages
// between overlapping world bounds, and raycasts against boxes and mesh triangles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public Bounds bounds => Physics.WorldBounds(transform, LocalBounds());

        internal virtual Bounds LocalBounds() => new Bounds();
        internal virtual bool Raycast(Ray theRay, float fMaxDistance, out float fDistance, out Vector3 theNormal) { fDistance = 0f; theNormal = Vector3.zero; return false; }
        internal bool IsLive => !_bDestroyed && m_Enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        internal override Bounds LocalBounds() => new Bounds(m_Center, m_Size);

        // The ray in the box's own space against its slabs.
        internal override bool Raycast(Ray theRay, float fMaxDistance, out float fDistance, out Vector3 theNormal)
        {
            fDistance = 0f;
            theNormal = Vector3.zero;
            Matrix4x4 theToLocal = transform.worldToLocalMatrix;
            Vector3 o = theToLocal.MultiplyPoint3x4(theRay.origin), d = theToLocal.MultiplyVector(theRay.direction);
            Vector3 vMin = m_Center - m_Size * 0.5f, vMax = m_Center + m_Size * 0.5f;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int nAxis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < vMin[i] || o[i] > vMax[i]) return false; continue; }
                float t1 = (vMin[i] - o[i]) / d[i], t2 = (vMax[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tNear) { tNear = t1; nAxis = i; }
                tFar = Math.Min(tFar, t2);
                if (tNear > tFar) return false;
            }
            if (tFar < 0f || nAxis < 0) return false;
            Vector3 theLocalHit = o + d * Math.Max(tNear, 0f);
            Vector3 theWorldHit = transform.TransformPoint(theLocalHit);
            fDistance = Vector3.Distance(theRay.origin, theWorldHit);
            Vector3 n = Vector3.zero;
            n[nAxis] = d[nAxis] > 0 ? -1f : 1f;
            theNormal = transform.TransformDirection(n);
            return fDistance <= fMaxDistance;
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] private Mesh m_Mesh;
        private bool _bMeshSet;

        /// <summary>
        /// convex is only stored: raycasts and bounds use the mesh's own triangles either way,
        /// whereas Unity treats a convex mesh collider as its convex hull.
        /// </summary>
        public bool convex { get; set; }
        public Mesh sharedMesh { get => _bMeshSet || m_Mesh != null ? m_Mesh : GetComponent<MeshFilter>()?.sharedMesh; set { m_Mesh = value; _bMeshSet = true; } }

        internal override Bounds LocalBounds() => sharedMesh == null ? new Bounds() : sharedMesh.bounds;

        // Each triangle in world space (both faces).
        internal override bool Raycast(Ray theRay, float fMaxDistance, out float fDistance, out Vector3 theNormal)
        {
            fDistance = float.MaxValue;
            theNormal = Vector3.zero;
            if (sharedMesh == null) return false;
            Vector3[] v = sharedMesh.vertices.Select(p => transform.TransformPoint(p)).ToArray();
            int[] t = sharedMesh.triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 a = v[t[i]], e1 = v[t[i + 1]] - a, e2 = v[t[i + 2]] - a;
                Vector3 p = Vector3.Cross(theRay.direction, e2);
                float fDet = Vector3.Dot(e1, p);
                // Triangles facing away from the ray are not skipped, so a ray from behind hits
                // too; Unity's queries by default report only the front faces of a mesh.
                if (Math.Abs(fDet) < 1e-9f) continue;
                Vector3 s = theRay.origin - a;
                float u = Vector3.Dot(s, p) / fDet;
                if (u < 0f || u > 1f) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(theRay.direction, q) / fDet;
                if (w < 0f || u + w > 1f) continue;
                float fT = Vector3.Dot(e2, q) / fDet;
                if (fT >= 0f && fT < fDistance) { fDistance = fT; theNormal = Vector3.Cross(e1, e2).normalized; }
            }
            return fDistance <= fMaxDistance;
        }
    }

    /// <summary>
    /// This stub's Rigidbody only holds isKinematic and useGravity: nothing moves or falls, unlike
    /// Unity, which simulates the body each fixed step.
    /// </summary>
    public class Rigidbody : Component
    {
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private bool m_UseGravity = true;
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> _thePairs = new HashSet<(Collider, Collider)>();

        internal static Bounds WorldBounds(Transform t, Bounds theLocal)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 c = theLocal.center, e = theLocal.extents;
            Bounds b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }

        private static IEnumerable<Collider> LiveColliders() =>
            World.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.IsLive);

        // One fixed step: an overlapping pair where one is a trigger and one side has a rigidbody
        // gets OnTriggerEnter, then OnTriggerStay each step, then OnTriggerExit.
        internal static void Simulate()
        {
            List<Collider> theColliders = LiveColliders().ToList();
            HashSet<(Collider, Collider)> theNow = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < theColliders.Count; i++)
                for (int j = i + 1; j < theColliders.Count; j++)
                {
                    Collider a = theColliders[i], b = theColliders[j];
                    // Pairs with no trigger are skipped and no OnCollision messages are ever sent,
                    // unlike Unity; the overlap below is tested on axis-aligned world bounds
                    // rather than on the colliders' real shapes.
                    if (!(a.isTrigger || b.isTrigger) || (a.attachedRigidbody == null && b.attachedRigidbody == null)) continue;
                    if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) continue;
                    if (a.bounds.Intersects(b.bounds)) theNow.Add((a, b));
                }
            foreach ((Collider a, Collider b) in _thePairs.Where(p => !theNow.Contains(p)).ToList())
                if (a.IsLive && b.IsLive) Notify(a, b, "OnTriggerExit");
            foreach ((Collider a, Collider b) in theNow.ToList())
                Notify(a, b, _thePairs.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter");
            _thePairs = theNow;
        }

        private static void Notify(Collider a, Collider b, string sMessage)
        {
            if (!a.IsLive || !b.IsLive) return;
            World.SendToScripts(a.gameObject, sMessage, b);
            if (!a.IsLive || !b.IsLive) return;
            World.SendToScripts(b.gameObject, sMessage, a);
        }


        // Triggers are hit too; the nearest hit comes first.
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = -5)
        {
            Ray ray = new Ray(origin, direction);
            List<RaycastHit> theHits = new List<RaycastHit>();
            foreach (Collider c in LiveColliders().Where(c => ((1 << c.gameObject.layer) & layerMask) != 0))
                if (c.Raycast(ray, maxDistance, out float fDistance, out Vector3 theNormal))
                    theHits.Add(new RaycastHit { collider = c, distance = fDistance, point = ray.GetPoint(fDistance), normal = theNormal });
            int n = 0;
            // Unity gives no set order for these results; code that reads results[0] as the
            // nearest hit works here but may not there.
            foreach (RaycastHit h in theHits.OrderBy(h => h.distance).Take(results.Length)) results[n++] = h;
            return n;
        }
    }
}
