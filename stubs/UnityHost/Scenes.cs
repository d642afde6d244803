// Stands in for the Unity player's scene and asset data: the levels and prefabs that the Unity
// editor would have saved, laid out in code. Only what the game's scripts look up by name or path,
// the components they GetComponent, and the scripts a scene would carry. Art is blank placeholder.
using UnityEngine;

namespace GemsMatch3Host
{
    public static class Scenes
    {
        /// <summary>Where the pieces of a level sit; levels 1 and 2 differ by this only.</summary>
        class Layout
        {
            public float OrthoSize;
            public Vector3 Board, Logo, Progress, Menu;
            public float BoardScale;
            public bool Adjust;   // carries the CM3*Adjustment scripts (tuned for landscape)
        }

        static readonly Layout Landscape = new Layout
        {
            OrthoSize = 6, Board = new Vector3(0, 0, 0), BoardScale = 1, Logo = new Vector3(-6, 4, 0),
            Progress = new Vector3(6, 0, 0), Menu = new Vector3(-5.6f, 1, 0), Adjust = true
        };

        static readonly Layout Portrait = new Layout
        {
            OrthoSize = 9, Board = new Vector3(0, 3.5f, 0), BoardScale = 0.9f, Logo = new Vector3(0, 8, 0),
            Progress = new Vector3(-3, -5.2f, 0), Menu = new Vector3(4, -2, 0), Adjust = false
        };

        static readonly string[] Music = { "msc_m3_jeweled" };
        static readonly string[] Speech = { "sfx_m3_jeweled_vox_protect", "sfx_m3_jeweled_vox_technical", "sfx_m3_jeweled_vox_substitutes" };
        static readonly string[] Effects = {
            "sfx_m3_jeweled_select", "sfx_m3_jeweled_switch", "sfx_m3_jeweled_switchwrong",
            "sfx_m3_jeweled_dissolve", "sfx_m3_jeweled_dissolve2", "sfx_m3_jeweled_dissolve3",
            "sfx_m3_jeweled_dissolve4", "sfx_m3_jeweled_dissolve5",
            "sfx_m3_jeweled_timer", "sfx_m3_jeweled_timeup", "sfx_m3_jeweled_match_won" };

        /// <summary>Registers levels 0, 1, 2 and the prefabs and resources the game loads.</summary>
        public static void Register()
        {
            // Level 0 is the start scene, with only a camera and CM3GameInit; levels 1 and 2 run
            // the same BuildGame and differ only in the Layout they pass, landscape or portrait.
            EngineHost.RegisterLevel(0, BuildStart);
            EngineHost.RegisterLevel(1, delegate { BuildGame(Landscape); });
            EngineHost.RegisterLevel(2, delegate { BuildGame(Portrait); });
            RegisterPrefabs();
        }

        // ---------------------------------------------------------------- levels

        static void BuildStart()
        {
            MainCamera(5);
            new GameObject("GameInit").AddComponent<CM3GameInit>();
        }

        static GameObject MainCamera(float orthoSize)
        {
            GameObject go = new GameObject("Main Camera");
            // Camera.main finds the camera by this tag, and Host's mouse commands turn world x,y
            // into screen points through it.
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0, 0, -10);
            Camera cam = go.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = orthoSize;
            return go;
        }

        static void BuildGame(Layout l)
        {
            MainCamera(l.OrthoSize);
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            new GameObject("EquipmentSpawn").transform.position = new Vector3(0, 0, -4);

            GameObject scene = new GameObject("ScenePrefab");

            // logo and the right click area behind everything
            GameObject background = Child(scene, "Background", 0, 0, 5);
            Box(background, 40, 40);
            background.AddComponent<CM3RightClickOpenOptionMenu>();
            GameObject logo = Child(background, "Logo", l.Logo.x, l.Logo.y, 0);
            logo.AddComponent<SpriteRenderer>();
            if (l.Adjust) logo.AddComponent<CM3LogoAdjustment>();

            // the board: jewels and tiles at local (i, j), row 0 on top (the game's rows count from the
            // top and its jewels fall to +y), so the play objects are turned over; panels over its centre
            GameObject board = Child(scene, "TheBoard", l.Board.x, l.Board.y, 0);
            if (l.Adjust) board.AddComponent<CM3PlayfieldAdjustment>();
            GameObject inner = Child(board, "GameObject", -3.5f, -3.5f, 0);
            GameObject play = Child(inner, "PlayObjects", 0, 7, 0);
            play.transform.localRotation = Quaternion.Euler(180, 0, 0);
            Child(play, "BackgroundTiles", 0, 0, -1);
            GameObject endBackground = Child(inner, "Background", 3.5f, 3.5f, 2);
            endBackground.AddComponent<MeshRenderer>();
            endBackground.transform.localScale = new Vector3(16, 12, 1);
            Text(inner, "LostText", 3.5f, 3.5f, "Die Zeit ist um!", -2);
            BuildEndscreen(Child(inner, "Endscreen", 3.5f, 3.5f, -3));
            BuildHighscoreList(Child(inner, "HighscoreList", 3.5f, 3.5f, -3));
            BuildOptions(Child(inner, "Options", 3.5f, 3.5f, -3));
            // scaled once its children are in: parenting keeps world scale, as in Unity
            board.transform.localScale = new Vector3(l.BoardScale, l.BoardScale, 1);

            GameObject progress = Child(scene, "ProgressDisplay", l.Progress.x, l.Progress.y, 0);
            if (l.Adjust) progress.AddComponent<CM3ProgressDisplayAdjustment>();
            Text(progress, "Time", 0, 4.5f, "120");
            ComboRow(progress, "3Combo", 2.5f, "1Ring", "2Amulet", "3Shield", "4Sword", "5Helmet");
            ComboRow(progress, "4Combo", 0.5f, "1Bow", "2Axe", "3Staff", "4Armor");
            ComboRow(progress, "5Combo", -1.5f, "1Crown");

            GameObject selection = Child(scene, "Selection", -6, -6, -1.02f);
            selection.AddComponent<SpriteRenderer>();

            GameObject menu = Child(scene, "Menu", l.Menu.x, l.Menu.y, -1);
            MenuButton(menu, ButtonBehavior.Restart, 0, "Neues Spiel");
            MenuButton(menu, ButtonBehavior.Highscore, -0.8f, "Bestenliste");
            MenuButton(menu, ButtonBehavior.Options, -1.6f, "Optionen");
            MenuButton(menu, ButtonBehavior.Introduction, -2.4f, "Anleitung");
            MenuButton(menu, ButtonBehavior.Quit, -3.2f, "Beenden");

            GameObject intro = new GameObject("Introduction");
            intro.transform.position = new Vector3(0, 0, -5);
            Child(intro, "Panel", 0, 0, 0.1f).AddComponent<SpriteRenderer>();
            Text(intro, "Text", 0, 1, "Tausche benachbarte Juwelen: drei gleiche in einer Reihe leuchten die Felder auf.");
            GameObject close = Text(intro, "Close", 0, -2, "Spiel starten");
            Box(close, 3, 0.8f);
            close.AddComponent<CM3Button>().behavior = ButtonBehavior.CloseIntroduction;
            close.AddComponent<CloseIntroduction>();

            GameObject quit = new GameObject("QuitAccept");
            quit.transform.position = new Vector3(0, 0, -6);
            Text(quit, "Text", 0, 1, "Spiel beenden?");
            Text(quit, "Accept", -1, 0, "Ja").AddComponent<CM3CanvasButton>().behaviour = CanvasButtonBehaviour.QuitAccept;
            Text(quit, "Deny", 1, 0, "Nein").AddComponent<CM3CanvasButton>().behaviour = CanvasButtonBehaviour.QuitDeny;
        }

        static void MenuButton(GameObject menu, ButtonBehavior behavior, float y, string label)
        {
            GameObject go = Text(menu, behavior + "Button", 0, y, label);
            Box(go, 2.4f, 0.7f);
            go.AddComponent<CM3Button>().behavior = behavior;
        }

        /// <summary>A combo row: item children named by their 1-based slot, each with a count text.</summary>
        static GameObject ComboRow(GameObject parent, string name, float y, params string[] items)
        {
            GameObject row = Child(parent, name, 0, y, 0);
            Text(row, "NumberText", 1.5f, 0, "0");
            Text(row, "PointsText", 1.5f, -0.6f, "0");
            for (int i = 0; i < items.Length; i++)
            {
                GameObject item = Child(row, items[i], -1.6f + i * 0.6f, 0, 0);
                item.transform.localScale = new Vector3(0.5f, 0.5f, 1);
                item.AddComponent<SpriteRenderer>();
                Text(item, "Count", 0, -1.2f, "0");
            }
            return row;
        }

        static void BuildEndscreen(GameObject end)
        {
            ComboRow(end, "5Combo", 2.5f, "1Crown");
            ComboRow(end, "4Combo", 1.3f, "1Bow", "2Axe", "3Staff", "4Armor");
            ComboRow(end, "3Combo", 0.1f, "1Ring", "2Amulet", "3Shield", "4Sword", "5Helmet");
            Text(end, "Time", 0, -1, "");
            Text(end, "SumText", 0, -1.8f, "");
            GameObject entry = Child(end, "HighScore", 0, -2.6f, 0);
            Text(entry, "Label", -2, 0, "Neuer Rekord! Name:");
            Text(entry, "EnterHighScore", 1, 0, "");
            Text(end, "Continue", 0, -3.4f, "Weiter mit \"Neues Spiel\"");
        }

        static void BuildHighscoreList(GameObject root)
        {
            Text(root, "Header", 0, 3, "Bestenliste");
            Child(root, "List", -1, 2, 0).transform.localScale = new Vector3(0.15f, 0.15f, 1);
        }

        static void BuildOptions(GameObject options)
        {
            Text(options, "SoundHeader", -2, 3, "Ton");
            SoundOption(options, "Music", 2, "Musik", AudioCategory.Music);
            SoundOption(options, "Effects", 1, "Effekte", AudioCategory.SoundEffects);
            SoundOption(options, "Speech", 0, "Sprache", AudioCategory.Speech);
            Text(options, "PlaytimeHeader", 2, 3, "Spielzeit");
            GameObject root = Child(options, "Playtime", 2, 0, 0);
            // Six playtime buttons, 30 to 180 seconds in steps of 30, are each named by their
            // seconds and stacked 0.8 apart, from y 2.2 down to -1.8; each one is handed the
            // shared Playtime root.
            for (int t = 30, i = 0; t <= 180; t += 30, i++)
            {
                GameObject go = Text(root, t.ToString(), 0, 2.2f - i * 0.8f, t + " Sek.");
                Box(go, 2, 0.7f);
                Mark(go);
                CM3PlaytimeOptionButton button = go.AddComponent<CM3PlaytimeOptionButton>();
                button.playtime = t;
                button.playtimeOptionenRoot = root;
            }
        }

        static void SoundOption(GameObject options, string name, float y, string label, AudioCategory category)
        {
            GameObject go = Text(options, name, -2, y, label);
            Box(go, 2, 0.7f);
            Mark(go);
            go.AddComponent<CM3SoundOptionButton>().category = category;
        }

        /// <summary>The selection mark an option shows as its first child.</summary>
        static void Mark(GameObject option)
        {
            Child(option, "Mark", -1.2f, 0, 0).AddComponent<SpriteRenderer>();
        }

        // ---------------------------------------------------------------- prefabs and resources

        static void RegisterPrefabs()
        {
            for (int i = 0; i < 5; i++)
            {
                GameObject jewel = EngineHost.CreatePrefab("jewel" + i);
                // Five jewel prefabs, jewel0 to jewel4, stand in for the saved assets: each has
                // this tag, a 1x1 collider and a jewelNumber equal to its index.
                jewel.tag = "BoardItem";
                Box(jewel, 1, 1);
                jewel.AddComponent<SpriteRenderer>().sprite = Blank("jewel" + i, 64, 64);
                jewel.AddComponent<CM3Jewel>().jewelNumber = i;
                EngineHost.RegisterResource("Prefabs/Items/jewel" + i, jewel);
            }

            GameObject tile = EngineHost.CreatePrefab("Background");
            tile.AddComponent<CM3BackgroundTile>();
            PrefabChild(tile, "back").AddComponent<SpriteRenderer>();
            SpriteRenderer forth = PrefabChild(tile, "forth").AddComponent<SpriteRenderer>();
            forth.color = new Color(1, 1, 1, 0.5f);
            EngineHost.RegisterResource("Prefabs/Items/Background", tile);

            GameObject star = EngineHost.CreatePrefab("StarAnimation");
            star.AddComponent<SpriteRenderer>();
            star.AddComponent<CM3StarAnimation>();
            EngineHost.RegisterResource("Prefabs/Items/StarAnimation", star);

            GameObject entry = EngineHost.CreatePrefab("HighscoreEntry");
            entry.AddComponent<TextMesh>();
            EngineHost.RegisterResource("Prefabs/HighscoreEntry", entry);

            GameObject audio = EngineHost.CreatePrefab("AudioPrefab");
            audio.AddComponent<CAudioManagerSettings>();   // sound prefabs under Sounds/
            EngineHost.RegisterResource("Sounds/AudioPrefab", audio);
            foreach (string s in Music) Sound(s, AudioCategory.Music, 60);
            foreach (string s in Speech) Sound(s, AudioCategory.Speech, 1);
            foreach (string s in Effects) Sound(s, AudioCategory.SoundEffects, 0.5f);

            EngineHost.RegisterResource("Textures/Backgrounds/Sonnenaufgang", BlankTexture("Sonnenaufgang", 1024, 768));
            EngineHost.RegisterResource("Textures/Backgrounds/Nachthimmel", BlankTexture("Nachthimmel", 1024, 768));
            EngineHost.RegisterResource("Textures/Game/logo", Blank("logo", 256, 128));
            EngineHost.RegisterResource("Textures/Game/logo_01", Blank("logo_01", 256, 128));
        }

        /// <summary>A sound prefab: a CCategorizedAudio of its category on a silent clip.</summary>
        static void Sound(string name, AudioCategory category, float seconds)
        {
            GameObject go = EngineHost.CreatePrefab(name);
            AudioSource source = go.AddComponent<AudioSource>();
            // The clip is a silent placeholder: mono at 22050 Hz with seconds*22050 samples, so
            // its length is the seconds given (the 60 s music has 1,323,000 samples, each 0.5 s
            // effect 11,025); no samples are set, so unlike an imported asset it plays silence.
            source.clip = AudioClip.Create(name, (int)(seconds * 22050), 1, 22050, false, false);
            go.AddComponent<CCategorizedAudio>().m_AudioCategory = category;
            EngineHost.RegisterResource("Sounds/" + name, go);
        }

        static Texture2D BlankTexture(string name, int w, int h)
        {
            Texture2D tex = new Texture2D(w, h);
            tex.name = name;
            return tex;
        }

        static Sprite Blank(string name, int w, int h)
        {
            // Unity's Sprite.texture is read-only and sprites come from Sprite.Create; this code
            // sets the texture directly, and that texture holds no art.
            Sprite sprite = new Sprite();
            sprite.texture = BlankTexture(name, w, h);
            sprite.name = name;
            return sprite;
        }

        // ---------------------------------------------------------------- helpers

        static GameObject Child(GameObject parent, string name, float x, float y, float z)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.transform.localPosition = new Vector3(x, y, z);
            go.transform.localRotation = Quaternion.identity;
            return go;
        }

        static GameObject PrefabChild(GameObject prefab, string name)
        {
            GameObject go = EngineHost.CreatePrefab(name);
            go.transform.parent = prefab.transform;
            go.transform.localPosition = Vector3.zero;
            return go;
        }

        static GameObject Text(GameObject parent, string name, float x, float y, string text)
        {
            return Text(parent, name, x, y, text, 0);
        }

        static GameObject Text(GameObject parent, string name, float x, float y, string text, float z)
        {
            GameObject go = Child(parent, name, x, y, z);
            go.AddComponent<TextMesh>().text = text;
            return go;
        }

        static void Box(GameObject go, float w, float h)
        {
            go.AddComponent<BoxCollider>().size = new Vector3(w, h, 0.2f);
        }
    }
}
