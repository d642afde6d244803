// Stand-in for UnityEngine: members that 003_tk2dRuntime calls beyond the rest of the stand-in
// (added by the "rt" helper).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial struct Rect
    {
        public float xMin { get { return x; } }
        public float xMax { get { return x + width; } }
        public float yMin { get { return y; } }
        public float yMax { get { return y + height; } }
    }

    public partial class Camera
    {
        // Cameras here always view the whole screen.
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
    }

    public partial class Application
    {
        // The name the loaded level was registered under (EngineHost.RegisterLevel), or "".
        public static string loadedLevelName
        {
            get
            {
                foreach (KeyValuePair<string, int> pair in Scene.LevelNames)
                    if (pair.Value == Scene.LoadedLevel) return pair.Key;
                return "";
            }
        }
    }
}
