using System;
using System.IO;
using System.Reflection;
using GemsMatch3Host;
using UnityEngine;

namespace Game.Tests.Start
{
    /// <summary>Starts the game through the host's levels and drives it with the host's commands.</summary>
    static class Play
    {
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "gemsmatch3-start-tests");

        /// <summary>A fresh program start; keepSaves keeps settings and PlayerPrefs of the last run.</summary>
        public static void Boot(bool keepSaves = false, int width = 1024, int height = 768)
        {
            Host.Quit();
            EngineHost.Reset();
            EngineHost.SetScreen(width, height);
            // the game's singletons outlive a run inside one process; a new program starts without them
            typeof(CDralaviaMasterManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(CStaticDataManager).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            if (!keepSaves && Directory.Exists(Dir)) Directory.Delete(Dir, true);
            // settings.ini, PlayerPrefs and the game's data live in a folder of the tests' own
            string data = Path.Combine("Assets", "Data", "Resources", "Data");
            Directory.CreateDirectory(Path.Combine(Dir, data));
            File.Copy(Path.Combine(RepoRoot(), data, "Globals.xml"), Path.Combine(Dir, data, "Globals.xml"), true);
            Directory.SetCurrentDirectory(Dir);
            EngineHost.AssetsRoot = Dir;
            Host.RealTime = false;
            Host.Out = new StringWriter();
            Host.Start();
            Host.Steps(3);
        }

        static string RepoRoot()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(d, "Assets"))) d = Path.GetDirectoryName(d);
            return d;
        }

        /// <summary>Boot, close the introduction: play and timer run.</summary>
        public static void Started()
        {
            Boot();
            Run("ui Close");
        }

        public static void Run(params string[] commands)
        {
            foreach (string c in commands) Host.Run(c);
        }

        public static void Wait(float seconds) { Run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

        public static GameObject Obj(string path) { return Host.Find(path); }

        public static string Text(string path) { return Obj(path).GetComponent<TextMesh>().text; }

        public static CM3GameController Board { get { return CM3GameController.Instance; } }

        public static string At(int x, int y) { return Board.JewelBoard[x, y].name; }

        /// <summary>The command text for world position of cell x,y.</summary>
        public static string Cell(int x, int y) { return Pos(Board.JewelBoard[x, y]); }

        /// <summary>Clicks the object at path (a button).</summary>
        public static void Press(string path) { Run("click " + Pos(Obj(path))); }

        /// <summary>The command text for an object's world position.</summary>
        static string Pos(GameObject go)
        {
            Vector3 p = go.transform.position;
            return p.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + p.y.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static void Drag(int ax, int ay, int bx, int by)
        {
            string b = Cell(bx, by);
            Run("down " + Cell(ax, ay), "move " + b, "move " + b, "up " + b);
        }

        public static bool Playing(string sound) { return CAudioManager.Instance.IsPlaying(sound); }

        /// <summary>A neighbour swap (right or up) that makes a line (match) or makes none.</summary>
        public static int[] FindSwap(bool match)
        {
            string[,] b = new string[8, 8];
            for (int x = 0; x < 8; x++) for (int y = 0; y < 8; y++) b[x, y] = At(x, y);
            for (int x = 0; x < 8; x++)
                for (int y = 0; y < 8; y++)
                    for (int d = 0; d < 2; d++)
                    {
                        int nx = x + 1 - d, ny = y + d;
                        if (nx > 7 || ny > 7 || b[x, y] == b[nx, ny]) continue;
                        string s = b[x, y]; b[x, y] = b[nx, ny]; b[nx, ny] = s;
                        bool line = HasLine(b);
                        b[nx, ny] = b[x, y]; b[x, y] = s;
                        if (line == match) return new[] { x, y, nx, ny };
                    }
            return null;
        }

        public static bool HasLine(string[,] b)
        {
            for (int i = 0; i < 8; i++)
                for (int j = 0; j + 2 < 8; j++)
                    if ((b[i, j] == b[i, j + 1] && b[i, j] == b[i, j + 2]) || (b[j, i] == b[j + 1, i] && b[j, i] == b[j + 2, i]))
                        return true;
            return false;
        }
    }
}
