// Stand-in for the Unity player's scene: the objects in it, the messages of their scripts,
// destruction at the end of the frame, level loading, and the copy made by Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal class PendingLoad
    {
        public int Index;
        public bool Additive;
        public AsyncOperation Operation = new AsyncOperation();
    }

    internal static class Scene
    {
        internal static List<GameObject> Objects = new List<GameObject>();   // in the scene, any depth
        internal static List<GameObject> Prefabs = new List<GameObject>();
        internal static Dictionary<int, Action> Levels = new Dictionary<int, Action>();
        internal static Dictionary<string, int> LevelNames = new Dictionary<string, int>();
        internal static PendingLoad PendingLevel;
        internal static int LoadedLevel;
        static List<Object> s_PendingDestroy = new List<Object>();
        static bool s_Building, s_Loading;

        internal static List<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Objects)
                if (go.m_Transform.m_Parent == null) roots.Add(go);
            return roots;
        }

        internal static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (GameObject go in Objects)
                foreach (Component c in go.m_Components)
                    if (c is MonoBehaviour) result.Add((MonoBehaviour)c);
            return result;
        }

        internal static void Refresh(GameObject go)
        {
            foreach (Transform t in go.m_Transform.SelfAndDescendants())
                foreach (Component c in t.m_GameObject.m_Components.ToArray())
                    Refresh(c);
        }

        // Brings a script's messages in line with its state: Awake once its object is active,
        // then OnEnable or OnDisable when "enabled and active" changes.
        internal static void Refresh(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || s_Building || mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.m_InScene) return;
            if (!mb.m_Awoken && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_Awoken = true;
                mb.Message("Awake");
            }
            bool live = !mb.m_Destroyed && mb.enabled && mb.m_GameObject.activeInHierarchy;
            if (live && !mb.m_Live)
            {
                mb.m_Live = true;
                mb.Message("OnEnable");
            }
            else if (!live && mb.m_Live)
            {
                mb.m_Live = false;
                mb.Message("OnDisable");
            }
        }

        static void SetInScene(GameObject root, bool inScene)
        {
            foreach (Transform t in root.m_Transform.SelfAndDescendants())
            {
                GameObject go = t.m_GameObject;
                if (go.m_InScene == inScene) continue;
                go.m_InScene = inScene;
                if (inScene) Objects.Add(go);
                else Objects.Remove(go);
            }
        }

        internal static void OnReparented(Transform t)
        {
            GameObject go = t.m_GameObject;
            if (go.m_InScene != t.root.m_GameObject.m_InScene) SetInScene(go, !go.m_InScene);
            Prefabs.Remove(go);
            if (t.m_Parent == null && !go.m_InScene) Prefabs.Add(go);
            Refresh(go);
        }

        internal static void MakePrefab(GameObject go)
        {
            if (go.m_Transform.m_Parent == null && go.m_InScene)
            {
                SetInScene(go, false);
                Prefabs.Add(go);
            }
        }

        internal static void OnCloned(GameObject root)
        {
            SetInScene(root, true);
            Refresh(root);
        }

        internal static void DestroyLater(Object obj)
        {
            if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        internal static void FlushDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in list)
                    if (!o.m_Destroyed) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                List<Transform> tree = go.m_Transform.SelfAndDescendants();
                foreach (Transform t in tree)
                    foreach (Component c in t.m_GameObject.m_Components.ToArray())
                        SendDestroyMessages(c, true);
                foreach (Transform t in tree)
                    foreach (Component c in t.m_GameObject.m_Components.ToArray())
                        SendDestroyMessages(c, false);
                Transform parent = go.m_Transform.m_Parent;
                if (parent != null) parent.m_Children.Remove(go.m_Transform);
                foreach (Transform t in tree)
                {
                    foreach (Component c in t.m_GameObject.m_Components) c.m_Destroyed = true;
                    t.m_GameObject.m_Destroyed = true;
                    Objects.Remove(t.m_GameObject);
                }
                Prefabs.Remove(go);
            }
            else if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
                    return;
                }
                SendDestroyMessages(comp, true);
                SendDestroyMessages(comp, false);
                comp.m_Destroyed = true;
                if (comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
            }
            else
                obj.m_Destroyed = true;
        }

        static void SendDestroyMessages(Component c, bool disable)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            if (disable && mb.m_Live)
            {
                mb.m_Live = false;
                mb.Message("OnDisable");
            }
            else if (!disable && mb.m_Awoken && !mb.m_Destroyed)
            {
                mb.m_Destroyed = true;
                mb.Message("OnDestroy");
            }
        }

        internal static AsyncOperation RequestLoad(int index, string name, bool additive)
        {
            if (name != null && !LevelNames.TryGetValue(name, out index) && !int.TryParse(name, out index))
                index = -1;
            if (!Levels.ContainsKey(index))
            {
                Debug.LogError("Level '" + name + "' (" + index + ") couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            PendingLevel = new PendingLoad();
            PendingLevel.Index = index;
            PendingLevel.Additive = additive;
            return PendingLevel.Operation;
        }

        internal static void ProcessPendingLoads()
        {
            if (s_Loading) return;
            while (PendingLevel != null)
            {
                PendingLoad p = PendingLevel;
                PendingLevel = null;
                LoadNow(p.Index, p.Additive);
                p.Operation.isDone = true;
            }
        }

        // Drops what is not DontDestroyOnLoad (unless additive), builds the level, then sends
        // Awake/OnEnable to the new objects.
        internal static void LoadNow(int index, bool additive)
        {
            bool wasLoading = s_Loading;
            s_Loading = true;
            try
            {
                if (!additive)
                    foreach (GameObject root in Roots())
                        if (!root.m_DontDestroyOnLoad && !root.m_Destroyed) DestroyNow(root);
                LoadedLevel = index;
                HashSet<GameObject> before = new HashSet<GameObject>(Objects);
                s_Building = true;
                try { Levels[index](); }
                finally { s_Building = false; }
                foreach (GameObject root in Roots())
                    if (!before.Contains(root) && !root.m_Destroyed) Refresh(root);
            }
            finally { s_Loading = wasLoading; }
        }

        internal static void Clear()
        {
            foreach (GameObject root in Roots()) DestroyNow(root);
            foreach (GameObject p in Prefabs.ToArray()) DestroyNow(p);
            Objects.Clear();
            Prefabs.Clear();
            Levels.Clear();
            LevelNames.Clear();
            s_PendingDestroy.Clear();
            PendingLevel = null;
            LoadedLevel = 0;
        }
    }

    // Instantiate's copy: the tree of objects and components, and the components' serialized
    // fields (as Unity serializes them); references into the copied tree point at the copies.
    internal static class Cloner
    {
        static Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
        static readonly object NotCopied = new object();

        internal static Dictionary<Object, Object> CloneTree(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            CreateNodes(original, null, map);
            foreach (KeyValuePair<Object, Object> kv in map)
            {
                Component src = kv.Key as Component, dst = kv.Value as Component;
                if (src == null) continue;
                foreach (FieldInfo f in Fields(src.GetType()))
                {
                    object v = CopyValue(f.GetValue(src), map, 0);
                    if (v != NotCopied) f.SetValue(dst, v);
                }
                FillEmptyCollections(dst);
                dst.OnCloned();
            }
            return map;
        }

        static void CreateNodes(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(false, src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            foreach (Component c in src.m_Components)
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            go.m_Transform.m_Parent = parent;
            if (parent != null) parent.m_Children.Add(go.m_Transform);
            foreach (Transform child in src.m_Transform.m_Children)
                CreateNodes(child.m_GameObject, go.m_Transform, map);
        }

        static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

        // Engine types keep all their fields; scripts the ones Unity serializes.
        static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> result;
            if (s_Fields.TryGetValue(type, out result)) return result;
            result = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && (IsEngine(t) || IsSerialized(f)))
                        result.Add(f);
            s_Fields[type] = result;
            return result;
        }

        static bool IsSerialized(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && IsSerializable(f.FieldType, true);
        }

        static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray)
                return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (t.IsGenericType)
                return allowCollection && t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0], false);
            // An engine class that is not an Object is never copied into a script field here, only
            // engine structs are; Unity does serialize some such classes, for example
            // AnimationCurve and Gradient.
            if (IsEngine(t)) return t.IsValueType;
            return t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            Object o = v as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsValueType || t == typeof(string)) return v;
            if (t.IsArray)
            {
                Array src = (Array)v;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object e = CopyValue(src.GetValue(i), map, depth);
                    dst.SetValue(e == NotCopied ? null : e, i);
                }
                return dst;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)v;
                IList dst = (IList)Activator.CreateInstance(t);
                foreach (object e in src)
                {
                    object c = CopyValue(e, map, depth);
                    dst.Add(c == NotCopied ? null : c);
                }
                return dst;
            }
            if (IsEngine(t) || depth >= 7 || !IsSerializable(t, false)) return NotCopied;
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && IsSerialized(f))
                    {
                        object fv = CopyValue(f.GetValue(v), map, depth + 1);
                        if (fv != NotCopied) f.SetValue(copy, fv);
                    }
            return copy;
        }

        // Unity gives a script's serialized array and List fields an empty value, never null.
        internal static void FillEmptyCollections(Component c)
        {
            if (IsEngine(c.GetType())) return;
            foreach (FieldInfo f in Fields(c.GetType()))
            {
                if (IsEngine(f.DeclaringType) || f.GetValue(c) != null) continue;
                if (f.FieldType.IsArray)
                    f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }
    }
}
