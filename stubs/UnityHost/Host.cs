// Stands in for the Unity player: runs the frames and turns typed commands into the mouse and
// keyboard input Unity would deliver; `show` prints what the renderer would draw.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

namespace GemsMatch3Host
{
    public static class Host
    {
        /// <summary>Frames wait for real time (the program); tests run them back to back.</summary>
        public static bool RealTime;
        /// <summary>Where `show` writes.</summary>
        public static TextWriter Out = Console.Out;

        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double nextFrame;

        /// <summary>Registers the levels and loads level 0, as the player does at launch.</summary>
        public static void Start()
        {
            Scenes.Register();
            EngineHost.LoadLevel(0);
            Step();
        }

        /// <summary>One frame, then the Windows Forms pump (the options dialog is a real window).</summary>
        public static void Step()
        {
            if (EngineHost.QuitRequested) return;
            EngineHost.Step();
            System.Windows.Forms.Application.DoEvents();
            if (!RealTime) return;
            nextFrame = Math.Max(nextFrame + 1.0 / Rate, clock.Elapsed.TotalSeconds - 0.25);
            double wait = nextFrame - clock.Elapsed.TotalSeconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
        }

        public static void Steps(int frames)
        {
            for (int i = 0; i < frames && !EngineHost.QuitRequested; i++) Step();
        }

        /// <summary>Quits as Application.Quit does: OnApplicationQuit runs, so the managers save.</summary>
        public static void Quit()
        {
            if (!EngineHost.QuitRequested) EngineHost.Quit();
        }

        /// <summary>Runs one typed command, stepping the frames its input needs. Returns false on `quit`.</summary>
        public static bool Run(string line)
        {
            string[] a = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return true;
            string arg = a.Length > 1 ? a[1].Trim() : "";
            switch (a[0])
            {
                case "click": Mouse(arg, 0, true); Step(); Mouse(arg, 0, false); Step(); break;
                case "down": Mouse(arg, 0, true); Step(); break;
                case "move": Mouse(arg, -1, false); Step(); break;
                case "up": Mouse(arg, 0, false); Step(); break;
                case "rclick": Mouse(arg, 1, true); Steps(3); Mouse(arg, 1, false); Step(); break;
                case "key": Key(arg); break;
                case "type": EngineHost.TypeText(arg.Replace("\\b", "\b")); Step(); break;
                case "ui": Ui(arg); Step(); break;
                case "wait": Steps((int)Math.Ceiling(Num(arg) * Rate)); break;
                case "show": Show(arg); break;
                case "quit": Quit(); return false;
                default: Out.WriteLine("unknown command: " + line); break;
            }
            return !EngineHost.QuitRequested;
        }

        static int Rate { get { return Application.targetFrameRate > 0 ? Application.targetFrameRate : 60; } }

        static float Num(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>Moves the mouse to world x,y (through the main camera) and sets a button (-1: none).</summary>
        static void Mouse(string arg, int button, bool down)
        {
            string[] p = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(Num(p[0]), Num(p[1]), 0));
            EngineHost.SetMousePosition(new Vector3(screen.x, screen.y, 0));
            if (button >= 0) EngineHost.SetMouseButton(button, down);
        }

        /// <summary>`key Return` or `key ctrl+O`: held for one frame, released on the next.</summary>
        static void Key(string arg)
        {
            bool ctrl = arg.StartsWith("ctrl+", StringComparison.OrdinalIgnoreCase);
            KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), ctrl ? arg.Substring(5) : arg, true);
            if (ctrl) EngineHost.SetKey(KeyCode.LeftControl, true);
            EngineHost.SetKey(key, true);
            Step();
            EngineHost.SetKey(key, false);
            if (ctrl) EngineHost.SetKey(KeyCode.LeftControl, false);
            Step();
        }

        /// <summary>A UI button's click: calls execute() on the object's button script.</summary>
        static void Ui(string path)
        {
            GameObject go = Find(path);
            if (go == null) { Out.WriteLine("no active object " + path); return; }
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = b.GetType().GetMethod("execute", BindingFlags.Public | BindingFlags.Instance);
                if (m == null) continue;
                // as in Unity, a script's exception is logged and the frames go on
                try { m.Invoke(b, null); }
                catch (TargetInvocationException e) { UnityEngine.Debug.LogException(e.InnerException); }
                return;
            }
            Out.WriteLine(path + " has no UI button");
        }

        /// <summary>An active object by path from a root or, failing that, by a path starting anywhere.</summary>
        public static GameObject Find(string path)
        {
            GameObject go = GameObject.Find(path);
            if (go != null) return go;
            string[] p = path.Split(new[] { '/' }, 2);
            foreach (GameObject root in EngineHost.RootObjects)
            {
                if (!root.activeInHierarchy) continue;
                Transform t = Search(root.transform, p[0]);
                if (t != null && p.Length > 1) t = t.Find(p[1]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        static Transform Search(Transform t, string name)
        {
            if (t.name == name) return t;
            foreach (Transform c in t)
            {
                if (!c.gameObject.activeSelf) continue;
                Transform r = Search(c, name);
                if (r != null) return r;
            }
            return null;
        }

        /// <summary>Prints the active objects under path (all when empty): position, text, sprite alpha.</summary>
        public static void Show(string path)
        {
            StringBuilder sb = new StringBuilder();
            if (path.Length > 0)
            {
                GameObject go = Find(path);
                if (go == null) sb.AppendLine("no active object " + path);
                else Describe(go.transform, 0, sb);
            }
            else
            {
                foreach (GameObject root in EngineHost.RootObjects)
                    if (root.activeInHierarchy) Describe(root.transform, 0, sb);
                foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms)
                    if (f.Visible) sb.AppendLine("window \"" + f.Text + "\"");
            }
            Out.Write(sb.ToString());
            Out.Flush();
        }

        static void Describe(Transform t, int depth, StringBuilder sb)
        {
            Vector3 p = t.position;
            sb.Append(' ', depth * 2).Append(t.name)
              .Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z));
            TextMesh text = t.GetComponent<TextMesh>();
            if (text != null) sb.Append(" \"").Append(text.text).Append('"');
            if (text != null && text.color.a < 1) sb.Append(string.Format(CultureInfo.InvariantCulture, " text alpha {0:0.##}", text.color.a));
            SpriteRenderer sprite = t.GetComponent<SpriteRenderer>();
            if (sprite != null) sb.Append(string.Format(CultureInfo.InvariantCulture, " alpha {0:0.##}", sprite.color.a));
            sb.AppendLine();
            foreach (Transform c in t)
                if (c.gameObject.activeSelf) Describe(c, depth + 1, sb);
        }
    }
}
