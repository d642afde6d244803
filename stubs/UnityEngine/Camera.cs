// Stand-in for UnityEngine.Camera, the colliders and Physics.Raycast. Cameras are orthographic
// and look along +z: orthographicSize is half the view height in world units, centred on the
// camera's position; Raycast tests box colliders (center/size in the collider's local space).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        // Cameras here always view the whole screen.
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
        float m_Aspect = -1f;
        bool m_HasProjection;
        Matrix4x4 m_Projection;

        public Camera()
        {
            orthographicSize = 5f;
            nearClipPlane = 0.3f;
            farClipPlane = 1000f;
            cullingMask = -1;
            depth = 0f;
            clearFlags = CameraClearFlags.Skybox;
            backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        }

        // The enabled camera tagged MainCamera on an active object.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Scene.Objects)
                {
                    if (go.tag != "MainCamera" || go.m_Destroyed || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public static Camera mainCamera { get { return main; } }

        // Only set while a camera renders; nothing renders here.
        public static Camera current { get { return null; } }

        public float orthographicSize { get; set; }
        public bool orthographic { get; set; }
        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
        public float nearClipPlane { get; set; }
        public float farClipPlane { get; set; }
        public float depth { get; set; }
        public int cullingMask { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public Color backgroundColor { get; set; }

        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height; }
            set { m_Aspect = value; }
        }

        public void ResetAspect() { m_Aspect = -1f; }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_HasProjection) return m_Projection;
                Matrix4x4 m = new Matrix4x4();
                m.m00 = 1f / (orthographicSize * aspect);
                m.m11 = 1f / orthographicSize;
                m.m22 = -2f / (farClipPlane - nearClipPlane);
                m.m23 = -(farClipPlane + nearClipPlane) / (farClipPlane - nearClipPlane);
                m.m33 = 1f;
                return m;
            }
            set { m_Projection = value; m_HasProjection = true; }
        }

        public void ResetProjectionMatrix() { m_HasProjection = false; }
        /// <summary>
        /// Empty in this stub; in Unity it makes the camera's view matrix follow its Transform
        /// again after a script has set it.
        /// </summary>
        public void ResetWorldToCameraMatrix() { }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            // Only the camera's position is used, not its rotation or scale, unlike Unity, whose
            // screen and world conversions follow the camera's full transform.
            Vector3 c = transform.position;
            return new Vector3(
                c.x + (position.x / Screen.width * 2f - 1f) * halfW,
                c.y + (position.y / Screen.height * 2f - 1f) * halfH,
                c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            Vector3 c = transform.position;
            return new Vector3(
                ((position.x - c.x) / halfW + 1f) * 0.5f * Screen.width,
                ((position.y - c.y) / halfH + 1f) * 0.5f * Screen.height,
                position.z - c.z);
        }

        // From the near plane straight ahead, as for an orthographic camera.
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), Vector3.forward);
        }
    }

    public partial class Collider : Component
    {
        public Collider() { enabled = true; }

        public bool enabled { get; set; }

        // Distance along the ray to the collider, or -1 when missed.
        internal virtual float Intersect(Ray ray) { return -1f; }
    }

    public partial class BoxCollider : Collider
    {
        public BoxCollider() { size = Vector3.one; }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }

        internal override float Intersect(Ray ray)
        {
            // In local space the box is axis aligned; the ray parameter t is the same in both spaces.
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (ds[i] == 0f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) return -1f;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tMin) tMin = t1;
                if (t2 < tMax) tMax = t2;
            }
            if (tMin > tMax || tMax < 0f) return -1f;
            // A ray that starts inside the box hits it here at distance 0, unlike Unity, where a
            // raycast does not detect colliders that contain its origin.
            return tMin >= 0f ? tMin : 0f;
        }
    }

    public partial class MeshCollider : Collider
    {
        /// <summary>
        /// A MeshCollider is never hit by Raycast in this stub, because it keeps the base Intersect
        /// that always returns -1; in Unity it is tested against its mesh.
        /// </summary>
        public Mesh sharedMesh { get; set; }
    }

    public partial struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public partial class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            float best = distance;
            bool hit = false;
            // Every enabled collider on an active object is tested whatever its layer, whereas
            // Unity's default raycast mask skips the Ignore Raycast layer.
            foreach (GameObject go in Scene.Objects)
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                {
                    Collider col = c as Collider;
                    if (col == null || !col.enabled) continue;
                    float t = col.Intersect(ray);
                    if (t < 0f || t > best) continue;
                    best = t;
                    hit = true;
                    hitInfo.collider = col;
                    hitInfo.distance = t;
                    hitInfo.point = ray.GetPoint(t);
                }
            }
            return hit;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity);
        }
    }
}
