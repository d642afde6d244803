// The stand-in's own host API (not Unity's): the host program registers levels and resources,
// steps frames on one fixed-step clock, and feeds the mouse, keys and typed text.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static string s_AssetsRoot;

        public static string AssetsRoot
        {
            get { return s_AssetsRoot ?? Directory.GetCurrentDirectory(); }
            set { s_AssetsRoot = value; }
        }

        public static bool QuitRequested { get; private set; }

        // Application.isEditor (default false: a player).
        public static bool IsEditor { get; set; }

        public static IEnumerable<GameObject> RootObjects { get { return Scene.Roots(); } }

        public static void RegisterLevel(int index, Action build) { Scene.Levels[index] = build; }

        // A name for Application.LoadLevelAsync(name) and friends.
        public static void RegisterLevel(int index, string name, Action build)
        {
            Scene.Levels[index] = build;
            Scene.LevelNames[name] = index;
        }

        public static void LoadLevel(int index)
        {
            Scene.LoadNow(index, false);
            Scene.ProcessPendingLoads();
        }

        // A GameObject registered here becomes an asset outside the scene, as a prefab is.
        public static void RegisterResource(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null) Scene.MakePrefab(go);
            Resources.s_Registered[path] = asset;
        }

        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name, false);
            Scene.Prefabs.Add(go);
            return go;
        }

        public static void Step()
        {
            Scene.ProcessPendingLoads();
            float dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            Time.s_UnscaledDeltaTime = dt;
            Time.s_UnscaledTime += dt;
            Time.s_DeltaTime = dt * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;
            Time.s_FrameCount++;

            foreach (MonoBehaviour mb in Scene.Behaviours())
                if (mb.m_Live && !mb.m_Started && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    mb.Message("Start");
                }
            foreach (MonoBehaviour mb in Scene.Behaviours())
                if (mb.m_Live && mb.m_Started) mb.Message("Update");
            // OnMouseDown and OnMouseOver are sent here after every script's Update, whereas Unity
            // sends its OnMouse events before Update in the same frame.
            SendMouseMessages();
            foreach (MonoBehaviour mb in Scene.Behaviours())
                if (mb.m_Live && mb.m_Started) mb.Message("LateUpdate");

            Scene.FlushDestroys();
            Scene.ProcessPendingLoads();
            ClearInputEdges();
            if (s_QuitPending) Quit();
        }

        internal static bool s_QuitPending;

        // OnMouseDown/OnMouseOver to the scripts on the collider under the mouse.
        static void SendMouseMessages()
        {
            Camera cam = Camera.main;
            RaycastHit hit;
            if (cam == null || !Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, float.PositiveInfinity)) return;
            foreach (Component c in hit.collider.gameObject.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || !mb.m_Live) continue;
                if (Input.s_MouseDown[0]) mb.Message("OnMouseDown");
                mb.Message("OnMouseOver");
            }
        }

        public static void Quit()
        {
            foreach (MonoBehaviour mb in Scene.Behaviours())
                if (mb.m_Awoken && !mb.m_Destroyed) mb.Message("OnApplicationQuit");
            PlayerPrefs.Save();
            s_QuitPending = false;
            QuitRequested = true;
        }

        public static void Reset()
        {
            Scene.Clear();
            Resources.s_Registered.Clear();
            Resources.s_Loaded.Clear();
            PlayerPrefs.Forget();
            Input.s_MousePosition = Vector3.zero;
            Input.s_Keys.Clear();
            for (int i = 0; i < Input.s_Mouse.Length; i++) Input.s_Mouse[i] = false;
            Input.s_Touches = new Touch[0];
            ClearInputEdges();
            Time.s_Time = Time.s_UnscaledTime = Time.s_DeltaTime = Time.s_UnscaledDeltaTime = 0f;
            Time.s_FrameCount = 0;
            Time.timeScale = 1f;
            Application.targetFrameRate = 0;
            UnityEngine.EventSystems.EventSystem.current = null;
            SetScreen(1024, 768);
            QuitRequested = s_QuitPending = false;
            IsEditor = false;
            SetQualityLevels(QualitySettings.s_DefaultNames);
        }

        static void ClearInputEdges()
        {
            for (int i = 0; i < Input.s_Mouse.Length; i++) Input.s_MouseDown[i] = Input.s_MouseUp[i] = false;
            Input.s_KeysDown.Clear();
            Input.s_KeysUp.Clear();
            Input.s_InputString = "";
        }

        // Presses and releases take effect in the next Step (GetXDown/GetXUp true for that frame).
        public static void SetMousePosition(Vector3 screenPos) { Input.s_MousePosition = screenPos; }

        public static void SetMouseButton(int button, bool down)
        {
            if (down == Input.s_Mouse[button]) return;
            Input.s_Mouse[button] = down;
            if (down) Input.s_MouseDown[button] = true;
            else Input.s_MouseUp[button] = true;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down == Input.s_Keys.Contains(key)) return;
            if (down)
            {
                Input.s_Keys.Add(key);
                Input.s_KeysDown.Add(key);
            }
            else
            {
                Input.s_Keys.Remove(key);
                Input.s_KeysUp.Add(key);
            }
        }

        public static void TypeText(string s) { Input.s_InputString += s; }

        // The touches on the screen (Input.touchCount/GetTouch) until the next call; none clears them.
        // They do not move the mouse: the host feeds that itself.
        public static void SetTouches(params Touch[] touches) { Input.s_Touches = (Touch[])touches.Clone(); }

        // The project's quality level names (QualitySettings.names); the current level is the last one.
        public static void SetQualityLevels(params string[] names)
        {
            QualitySettings.s_Names = (string[])names.Clone();
            QualitySettings.s_Level = names.Length - 1;
        }

        public static void SetScreen(int w, int h)
        {
            Screen.s_Width = w;
            Screen.s_Height = h;
        }
    }
}
