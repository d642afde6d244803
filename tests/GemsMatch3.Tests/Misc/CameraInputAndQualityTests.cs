using UnityEngine;
using Xunit;

// Jobs that need the host's touches and quality levels: the camera rig following the input
// manager's pinch zoom and one-finger scroll, and the texture quality pick.
public class CameraInputAndQualityTests
{
    static void Steps(int n)
    {
        for (int i = 0; i < n; i++) EngineHost.Step();
    }

    static void Near(float expected, float actual, float tolerance)
    {
        Assert.True(Mathf.Abs(expected - actual) <= tolerance, "expected " + expected + " got " + actual);
    }

    static Touch Finger(int id, TouchPhase phase, float x, float dx)
    {
        Touch t = new Touch();
        t.fingerId = id;
        t.phase = phase;
        t.position = new Vector2(x, 384f);
        t.deltaPosition = new Vector2(dx, 0f);
        return t;
    }

    [Fact]
    public void IsometricCamera_FollowsPinchZoomAndRotatedOneFingerScroll()
    {
        CDralaviaMasterManager master = CDralaviaMasterManager.Instance;
        EngineHost.Reset();
        new GameObject("MasterManagerUpdater").AddComponent<CDralaviaMasterManagerUpdater>();
        CInputManager input = master.AddManager<CInputManager>("InputManager");
        try
        {
            input.EnableZoom = input.EnableScrolling = true;
            CCamera2DIsometric cam = CCamera2DIsometric.Instance;
            cam.Rotation = new Vector3(0, 0, 90);
            // No border band; Activate freezes the scroll's y, so only a sideways drag moves it.
            cam.Activate(new Vector2(-1000, -1000), new Vector2(1000, 1000), 0f, 1f, 1f, 1f, 400f, false, 17);
            EngineHost.Step();

            // Fingers 100 apart move to 200 apart: zoom 50, five size units each, so 400 - 250.
            EngineHost.SetTouches(Finger(0, TouchPhase.Moved, 412f, -50f), Finger(1, TouchPhase.Moved, 612f, 50f));
            EngineHost.Step();
            Assert.Equal(150f, cam.OrthoSizeTargetValue);
            EngineHost.SetTouches();
            Steps(120);
            Near(150f, Camera.main.orthographicSize, 0.01f);

            // One finger drags 100 px right: delta 100 * 30 * 0.02 = 60, scaled by size/100 to 90
            // and turned by the rig's 90 degrees, so the camera moves 90 down.
            EngineHost.SetTouches(Finger(0, TouchPhase.Began, 512f, 0f));
            EngineHost.SetMousePosition(new Vector3(512f, 384f, 0f));
            EngineHost.SetMouseButton(0, true);
            EngineHost.Step();
            EngineHost.SetTouches(Finger(0, TouchPhase.Moved, 612f, 100f));
            EngineHost.SetMousePosition(new Vector3(612f, 384f, 0f));
            EngineHost.Step();
            Vector2 delta = cam.GetCurrentScrollDeltaWorldPosition();
            Near(0f, delta.x, 0.01f);
            Near(90f, delta.y, 0.01f);

            // A second finger ends the drag and the first moves on; once it is alone again: no
            // delta during the pinch and no jump after it.
            EngineHost.SetTouches(Finger(0, TouchPhase.Moved, 812f, 200f), Finger(1, TouchPhase.Began, 312f, 0f));
            EngineHost.SetMousePosition(new Vector3(812f, 384f, 0f));
            EngineHost.Step();
            Assert.Equal(Vector2.zero, input.CurrentScrollDeltaPosition);
            EngineHost.SetTouches(Finger(0, TouchPhase.Stationary, 812f, 0f));
            EngineHost.Step();
            Assert.Equal(Vector2.zero, input.CurrentScrollDeltaPosition);
            EngineHost.SetTouches();
            EngineHost.SetMouseButton(0, false);
            Steps(120);
            Near(0f, cam.Position.x, 0.06f);
            Near(-90f, cam.Position.y, 0.06f);
            Near(150f, Camera.main.orthographicSize, 0.01f);
        }
        finally
        {
            master.DestroyAllManagers();
            master.Managers.Clear();
            EngineHost.Reset();
        }
    }

    [Fact]
    public void SceneManager_AdjustTextureQualityPicksTheLevelForTheScreen()
    {
        EngineHost.Reset();
        EngineHost.SetQualityLevels("MobileFast", "MobileSimple", "Fantastic");
        CSceneManager manager = new CSceneManager();
        manager.AdjustTextureQuality(); // 1024x768: middle
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        EngineHost.SetScreen(480, 320);
        manager.AdjustTextureQuality();
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        EngineHost.SetScreen(2048, 1536);
        manager.AdjustTextureQuality();
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        EngineHost.Reset();
    }
}
