// Stand-in for the Unity engine (UnityEngine): colliders, Physics.Raycast against their world-space triangles, Rigidbody and the once-per-frame physics step.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true, m_IsTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        internal abstract bool LocalMesh(out Vector3[] verts, out int[] tris, out object key, out int version);

        // World-space triangles (9 floats each) in a uniform grid, rebuilt when the mesh or the transform changes.
        float[] m_tris; int m_count; Vector3 m_min, m_max, m_cs; int m_nx, m_ny, m_nz; int[] m_cellStart, m_cellTris;
        object m_key; int m_version; Vector3 m_o, m_ex, m_ey, m_ez;
        bool World()
        {
            if (!LocalMesh(out var verts, out var tris, out var key, out var version) || verts == null || tris == null) return false;
            Transform t = transform;
            Vector3 o = t.TransformPoint(Vector3.zero), ex = t.TransformPoint(Vector3.right) - o, ey = t.TransformPoint(Vector3.up) - o, ez = t.TransformPoint(Vector3.forward) - o;
            if (m_tris != null && ReferenceEquals(m_key, key) && m_version == version && m_o.Equals(o) && m_ex.Equals(ex) && m_ey.Equals(ey) && m_ez.Equals(ez)) return true;
            m_key = key; m_version = version; m_o = o; m_ex = ex; m_ey = ey; m_ez = ez;
            m_tris = new float[tris.Length / 3 * 9]; m_count = 0;
            m_min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue); m_max = -m_min;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                if (Math.Max(tris[i], Math.Max(tris[i + 1], tris[i + 2])) >= verts.Length || Math.Min(tris[i], Math.Min(tris[i + 1], tris[i + 2])) < 0) continue;
                for (int q = 0; q < 3; q++)
                {
                    Vector3 p = verts[tris[i + q]], w = o + ex * p.x + ey * p.y + ez * p.z;
                    int k = (m_count * 3 + q) * 3;
                    m_tris[k] = w.x; m_tris[k + 1] = w.y; m_tris[k + 2] = w.z;
                    m_min = Vector3.Min(m_min, w); m_max = Vector3.Max(m_max, w);
                }
                m_count++;
            }
            if (m_count == 0) return true;
            Vector3 size = m_max - m_min;
            float cell = (float)Math.Cbrt(Math.Max(size.x, 1e-3f) * Math.Max(size.y, 1e-3f) * Math.Max(size.z, 1e-3f) / Math.Max(1, m_count / 2));
            m_nx = Math.Clamp((int)Math.Ceiling(size.x / cell), 1, 64); m_ny = Math.Clamp((int)Math.Ceiling(size.y / cell), 1, 64); m_nz = Math.Clamp((int)Math.Ceiling(size.z / cell), 1, 64);
            m_cs = new Vector3(size.x > 0 ? size.x / m_nx : 1f, size.y > 0 ? size.y / m_ny : 1f, size.z > 0 ? size.z / m_nz : 1f);
            m_cellStart = new int[m_nx * m_ny * m_nz + 1];
            for (int pass = 0; pass < 2; pass++)
            {
                var fill = pass == 1 ? (int[])m_cellStart.Clone() : null;
                for (int i = 0; i < m_count; i++)
                {
                    int j = i * 9;
                    int x0 = Cell(Math.Min(m_tris[j], Math.Min(m_tris[j + 3], m_tris[j + 6])), 0), x1 = Cell(Math.Max(m_tris[j], Math.Max(m_tris[j + 3], m_tris[j + 6])), 0);
                    int y0 = Cell(Math.Min(m_tris[j + 1], Math.Min(m_tris[j + 4], m_tris[j + 7])), 1), y1 = Cell(Math.Max(m_tris[j + 1], Math.Max(m_tris[j + 4], m_tris[j + 7])), 1);
                    int z0 = Cell(Math.Min(m_tris[j + 2], Math.Min(m_tris[j + 5], m_tris[j + 8])), 2), z1 = Cell(Math.Max(m_tris[j + 2], Math.Max(m_tris[j + 5], m_tris[j + 8])), 2);
                    for (int x = x0; x <= x1; x++) for (int y = y0; y <= y1; y++) for (int z = z0; z <= z1; z++)
                        if (pass == 0) m_cellStart[(x * m_ny + y) * m_nz + z + 1]++; else m_cellTris[fill[(x * m_ny + y) * m_nz + z]++] = i;
                }
                if (pass == 0) { for (int c = 1; c < m_cellStart.Length; c++) m_cellStart[c] += m_cellStart[c - 1]; m_cellTris = new int[m_cellStart[m_cellStart.Length - 1]]; }
            }
            return true;
        }
        int Cell(float v, int axis) => Math.Clamp((int)((v - m_min[axis]) / m_cs[axis]), 0, (axis == 0 ? m_nx : axis == 1 ? m_ny : m_nz) - 1);

        // Nearer hit than hit.distance along a normalised ray: walks the grid cells (3D DDA), Möller–Trumbore on both faces.
        internal bool Cast(Vector3 origin, Vector3 dir, float maxDistance, ref RaycastHit hit)
        {
            float best = Math.Min(maxDistance, hit.distance);
            if (!World() || m_count == 0 || !RayBox(origin, dir, best, out float t0, out float t1)) return false;
            int bestTri = -1;
            Vector3 p = origin + dir * t0;
            int[] c = { Cell(p.x, 0), Cell(p.y, 1), Cell(p.z, 2) }, n = { m_nx, m_ny, m_nz }, step = new int[3];
            float[] tMax = new float[3], tDelta = new float[3];
            for (int a = 0; a < 3; a++)
            {
                step[a] = dir[a] > 0 ? 1 : -1;
                tDelta[a] = dir[a] != 0 ? m_cs[a] / Math.Abs(dir[a]) : float.PositiveInfinity;
                tMax[a] = dir[a] != 0 ? (m_min[a] + (c[a] + (dir[a] > 0 ? 1 : 0)) * m_cs[a] - origin[a]) / dir[a] : float.PositiveInfinity;
            }
            while (true)
            {
                int cell = (c[0] * m_ny + c[1]) * m_nz + c[2];
                for (int k = m_cellStart[cell]; k < m_cellStart[cell + 1]; k++) Triangle(m_cellTris[k], origin, dir, ref best, ref bestTri);
                int a = tMax[0] < tMax[1] ? (tMax[0] < tMax[2] ? 0 : 2) : (tMax[1] < tMax[2] ? 1 : 2);
                if (best <= tMax[a] || tMax[a] > t1) break;
                c[a] += step[a]; tMax[a] += tDelta[a];
                if (c[a] < 0 || c[a] >= n[a]) break;
            }
            if (bestTri < 0) return false;
            int j = bestTri * 9;
            Vector3 p0 = new Vector3(m_tris[j], m_tris[j + 1], m_tris[j + 2]);
            Vector3 nrm = Vector3.Cross(new Vector3(m_tris[j + 3], m_tris[j + 4], m_tris[j + 5]) - p0, new Vector3(m_tris[j + 6], m_tris[j + 7], m_tris[j + 8]) - p0).normalized;
            // triangleIndex is set for every collider here, including the twelve triangles of a
            // BoxCollider. Unity gives -1 for any hit on a collider that is not a MeshCollider.
            hit = new RaycastHit { point = origin + dir * best, normal = Vector3.Dot(nrm, dir) > 0 ? -nrm : nrm, distance = best, collider = this, triangleIndex = bestTri };
            return true;
        }
        void Triangle(int i, Vector3 o, Vector3 d, ref float best, ref int bestTri)
        {
            float[] v = m_tris; int j = i * 9;
            float e1x = v[j + 3] - v[j], e1y = v[j + 4] - v[j + 1], e1z = v[j + 5] - v[j + 2], e2x = v[j + 6] - v[j], e2y = v[j + 7] - v[j + 1], e2z = v[j + 8] - v[j + 2];
            float px = d.y * e2z - d.z * e2y, py = d.z * e2x - d.x * e2z, pz = d.x * e2y - d.y * e2x;
            float det = e1x * px + e1y * py + e1z * pz;
            // Both signs of det are kept, so back faces are hit too. A ray that starts inside a
            // box or a closed mesh therefore hits its far side from within. Unity reports no hit
            // for a collider the ray starts inside, and by default it ignores back faces of mesh
            // colliders.
            if (det > -1e-12f && det < 1e-12f) return;
            float inv = 1f / det, tx = o.x - v[j], ty = o.y - v[j + 1], tz = o.z - v[j + 2];
            float u = (tx * px + ty * py + tz * pz) * inv;
            if (u < -1e-6f || u > 1f + 1e-6f) return;
            float qx = ty * e1z - tz * e1y, qy = tz * e1x - tx * e1z, qz = tx * e1y - ty * e1x;
            float w = (d.x * qx + d.y * qy + d.z * qz) * inv;
            if (w < -1e-6f || u + w > 1f + 1e-6f) return;
            float t = (e2x * qx + e2y * qy + e2z * qz) * inv;
            if (t >= 0f && (t < best || (t == best && bestTri < 0))) { best = t; bestTri = i; }
        }
        bool RayBox(Vector3 o, Vector3 d, float maxDist, out float t0, out float t1)
        {
            t0 = 0f; t1 = maxDist;
            for (int i = 0; i < 3; i++)
            {
                float lo = m_min[i] - 1e-4f, hi = m_max[i] + 1e-4f;
                if (Math.Abs(d[i]) < 1e-12f) { if (o[i] < lo || o[i] > hi) return false; continue; }
                float a = (lo - o[i]) / d[i], b = (hi - o[i]) / d[i];
                t0 = Math.Max(t0, Math.Min(a, b)); t1 = Math.Min(t1, Math.Max(a, b));
                if (t0 > t1) return false;
            }
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;
        [SerializeField] bool m_Convex;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        /// <summary>
        /// convex is only stored here. Casts always use the mesh's own triangles, while Unity casts
        /// against a convex hull when convex is set.
        /// </summary>
        public bool convex { get => m_Convex; set => m_Convex = value; }
        internal override void OnAdded() => m_Mesh = GetComponent<MeshFilter>()?.sharedMesh;
        // The mesh is read live (Unity bakes it when sharedMesh is set).
        internal override bool LocalMesh(out Vector3[] verts, out int[] tris, out object key, out int version)
        {
            Mesh m = m_Mesh;
            verts = m?.m_vertices; tris = m?.m_triangles; key = m; version = m?.m_version ?? 0;
            return m != null;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center, m_Size = Vector3.one;
        static readonly int[] s_tris = { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 3, 7, 6, 3, 6, 2, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5 };
        Vector3[] m_verts = new Vector3[8]; int m_version;
        public Vector3 center { get => m_Center; set { m_Center = value; m_version++; } }
        public Vector3 size { get => m_Size; set { m_Size = value; m_version++; } }
        internal override bool LocalMesh(out Vector3[] verts, out int[] tris, out object key, out int version)
        {
            Vector3 h = m_Size * 0.5f;
            for (int i = 0; i < 8; i++) m_verts[i] = m_Center + new Vector3((i == 1 || i == 2 || i == 5 || i == 6) ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, i >= 4 ? h.z : -h.z);
            verts = m_verts; tris = s_tris; key = this; version = m_version;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int triangleIndex { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        /// <summary>
        /// Only the collider's own object is searched. Unity's RaycastHit.rigidbody also finds a
        /// Rigidbody on a parent object.
        /// </summary>
        public Rigidbody rigidbody => collider != null ? collider.GetComponent<Rigidbody>() : null;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public Vector3 point { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f, m_Drag;
        [SerializeField] bool m_UseGravity = true, m_IsKinematic, m_FreezeRotation, m_DetectCollisions = true;
        Vector3 m_dv; // pending velocity change from AddForce
        Collider m_contact;
        public float mass { get => m_Mass; set => m_Mass = Math.Max(value, 1e-7f); }
        public float drag { get => m_Drag; set => m_Drag = value; }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public bool freezeRotation { get => m_FreezeRotation; set => m_FreezeRotation = value; }
        public bool detectCollisions { get => m_DetectCollisions; set => m_DetectCollisions = value; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// Both MovePosition and MoveRotation set the transform at once, with no sweep against
        /// colliders.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            m_dv += mode == ForceMode.Force ? force / m_Mass * Time.fixedDeltaTime : mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : mode == ForceMode.Impulse ? force / m_Mass : force;

        // Moves by velocity; a crossed non-trigger collider of another object stops it there and sends OnCollisionEnter.
        internal void Step(float dt)
        {
            Transform t = transform;
            Vector3 v = velocity + m_dv; m_dv = Vector3.zero;
            if (m_UseGravity) v += Physics.gravity * dt;
            if (m_Drag > 0f) v *= Mathf.Clamp01(1f - m_Drag * dt);
            velocity = v;
            Vector3 from = t.position, move = v * dt;
            float len = move.magnitude;
            bool hasCollider = false;
            foreach (var c in gameObject.components) if (c is Collider col && !col.m_destroyed && col.enabled) hasCollider = true;
            // All layers collide with each other here. On a hit, only the velocity part that goes
            // into the surface is removed, with no bounce.
            if (m_DetectCollisions && hasCollider && len > 0f && Physics.CastSegment(from, move / len, len, t, out var hit))
            {
                t.position = from + move / len * Math.Max(0f, hit.distance - 1e-3f);
                float into = Vector3.Dot(v, hit.normal);
                if (into < 0f) velocity = v - hit.normal * into;
                // OnCollisionEnter is sent only to scripts on this body's object, not to the
                // object it hit. Unlike Unity, no OnCollisionStay, OnCollisionExit or trigger
                // message is ever sent.
                if (m_contact != hit.collider)
                {
                    m_contact = hit.collider;
                    var collision = new Collision { collider = hit.collider, rigidbody = hit.rigidbody, relativeVelocity = v, point = hit.point };
                    foreach (var c in gameObject.components.ToArray())
                        if (c is MonoBehaviour mb && !mb.m_destroyed) Engine.Call(mb, "OnCollisionEnter", collision);
                }
            }
            else { t.position = from + move; if (len > 0f) m_contact = null; }
            Vector3 w = angularVelocity;
            // Nothing in this stub changes angularVelocity: collisions and AddForce never add
            // spin, and there is no angular drag. Unity's Rigidbody defaults to an angularDrag of
            // 0.05.
            if (!m_FreezeRotation && w.sqrMagnitude > 1e-12f) t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * t.rotation;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // Nearest hit on enabled colliders (triggers included) of active scene objects whose layer is in the mask.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            bool any = false;
            if (direction.sqrMagnitude > 1e-20f && maxDistance >= 0f)
                foreach (var c in Engine.colliders)
                {
                    if (c.m_destroyed || !c.enabled) continue;
                    GameObject go = c.gameObject;
                    if ((layerMask & (1 << go.layer)) != 0 && go.activeInHierarchy && go.InScene && c.Cast(origin, direction.normalized, maxDistance, ref hitInfo)) any = true;
                }
            if (!any) hitInfo = default;
            return any;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(origin, direction, out _, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        internal static bool CastSegment(Vector3 origin, Vector3 dir, float length, Transform body, out RaycastHit hit)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            bool any = false;
            foreach (var c in Engine.colliders)
            {
                if (c.m_destroyed || !c.enabled || c.isTrigger) continue;
                GameObject go = c.gameObject;
                if (go.activeInHierarchy && go.InScene && !go.transform.IsChildOf(body) && c.Cast(origin, dir, length, ref hit)) any = true;
            }
            return any;
        }
        internal static void Step(float dt)
        {
            foreach (var rb in Engine.bodies.ToArray())
                if (!rb.m_destroyed && !rb.isKinematic && rb.gameObject.activeInHierarchy && rb.gameObject.InScene) rb.Step(dt);
        }
    }
}
