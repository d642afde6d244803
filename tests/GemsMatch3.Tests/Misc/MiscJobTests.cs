/*
 * Exercises the 2D camera rigs, effect quality scaling, effect cloning, per-frame effects on a
 * sprite, the event dispatcher, level-load persistence and clip lookup by name, all through public
 * calls. Most tests start from FreshEngine, which resets the host and adds the manager updater so
 * components get frame updates as EngineHost.Step advances. Results are read after a fixed number
 * of steps, and Near allows for float error. The dispatcher test needs no engine because the
 * dispatcher is a plain object.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Jobs of tk2dRuntime through their public calls: camera rigs, scene-effect quality,
// effects, the event dispatcher and small components.
public class MiscJobTests
{
    // A clean engine with the manager updater, as CDralaviaMasterManager makes it in the game.
    static void FreshEngine()
    {
        CDralaviaMasterManager master = CDralaviaMasterManager.Instance;
        EngineHost.Reset();
        // The updater is added after Reset so it belongs to the fresh scene; the Step runs its
        // first frame before the test body.
        new GameObject("MasterManagerUpdater").AddComponent<CDralaviaMasterManagerUpdater>();
        EngineHost.Step();
    }

    static void Steps(int n)
    {
        for (int i = 0; i < n; i++) EngineHost.Step();
    }

    static void Near(float expected, float actual, float tolerance)
    {
        Assert.True(Mathf.Abs(expected - actual) <= tolerance, "expected " + expected + " got " + actual);
    }

    [Fact]
    public void Camera2D_ActivateKeepsSizeAndPositionInsideTheArena()
    {
        FreshEngine();
        CCamera2D cam = CCamera2D.Instance;
        // Arena 1000x500 at aspect 4/3: the largest size that fits is 250.
        cam.Activate(new Vector2(-500, -250), new Vector2(500, 250), CameraType.Vertical, 400f);
        // The half height 250 caps the size; the half width 500 at aspect 4/3 would allow 375, and
        // 400 was asked.
        Assert.Equal(250f, Camera.main.orthographicSize);

        // (1000,1000) is clamped: x to 500 - 250 * 4/3 ≈ 166.7, y to 0 since the view fills the
        // whole arena height.
        Vector2 target = cam.SetCameraPosition(new Vector2(1000, 1000));
        Near(500 - 250 * 4f / 3f, target.x, 0.01f);
        Assert.Equal(0f, target.y);
        EngineHost.Step();
        Near(target.x, cam.transform.position.x, 0.01f);
        Assert.Equal(-500f, cam.transform.position.z);

        cam.SetCameraOrthoSize(150f);
        EngineHost.Step();
        Assert.Equal(150f, Camera.main.orthographicSize);
        target = cam.SetCameraPosition(new Vector2(-1000, -1000));
        EngineHost.Step();
        // At size 150 the half width is 200, so the lower-left clamp is x = -500 + 200 = -300 and
        // y = -250 + 150 = -100.
        Near(-300f, cam.transform.position.x, 0.01f);
        Near(-100f, cam.transform.position.y, 0.01f);

        // Zooming out to 250 pulls the camera back inside the arena.
        cam.SetCameraOrthoSize(250f);
        Steps(2);
        // At size 250 the half width is 333.3, so x is clamped to -166.7 and y back to 0.
        Near(-500 + 250 * 4f / 3f, cam.transform.position.x, 0.01f);
        Near(0f, cam.transform.position.y, 0.01f);

        // A smaller arena with the same size asked for: 600x300 fits at most 150.
        cam.Activate(new Vector2(-300, -150), new Vector2(300, 150), CameraType.Vertical, 250f);
        // For 600x300 the half height 150 caps the size; the half width 300 / (4/3) = 225 does
        // not.
        Assert.Equal(150f, Camera.main.orthographicSize);
    }

    [Fact]
    public void Camera2DSmooth_EasesKeepsOffTheBorderBandAndFollowsTheFixScrollPath()
    {
        FreshEngine();
        CCamera2DSmooth cam = CCamera2DSmooth.Instance;
        // Border band 20, size and position eased at a quarter of the default speed.
        cam.Activate(new Vector2(-500, -500), new Vector2(500, 500), 20f, 1f, 0.25f, 0.25f, 200f, false, 17);
        // Activate sets the size at once; only later changes are eased.
        Assert.Equal(200f, Camera.main.orthographicSize);

        cam.SetCameraOrthoSize(100f);
        EngineHost.Step();
        float size = Camera.main.orthographicSize;
        Assert.True(size > 100f && size < 200f, "eased size " + size);
        Steps(120);
        // 120 steps bring the eased size to within half a unit of 100.
        Near(100f, Camera.main.orthographicSize, 0.5f);

        // The right limit at size 100 is 500 - 133.3; the camera is pushed back out of the band.
        float maxX = 500f - 100f * 4f / 3f;
        cam.SetCameraPosition(new Vector2(1000, 0));
        Steps(900);
        float x = cam.transform.position.x;
        // After 900 steps x settles between maxX - 21 and maxX - 1, that is, about the 20-unit
        // band below the limit.
        Assert.True(x < maxX - 1f && x > maxX - 21f, "x " + x);

        cam.ActivateFixScrolling(new Vector2(-400, -300), new Vector2(400, -100));
        EngineHost.Step();
        x = cam.transform.position.x;
        // The path runs from (-400,-300) to (400,-100), slope 200 / 800 = 0.25; the expected y is
        // the path's y at the current x, plus 100.
        Near(-300f + (x + 400f) * 0.25f + 100f, cam.transform.position.y, 0.01f);
    }

    [Fact]
    public void SceneManager_FpsTestScalesTheThreePriorityLists()
    {
        FreshEngine();
        // The test expects the host's frames to follow this rate, so the quality test measures 20
        // fps.
        Application.targetFrameRate = 20;
        CSceneManager manager = CDralaviaMasterManager.Instance.AddManager<CSceneManager>("SceneManager");
        try
        {
            GameObject scene = new GameObject("Scene");
            CSceneControl control = scene.AddComponent<CSceneControl>();
            ParticleSystem high = Effect(scene, "High"), normal = Effect(scene, "Normal"), low = Effect(scene, "Low");
            control.HighPrioEffects = new GameObject[] { high.gameObject };
            control.NormalPrioEffects = new GameObject[] { normal.gameObject };
            control.LowPrioEffects = new GameObject[] { low.gameObject };
            EngineHost.Step();
            Assert.Same(control, manager.SceneControl);

            // 20 fps for five seconds gives the index 2/3, and each list its own factor.
            manager.StartDeviceQualityTest();
            // 110 steps at 20 fps is 5.5 seconds, longer than the five-second test.
            Steps(110);
            float index = 2f / 3f;
            Near(index, manager.CustomPerformanceIndex, 0.001f);
            // With index 2/3 and base rate 10: low 6.67, normal 10 * (0.67 * 0.667 + 0.33) ≈ 7.77,
            // high 10 * (0.5 * 0.667 + 0.5) ≈ 8.33.
            Near(10f * index, low.emissionRate, 0.01f);
            Near(10f * (0.67f * index + 0.33f), normal.emissionRate, 0.01f);
            Near(10f * (0.5f * index + 0.5f), high.emissionRate, 0.01f);

            // A custom index at the minimum undoes the old scaling first; low effects go off.
            manager.CustomPerformanceIndex = 0.4f;
            // The expected rates equal the factors at index 0 (normal 10 * 0.33 = 3.3, high 10 *
            // 0.5 = 5), so the 0.4 minimum maps to zero in the scaling; low is switched off and
            // restored to its unscaled 10.
            Assert.False(low.gameObject.activeSelf);
            Near(10f, low.emissionRate, 0.01f);
            Near(3.3f, normal.emissionRate, 0.01f);
            Near(5f, high.emissionRate, 0.01f);
        }
        finally
        {
            // The master manager is a shared singleton, so the scene manager is removed even if an
            // assertion fails.
            CDralaviaMasterManager.Instance.RemoveManager("SceneManager");
        }
    }

    /// <summary>
    /// Each effect starts at emission rate 10, the base that the expected scaled rates are computed
    /// from.
    /// </summary>
    static ParticleSystem Effect(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        ParticleSystem ps = go.AddComponent<ParticleSystem>();
        ps.emissionRate = 10f;
        return ps;
    }

    [Fact]
    public void EffectControl_StartsACloneThatDestroysItselfAfterItsLifetime()
    {
        FreshEngine();
        GameObject holder = new GameObject("Effects");
        GameObject spark = new GameObject("Spark");
        spark.transform.parent = holder.transform;
        ParticleSystem ps = spark.AddComponent<ParticleSystem>();
        ps.duration = 1f;
        ps.startLifetime = 0.5f;
        CEffectControl control = holder.AddComponent<CEffectControl>();
        control.EffectObjects = new GameObject[] { spark };
        EngineHost.Step();
        // The template is deactivated on the first frame; only clones play.
        Assert.False(spark.activeSelf);

        control.StartEffect(7);
        Transform clone = holder.transform.Find("Spark(Clone)");
        Assert.NotNull(clone);
        Assert.True(clone.gameObject.activeInHierarchy);
        // Lifetime 1.5 is the duration 1 plus the start lifetime 0.5.
        Assert.Equal(1.5f, clone.GetComponent<CAutoDestruct>().LifeTime);

        Steps(80);
        // At 60 steps a second (see the rotation test), 80 steps is about 1.33 s, still inside the
        // lifetime.
        Assert.True(clone != null);
        Steps(20);
        // 100 steps is about 1.67 s, past 1.5, so the clone has been destroyed while the template
        // remains.
        Assert.True(clone == null);
        Assert.True(spark != null);
    }

    /// <summary>
    /// The overrides count calls instead of rebuilding the mesh, so the test sees how often each
    /// kind of update is requested.
    /// </summary>
    class CountingSprite : tk2dSprite
    {
        public int colorUpdates, vertexUpdates;
        public override void UpdateColors() { colorUpdates++; }
        public override void UpdateVertices() { vertexUpdates++; }
    }

    [Fact]
    public void RotateUVShiftAndSpriteColorUpdate_FollowTheClock()
    {
        FreshEngine();
        GameObject go = new GameObject("Fx");
        go.AddComponent<CommonUnity.CRotate>().AnglePerSec = new Vector3(0, 0, 90);
        go.AddComponent<MeshRenderer>();
        CUVShift shift = go.AddComponent<CUVShift>();
        shift.Animated = true;
        shift.Speed = new Vector2(0.5f, 0.25f);
        CountingSprite sprite = go.AddComponent<CountingSprite>();
        go.AddComponent<CSpriteColorUpdate>();

        Steps(60);
        // 60 steps at 90 degrees a second turn the x axis onto y.
        Vector3 right = go.transform.rotation * new Vector3(1, 0, 0);
        Near(0f, right.x, 0.001f);
        Near(1f, right.y, 0.001f);
        Vector2 offset = go.renderer.material.GetTextureOffset("_MainTex");
        // The offset moves by minus the speed per second: one second gives (-0.5, -0.25).
        Near(-0.5f, offset.x, 0.001f);
        Near(-0.25f, offset.y, 0.001f);
        // The first frame pushes the colours once; nothing changed since.
        Assert.Equal(1, sprite.colorUpdates);
        Assert.Equal(0, sprite.vertexUpdates);

        shift.TexOffset = new Vector2(-99.9f, 0f);
        shift.Speed = new Vector2(60f, 0f);
        sprite.color = Color.red;
        sprite.scale = new Vector3(2, 2, 2);
        // The counters are reset so the next step counts only updates caused by the red colour and
        // the doubled scale: one of each.
        sprite.colorUpdates = sprite.vertexUpdates = 0;
        EngineHost.Step();
        Assert.Equal(Vector2.zero, go.renderer.material.GetTextureOffset("_MainTex"));
        Assert.Equal(1, sprite.colorUpdates);
        Assert.Equal(1, sprite.vertexUpdates);
    }

    /// <summary>
    /// Logs its name plus the event id, then runs an optional callback used to change the
    /// dispatcher during a dispatch.
    /// </summary>
    class Listener : IDralaviaEventListener
    {
        public List<string> log;
        public string name;
        public System.Action onEvent;
        public void OnDralaviaEvent(object aSource, int aEventId, object aEventData)
        {
            log.Add(name + aEventId);
            if (onEvent != null) onEvent();
        }
    }

    [Fact]
    public void EventDispatcher_ListenerChangesDuringADispatchTakeEffectAfterIt()
    {
        List<string> log = new List<string>();
        CDralaviaEventDispatcher dispatcher = new CDralaviaEventDispatcher();
        Listener a = new Listener { log = log, name = "a" };
        Listener b = new Listener { log = log, name = "b" };
        Listener c = new Listener { log = log, name = "c" };
        dispatcher.AddDralaviaEventListener(a);
        dispatcher.AddDralaviaEventListener(c);
        // The callback clears itself so it runs once, then adds b, removes c and dispatches 9
        // while event 1 is still being delivered.
        a.onEvent = delegate
        {
            a.onEvent = null;
            dispatcher.AddDralaviaEventListener(b);
            dispatcher.RemoveDralaviaEventListener(c);
            dispatcher.DispatchDralaviaEvent(9); // nested, with the changes still pending
        };

        dispatcher.DispatchDralaviaEvent(1);
        dispatcher.DispatchDralaviaEvent(2);
        // Event 9 still reaches c, and b does not get it; c also gets the rest of event 1; by
        // event 2 c is gone and b follows a.
        Assert.Equal(new string[] { "a1", "a9", "c9", "c1", "a2", "b2" }, log.ToArray());
    }

    [Fact]
    public void DontDestroyOnLoad_KeepsItsObjectAcrossALevelLoad()
    {
        FreshEngine();
        EngineHost.RegisterLevel(1, delegate { new GameObject("LevelOne"); });
        GameObject keeper = new GameObject("Keeper");
        keeper.AddComponent<CDontDestroyOnLoad>();
        GameObject other = new GameObject("Other");
        // Loading the level destroys Other but keeps Keeper, and the registered loader creates
        // LevelOne.
        EngineHost.LoadLevel(1);
        Assert.True(keeper != null);
        Assert.True(other == null);
        Assert.NotNull(GameObject.Find("LevelOne"));
    }

    [Fact]
    public void SpriteAnimation_GetClipIdByName()
    {
        FreshEngine();
        tk2dSpriteAnimation anim = new GameObject("Anim").AddComponent<tk2dSpriteAnimation>();
        tk2dSpriteAnimationClip idle = new tk2dSpriteAnimationClip();
        idle.name = "Idle";
        tk2dSpriteAnimationClip run = new tk2dSpriteAnimationClip();
        run.name = "Run";
        anim.clips = new tk2dSpriteAnimationClip[] { idle, run };
        // The id is the index in clips, 1 for Run; an unknown name gives -1.
        Assert.Equal(1, anim.GetClipIdByName("Run"));
        Assert.Equal(-1, anim.GetClipIdByName("Jump"));
    }
}
