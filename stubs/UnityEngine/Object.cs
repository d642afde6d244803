// Stand-in for UnityEngine.Object: names, Unity's "fake null" (a destroyed object compares equal to
// null and converts to false), Instantiate (deep copy of a GameObject tree), Destroy (at the end of
// the frame), DestroyImmediate, DontDestroyOnLoad and FindObjectsOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_NextId = 1;

        string m_Name = "";
        int m_InstanceId = s_NextId++;
        internal bool m_Destroyed;

        public string name
        {
            get
            {
                Component c = this as Component;
                return c != null && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name;
            }
            set
            {
                Component c = this as Component;
                if (c != null && c.m_GameObject != null) c.m_GameObject.m_Name = value;
                else m_Name = value;
            }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_InstanceId; }

        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && m_Destroyed; }
        public override int GetHashCode() { return m_InstanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static implicit operator bool(Object exists) { return (object)exists != null && !exists.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null, yNull = (object)y == null;
            if (xNull && yNull) return true;
            if (yNull) return x.m_Destroyed;
            if (xNull) return y.m_Destroyed;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        // A copy made by Instantiate; engine data holders override it when they own arrays.
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceId = s_NextId++;
            return copy;
        }

        // A GameObject (or a component's GameObject) is copied with its tree at the original's
        // world position and rotation; other objects (meshes, materials) are copied alone.
        public static Object Instantiate(Object original)
        {
            if (!original)
                throw new ArgumentException("The thing you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            if (comp != null) go = comp.gameObject;
            return Instantiate(original, go.transform.position, go.transform.rotation);
        }

        // The copy is a root object; its local scale is the original's.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (!original)
                throw new ArgumentException("The thing you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
                return Instantiate(original);
            if (comp != null) go = comp.gameObject;
            Dictionary<Object, Object> map = Cloner.CloneTree(go);
            GameObject root = (GameObject)map[go];
            root.name = go.name + "(Clone)";
            root.transform.position = position;
            root.transform.rotation = rotation;
            Scene.OnCloned(root);
            return comp != null ? map[comp] : root;
        }

        public static void Destroy(Object obj)
        {
            if (obj)
                Scene.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
                Scene.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            DestroyImmediate(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go)
                go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        // Components (or GameObjects) of the type on the scene's active objects.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in Scene.Objects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c)) result.Add(c);
            }
            return result.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }
    }
}
