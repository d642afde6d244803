/*
 * Drives the logic stack, GUI screens and buttons, elements, text boxes, error and dev overlays,
 * fade components, popups and progress bars through their public calls, with EngineHost stepping
 * frames and feeding mouse, key and screen state. The constructor resets the engine, rebuilds the
 * master manager's updater object and adds CLogicManager. Tests then add whatever other managers
 * they need. Dispose unblocks the logic manager, steps one frame, destroys all managers, and in a
 * finally block clears the registry and resets the engine. xUnit creates a new instance for each
 * test, so this setup and teardown wrap every test. A static Log records the hooks of the test
 * logics, the menu and the popup in call order, and is cleared once setup is done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The framework's logic stack, GUI and overlays, run from their public calls.
public class GuiJobTests : IDisposable
{
    /// <summary>
    /// Static, so the nested logic and popup classes can write to it; the constructor clears it for
    /// each test.
    /// </summary>
    static readonly List<string> Log = new List<string>();

    /// <summary>
    /// Lets a parent's OnChildLogicRemoved name the child that ended.
    /// </summary>
    class Result : CLogicResult
    {
        public string Name;
        public Result(string name) { Name = name; }
    }

    /// <summary>
    /// Logs each lifecycle hook under the concrete type name (A, B, C, D), so tests can assert the
    /// exact order of calls across logics.
    /// </summary>
    class Rec : CLogic
    {
        /// <summary>
        /// GetType() gives the subclass, so A logs "A.Start" and not "Rec.Start".
        /// </summary>
        string N { get { return GetType().Name; } }
        public Rec() { Result = new Result(N); }
        public override void OnParams(CLogicParams p) { base.OnParams(p); Log.Add(N + ".Params"); }
        public override void OnLoad() { base.OnLoad(); Log.Add(N + ".Load"); }
        public override void OnStart() { Log.Add(N + ".Start"); }
        public override void OnUpdate() { Log.Add(N + ".Update"); }
        public override void OnEnd() { Log.Add(N + ".End"); }
        /// <summary>
        /// The cast holds because every Rec sets a Result in its constructor.
        /// </summary>
        public override void OnChildLogicRemoved(CLogicResult r) { Log.Add(N + ".Child:" + ((Result)r).Name); }
    }
    /// <summary>
    /// Four logics that differ only by name, for telling stack positions apart in the log.
    /// </summary>
    class A : Rec { }
    class B : Rec { }
    class C : Rec { }
    class D : Rec { }

    /// <summary>
    /// Throws only on its first update; the flag keeps later updates quiet once the error overlay
    /// has taken over.
    /// </summary>
    class Failing : CLogic
    {
        bool m_Thrown;
        public override void OnUpdate()
        {
            if (!m_Thrown) { m_Thrown = true; throw new InvalidOperationException("boom"); }
        }
    }

    /// <summary>
    /// GUI logic that logs the event identifier of each button press and release routed to it.
    /// </summary>
    class Menu : CLogicGui
    {
        public override void OnGuiButtonPressed(CGuiButton b, string id) { Log.Add("pressed " + id); }
        public override void OnGuiButtonReleased(CGuiButton b, string id) { Log.Add("released " + id); }
    }

    /// <summary>
    /// Popup that logs the end of each fade-in ("in") and each finished fade-out ("out").
    /// </summary>
    class Popup : CPopupObjectBase
    {
        public Popup(CGuiElement root) : base(root) { }
        protected override void OnFadeInEnd() { Log.Add("in"); }
        protected override void OnFadeOutDone() { Log.Add("out"); }
    }

    public GuiJobTests()
    {
        // Instance is touched before the reset, so anything it builds on first access is wiped,
        // and the updater object is then rebuilt by hand.
        CDralaviaMasterManager master = CDralaviaMasterManager.Instance;
        EngineHost.Reset();
        new GameObject("MasterManagerUpdater").AddComponent<CDralaviaMasterManagerUpdater>();
        master.AddManager<CLogicManager>("LogicManager");
        EngineHost.Step(); // the manager clock's first delta after a reset
        Log.Clear();
    }

    public void Dispose()
    {
        try
        {
            CLogicManager lm = CLogicManager.Instance;
            if (lm != null) // null once a test quit or removed it
            {
                // Unblocks first, so a test that left the manager blocked has its queued commands
                // carried out in the next frame.
                lm.BlockManager(false);
                EngineHost.Step();
                // Every logic that is left is flagged as screen-initialised before the managers
                // are torn down.
                foreach (CLogic l in lm.LogicList)
                    l.m_bScreenInit = true;
            }
            CDralaviaMasterManager.Instance.DestroyAllManagers();
        }
        finally
        {
            // Runs even if teardown threw, so the next test starts with an empty manager registry
            // and a reset engine.
            CDralaviaMasterManager.Instance.Managers.Clear();
            EngineHost.Reset();
        }
    }

    static T Add<T>(string name) where T : CDralaviaManagerBase, new()
    {
        return CDralaviaMasterManager.Instance.AddManager<T>(name);
    }

    static void Steps(int n)
    {
        for (int i = 0; i < n; i++)
            EngineHost.Step();
    }

    // A GUI logic whose scene builds a screen (CGuiCreator) with the given elements under GuiNull.
    static Menu ShowMenu(Action<GameObject> build)
    {
        // Level 5, "Menu", builds a GUI screen when loaded and hands its GuiNull child to the
        // test's build callback.
        EngineHost.RegisterLevel(5, "Menu", () => build(CUnityUtils.FindGameObject(CGuiCreator.CreateGuiScreen(null), "GuiNull")));
        // AddLogic only queues the logic, so setting GuiScene afterwards still takes effect before
        // the first frame.
        Menu menu = CLogicManager.Instance.AddLogic<Menu>();
        menu.GuiScene = "Menu";
        EngineHost.Step(); // added; its scene loads at the end of the frame
        Assert.False(menu.m_bScreenInit);
        EngineHost.Step(); // the screen starts, joins the logic, the logic starts
        Assert.True(menu.m_bScreenInit);
        return menu;
    }

    static T Child<T>(GameObject parent, string name, Vector3 pos) where T : Component
    {
        // New child object at the given local position, with the requested component added.
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = pos;
        return go.AddComponent<T>();
    }

    static void Click(Vector3 world)
    {
        // World coordinates shift by (512, 384) to screen pixels: world (10, 10) becomes mouse
        // (522, 394), and the origin is (512, 384).
        EngineHost.SetMousePosition(new Vector3(world.x + 512f, world.y + 384f, 0f));
        // Press on one frame and release on the next, so the press and the release are seen as
        // separate events.
        EngineHost.SetMouseButton(0, true);
        EngineHost.Step();
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step();
    }

    [Fact]
    public void LogicStack_QueuesCommands_BlocksForExclusive_RemovesFromTop()
    {
        CLogicManager lm = CLogicManager.Instance;
        List<string> heard = new List<string>();
        // The listener gets each logic with its event name, for example "A:ADD" or "C:END".
        lm.AddListener((l, e) => heard.Add(l.GetType().Name + ":" + e));
        CLogicParams p = new CLogicParams();
        p.m_Identifier = "a";
        A a = lm.AddLogic<A>(p);
        // Adding is queued: the stack is still empty, yet the listener has already heard ADD.
        Assert.Equal(0, lm.NumLogics);
        Assert.Equal(new[] { "A:ADD" }, heard);
        EngineHost.Step();
        Assert.Same(a, lm.GetLogicByIdentifier("a"));
        // One frame takes a new logic through Params, Load, Start and its first Update.
        Assert.Equal(new[] { "A.Params", "A.Load", "A.Start", "A.Update" }, Log);

        lm.BlockManager(true);
        lm.RemoveAllLogics(); // dropped while blocked; the frame goes on
        Log.Clear();
        EngineHost.Step();
        lm.BlockManager(false);
        // A is still present and updating, so RemoveAllLogics had no effect while the manager was
        // blocked.
        Assert.Equal(new[] { "A.Update" }, Log);

        // B is exclusive and C is added above it in the same frame.
        B b = lm.AddLogicExclusive<B>();
        lm.AddLogic<C>();
        Log.Clear();
        EngineHost.Step();
        // Both B and C load and start, but only the exclusive B gets Update; neither A below nor C
        // above does.
        Assert.Equal(new[] { "B.Params", "B.Load", "C.Params", "C.Load", "B.Start", "C.Start", "B.Update" }, Log);

        // Removing B also removes C above it, top first: B hears C's removal, C ends, then A hears
        // B's removal and B ends. After that A updates again.
        lm.RemoveLogic(b);
        Log.Clear();
        heard.Clear();
        EngineHost.Step();
        Assert.Equal(new[] { "B.Child:C", "C.End", "A.Child:B", "B.End", "A.Update" }, Log);
        Assert.Equal(new[] { "C:END", "B:END" }, heard);

        // D takes A's place, and C is stacked above D.
        D d = lm.ChangeLogic<D>(typeof(A));
        lm.AddLogic<C>();
        EngineHost.Step();
        // Removes everything above d, here C, so d is left alone on the stack.
        lm.RemoveLogicAfter(d);
        EngineHost.Step();
        Assert.Equal(new CLogic[] { d }, lm.LogicList);
        lm.RemoveAllLogics();
        EngineHost.Step();
        Assert.Equal(0, lm.NumLogics);

        EngineHost.RegisterLevel(3, "LogicScene", () => new GameObject("FromScene"));
        // Setting Scene on a queued logic makes the next frame load level 3, which creates
        // FromScene.
        lm.AddLogic<A>().Scene = "LogicScene";
        EngineHost.Step();
        Assert.Equal("LogicScene", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("FromScene"));

        // Removed while a GUI logic still waits for its screen, which no frame will bring: it returns.
        lm.AddLogic<Menu>();
        EngineHost.Step();
        // Removal runs on a background thread with a 5 s join, so a hang fails the test instead of
        // stalling the test run.
        System.Threading.Thread removal = new System.Threading.Thread(() => CDralaviaMasterManager.Instance.RemoveManager("LogicManager"));
        removal.IsBackground = true;
        removal.Start();
        Assert.True(removal.Join(5000));
        Assert.Null(CLogicManager.Instance);
    }

    [Fact]
    public void GuiScreen_RoutesButtonEventsToItsLogic_AndGoesWithIt()
    {
        // Clicks reach buttons only through the input manager, which this test adds itself.
        Add<CInputManager>("InputManager");
        Menu menu = ShowMenu(root =>
        {
            // CreateGuiButton places a child named "GuiButton" under the screen's GuiNull.
            CGuiCreator.CreateGuiButton(root);
            root.transform.Find("GuiButton").GetComponent<CGuiButton>().EventIdentifier = "Play";
        });
        Click(new Vector3(10f, 10f, 0f));
        // The press and the release both reach the Menu logic that owns the screen.
        Assert.Equal(new[] { "pressed Play", "released Play" }, Log);

        CLogicManager.Instance.RemoveLogic(menu);
        EngineHost.Step();
        // Removing the logic also removes its screen, so no "GuiScreen" object is left.
        Assert.Equal(0, CLogicManager.Instance.NumLogics);
        Assert.Null(GameObject.Find("GuiScreen"));
    }

    [Fact]
    public void GuiButtons_PriorityPressSoundRadioGroupAndBackKey()
    {
        Add<CInputManager>("InputManager");
        // The audio settings prefab and the "Click" sound are registered under Sounds/ for
        // CAudioManager to find.
        GameObject settings = EngineHost.CreatePrefab("AudioPrefab");
        settings.AddComponent<CAudioManagerSettings>();
        EngineHost.RegisterResource("Sounds/AudioPrefab", settings);
        GameObject sound = EngineHost.CreatePrefab("Click");
        sound.AddComponent<AudioSource>().clip = AudioClip.Create("Click", 44100, 1, 44100, false, false);
        sound.AddComponent<CCategorizedAudio>();
        EngineHost.RegisterResource("Sounds/Click", sound);
        CAudioManager audio = Add<CAudioManager>("AudioManager");
        // Without a default press sound, only a button with its own SfxPress makes a sound.
        CGuiButton.SfxPressDefault = null;

        CGuiButton optA = null, optB = null;
        ShowMenu(root =>
        {
            // Low and High overlap at the origin; High has priority 2 against Low's 1.
            foreach (string n in new[] { "Low", "High" })
            {
                CGuiButton b = Child<CGuiButton>(root, n, Vector3.zero);
                b.EventIdentifier = n;
                b.Priority = n == "Low" ? 1f : 2f;
            }
            root.transform.Find("High").GetComponent<CGuiButton>().SfxPress = "Click";
            // OptA and OptB form a radio group at x -300 and -150, with OptA selected at the
            // start.
            GameObject group = CGuiCreator.CreateGuiButtonGroup(root);
            optA = Child<CGuiButton>(group, "OptA", new Vector3(-300f, 0f, 0f));
            optB = Child<CGuiButton>(group, "OptB", new Vector3(-150f, 0f, 0f));
            optA.IsGroupButton = optB.IsGroupButton = true;
            optA.EventIdentifier = "OptA";
            optB.EventIdentifier = "OptB";
            optA.Selected = true;
            Child<CGuiBackButton>(root, "Back", new Vector3(300f, 0f, 0f)).EventIdentifier = "Back";
            // A second back button that is not rendered; Escape must not reach it.
            CGuiBackButton hidden = Child<CGuiBackButton>(root, "HiddenBack", new Vector3(300f, 100f, 0f));
            hidden.EventIdentifier = "HiddenBack";
            hidden.RenderActive = false;
        });
        Assert.True(optA.Selected);

        // Only High handles the click at the origin, so Low never shows in the log, and High's
        // SfxPress plays.
        Click(Vector3.zero);
        Assert.True(audio.IsPlaying("Click"));
        Click(new Vector3(-150f, 0f, 0f)); // no sound of its own and no default
        // Selecting OptB clears OptA in the same group.
        Assert.False(optA.Selected);
        Assert.True(optB.Selected);
        // Escape pressed then released only yields "released Back", with no press event, and
        // nothing from HiddenBack.
        EngineHost.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        EngineHost.SetKey(KeyCode.Escape, false);
        EngineHost.Step();
        Assert.Equal(new[] { "pressed High", "released High", "pressed OptB", "released OptB", "released Back" }, Log);
    }

    [Fact]
    public void GuiElements_HitTestsInheritedFlagsAndAspectTranslation()
    {
        // A 16:9 screen, where the position adjustment differs from the 4:3 layout that Click's
        // 512 x 384 offset assumes.
        EngineHost.SetScreen(1920, 1080);
        Add<CGuiManager>("GuiManager");
        CGuiElement panel = null, adjusted = null;
        CGuiImage image = null;
        ShowMenu(root =>
        {
            // Panel of 200 x 100 at the origin, with an image child at x 200, outside the panel's
            // own area.
            panel = Child<CGuiElement>(root, "Panel", Vector3.zero);
            panel.Size = new Vector2(200f, 100f);
            image = CGuiCreator.CreateGuiImage(panel.gameObject).GetComponent<CGuiImage>();
            image.transform.localPosition = new Vector3(200f, 0f, 0f);
            adjusted = Child<CGuiElement>(root, "Adjusted", new Vector3(500f, 0f, 0f));
            // 500 - 512 + 682.67 gives about 670.67 on x.
            adjusted.gameObject.AddComponent<CGuiPositionAdjComponent>();
        });
        // 16:9 keeps the distance to the nearer edge: 500 - 512 + 384 * 16 / 9.
        Assert.Equal(500f - 512f + 384f * 16f / 9f, adjusted.transform.position.x, 2);

        Vector3 onImage = panel.GetCamera().WorldToScreenPoint(image.transform.position);
        // The point lies on the child image, not on the panel, so only the hit test that includes
        // children succeeds.
        Assert.False(panel.HitTest(onImage));
        Assert.True(panel.HitTestSelfAndChilds(onImage));

        panel.Enabled = false;
        panel.RenderActive = false;
        // Enabled and RenderActive pass to children on the next frame, and so does the child's
        // MeshRenderer.
        EngineHost.Step();
        Assert.False(image.Enabled);
        Assert.False(image.RenderActive);
        Assert.False(image.GetComponent<MeshRenderer>().enabled);
        // Turning rendering back on shows the child's renderer again after one frame.
        panel.RenderActive = true;
        EngineHost.Step();
        Assert.True(image.GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void GuiImagesAndTextBoxes_SizeTextLocaAndFit()
    {
        // One text, id 7, with "{0} gems" in English and "{0} Steine" in German.
        string xml = "<texts languages=\"en;de\"><text><id_text>7</id_text><en>{0} gems</en><de>{0} Steine</de></text></texts>";
        string path = Path.Combine(Path.GetTempPath(), "gui_texts_" + Guid.NewGuid().ToString("N") + ".xml");
        File.WriteAllText(path, xml);
        CDralaviaLocaXmlIO.XmlPath = path;
        Dralavia.Xml.XmlDocument doc = new Dralavia.Xml.XmlDocument();
        doc.LoadXml(xml);
        // The texts are loaded from the parsed document, so the file can be deleted at once.
        CDralaviaLocaXmlIO.GetInstance().ReloadLocaData(doc);
        CDralaviaLocaXmlIO.GetInstance().Language = "en";
        File.Delete(path);

        CGuiImage image = CGuiCreator.CreateGuiImage(null).GetComponent<CGuiImage>();
        CGuiImageSliced sliced = CGuiCreator.CreateGuiImageSliced(null).GetComponent<CGuiImageSliced>();
        CGuiTextBox box = CGuiCreator.CreateGuiTextBox(null).GetComponent<CGuiTextBox>();
        EngineHost.Step();
        tk2dSpriteDefinition def = new tk2dSpriteDefinition();
        // A 64 x 32 sprite definition; with scale 2 it gives a 128 x 64 image size.
        def.positions = new[] { new Vector3(0f, 0f, 0f), new Vector3(64f, 0f, 0f), new Vector3(64f, 32f, 0f), new Vector3(0f, 32f, 0f) };
        image.Sprite.collection = new GameObject("Sprites").AddComponent<tk2dSpriteCollectionData>();
        image.Sprite.collection.spriteDefinitions = new[] { def };
        image.Sprite.scale = new Vector3(2f, 2f, 1f);
        image.RecalculateSize();
        Assert.Equal(new Vector2(128f, 64f), image.Size);
        // Left alignment moves the anchor by 32 on x for this 64-wide definition.
        image.AlignH = CGuiElement.EAlignH.Left;
        Assert.Equal(32f, image.Sprite.AnchorOffset.x);
        Assert.NotNull(sliced.SlicedSprite);

        box.Text = "Hello";
        Assert.Equal("Hello", box.m_TextMesh.text);
        // Looks up id 7 in English and formats it with 3, giving "3 gems".
        box.SetTextParameters(7, new object[] { 3 });
        Assert.Equal("3 gems", box.m_TextMesh.text);
        box.LocaId = 7;
        // Once LocaId is set, the overload without an id formats that same text: 12 gives "12
        // gems".
        box.SetTextParameters(new object[] { 12 });
        Assert.Equal("12 gems", box.m_TextMesh.text);

        box.Size = new Vector2(3f, 1f);
        box.Text = "twelve chars";
        // FitToSize shrinks the text to fit the 3 x 1 box; its x scale ends between 0.45 and 0.5.
        box.FitToSize();
        Assert.True(box.CheckDimensions());
        Assert.InRange(box.Scale.x, 0.45f, 0.5f);
    }

    [Fact]
    public void ErrorOverlay_ShowsLogicException_Fire1DismissesOrQuits()
    {
        CLogicManager lm = CLogicManager.Instance;
        // The overlay's font is found as an object named ErrorFont, which needs a material to
        // render.
        CLogicShowError.FontName = "ErrorFont";
        new GameObject("ErrorFont").AddComponent<tk2dFontData>().material = new Material("font");
        EngineHost.SetMouseButton(0, true); // held from before the overlay shows: it stays
        lm.AddLogic<Failing>();
        // Within four frames the exception from Failing opens CLogicShowError as the only
        // exclusive logic, showing the message "boom".
        Steps(4);
        Assert.NotNull(lm.GetLogic<CLogicShowError>());
        Assert.Equal(1, lm.NumExclusiveLogics);
        Assert.Contains("boom", GameObject.Find("GuiScreen").GetComponentInChildren<tk2dTextMesh>().text);

        // Release, then a fresh press held for two frames, dismisses the overlay and removes its
        // screen.
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step();
        EngineHost.SetMouseButton(0, true);
        Steps(2);
        EngineHost.SetMouseButton(0, false);
        Assert.Null(lm.GetLogic<CLogicShowError>());
        Assert.Equal(0, lm.NumExclusiveLogics);
        Assert.Null(GameObject.Find("GuiScreen"));

        // The second parameter set to true makes dismissing the overlay quit instead of closing
        // it.
        lm.AddLogicExclusive<CLogicShowError>(new CLogicShowErrorParams("fatal", true));
        // Two frames without input request no quit; the next press does.
        Steps(2);
        Assert.False(EngineHost.QuitRequested);
        EngineHost.SetMouseButton(0, true);
        EngineHost.Step();
        Assert.True(EngineHost.QuitRequested);
        Assert.Null(CLogicManager.Instance); // the quit removed it, blocked as it was
    }

    [Fact]
    public void DevOverlay_ShowsFpsAndOutputText()
    {
        CDevManager dev = Add<CDevManager>("DevManager");
        // The FPS box shows the frame rate with one decimal, followed by InfoText.
        dev.EnableFpsText = true;
        dev.InfoText = "info";
        Steps(70);
        CGuiTextBox fps = GameObject.Find("FpsText").GetComponent<CGuiTextBox>();
        // ToString("F1") follows the current culture, as the overlay's own text presumably does;
        // after 70 steps the rate reads 60.0.
        Assert.Equal(60f.ToString("F1") + " info", fps.Text);
        dev.ShowOutputText("saved");
        Assert.Equal("saved", GameObject.Find("OutputText").GetComponent<GUIText>().text);
        // 10 s at 1/60 s per step is 600 steps; one more clears the text.
        Steps(601);  // its 10 s run out
        Assert.Equal("", GameObject.Find("OutputText").GetComponent<GUIText>().text);

        // Turning the GUI off disables both the FPS box and the shared static error text.
        dev.GUIActive = false;
        Assert.False(fps.enabled);
        Assert.False(CDevManager.errorText.enabled);
    }

    [Fact]
    public void FadeComponents_FadeAlphaAndAdjustedPosition()
    {
        GameObject go = new GameObject("Fader");
        go.AddComponent<MeshRenderer>().material = new Material("m");
        CFadeInComponentAlpha alpha = go.AddComponent<CFadeInComponentAlpha>();
        // Speed 2 means alpha changes by 2 per second.
        alpha.m_fFadeSpeed = 2f;
        EngineHost.Step();
        alpha.FadeTo(1f);
        // 15 steps of 1/60 s is 0.25 s, times 2 gives alpha 0.5 in _ColorFactor, still fading.
        Steps(15);
        Assert.True(alpha.IsFading());
        Assert.Equal(0.5f, go.GetComponent<MeshRenderer>().material.GetColor("_ColorFactor").a, 3);
        // After 30 steps alpha reaches 1 and the fade stops.
        Steps(15);
        Assert.False(alpha.IsFading());
        Assert.Equal(1f, go.GetComponent<MeshRenderer>().material.GetColor("_ColorFactor").a, 3);

        EngineHost.SetScreen(1920, 1080);
        Add<CGuiManager>("GuiManager");
        GameObject mover = new GameObject("Mover");
        mover.AddComponent<CGuiPositionAdjComponent>();
        CFadeInComponentPosition position = mover.AddComponent<CFadeInComponentPosition>();
        position.m_vEndPos = new Vector3(500f, 100f, 0f);
        EngineHost.Step();
        // With true the position jumps at once to half of (500, 100), which is (250, 50). x is
        // then adjusted for 16:9: 250 - 512 + 682.67 gives about 420.67.
        position.FadeTo(0.5f, true);
        Assert.Equal(250f - 512f + 384f * 16f / 9f, mover.transform.localPosition.x, 3);
        Assert.Equal(50f, mover.transform.localPosition.y, 3);
    }

    [Fact]
    public void PopupAndProgressBars_FadeStatesAndBorders()
    {
        CGuiElement root = new GameObject("PopupRoot").AddComponent<CGuiElement>();
        // The popup's root starts disabled.
        root.Enabled = false;
        Popup popup = new Popup(root);
        popup.Activate("target");
        // Three updates of 0.2 s, 0.6 s in all, end in FADED_IN with the root enabled.
        for (int i = 0; i < 3; i++)
            popup.Update(0.2f);
        Assert.Equal(CPopupObjectBase.EState.FADED_IN, popup.m_eState);
        Assert.True(root.Enabled);
        popup.Deactivate();
        // A single 0.2 s update after Deactivate ends the fade-out, disabling the root.
        popup.Update(0.2f);
        Assert.False(root.Enabled);
        Assert.False(popup.IsActive());
        // The log opens with an "out" that comes before the fade-in.
        Assert.Equal(new[] { "out", "in", "out" }, Log);

        Mesh mesh = Quad();
        CGuiImage background = new GameObject("Background").AddComponent<CGuiImage>();
        CProgressBarWithBG bar = new CProgressBarWithBG();
        bar.Init(background, mesh, false, EUVMode.GROW_LEFT_TO_RIGHT, EVertMode.GROW_LEFT_TO_RIGHT);
        // Value 100 between the borders 50 and 150 is half full: the right vertex moves to x 50 of
        // 100, and u to 0.5.
        bar.SetBorders(50f, 150f);
        bar.SetValue(100f);
        Assert.Equal(50f, mesh.vertices[1].x);
        Assert.Equal(0.5f, mesh.uv[1].x);
        bar.Visible = false;
        // Hiding the bar also hides its background image.
        Assert.False(background.RenderActive);
        Assert.False(bar.Visible);

        CProgressBar inverse = new CProgressBar();
        inverse.Init(mesh = Quad(), true, EUVMode.GROW_LEFT_TO_RIGHT, EVertMode.GROW_LEFT_TO_RIGHT);
        inverse.SetValueNormalized(0.2f, 0.6f); // inverted: 0.4 to 0.8
        // Inverted, 0.2 to 0.6 becomes 1 - 0.6 to 1 - 0.2, so x runs from 40 to 80.
        Assert.Equal(40f, mesh.vertices[0].x, 3);
        Assert.Equal(80f, mesh.vertices[1].x, 3);
        CProgressBar fromRight = new CProgressBar();
        fromRight.Init(mesh = Quad(), false, EUVMode.GROW_LEFT_TO_RIGHT, EVertMode.GROW_RIGHT_TO_LEFT);
        fromRight.SetValueNormalized(0.25f);
        // Growing from the right, 0.25 covers x 75 to 100.
        Assert.Equal(75f, mesh.vertices[0].x, 3);
        Assert.Equal(100f, mesh.vertices[1].x, 3);
    }

    /// <summary>
    /// A 100 x 20 quad whose vertices 0 and 1 form the top edge, with u running from 0 to 1.
    /// </summary>
    static Mesh Quad()
    {
        Mesh mesh = new Mesh();
        mesh.vertices = new[] { new Vector3(0f, 0f, 0f), new Vector3(100f, 0f, 0f), new Vector3(0f, -20f, 0f), new Vector3(100f, -20f, 0f) };
        mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
        return mesh;
    }
}
