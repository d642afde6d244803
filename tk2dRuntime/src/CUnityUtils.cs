using UnityEngine;

/// <summary>
/// Unity helpers: object search, camera and input conversions, sprite colours, hit tests.
/// </summary>
public static class CUnityUtils
{
    /// <summary>
    /// Depth-first search by exact name through the root and all its descendants, inactive ones
    /// included; null when nothing matches.
    /// </summary>
    public static GameObject FindGameObject(GameObject _Root, string _Name)
    {
        if (_Root == null)
            return null;
        if (_Root.name == _Name)
            return _Root;

        Transform T = _Root.transform;
        for (int Idx = 0; Idx < T.childCount; ++Idx)
        {
            GameObject Found = FindGameObject(T.GetChild(Idx).gameObject, _Name);
            if (Found != null)
                return Found;
        }
        return null;
    }

    /// <summary>
    /// The component T on the object found by FindGameObject, or null.
    /// </summary>
    public static T FindScript<T>(GameObject _Root, string _Name) where T : Component
    {
        GameObject Go = FindGameObject(_Root, _Name);
        if (Go == null)
            return null;
        return Go.GetComponent<T>();
    }

    /// <summary>
    /// The longest duration plus start lifetime over the particle systems on the object and its
    /// children; 0 without any.
    /// </summary>
    public static float ParticleGetTotalLifeTime(GameObject _Object)
    {
        float LifeTime = 0.0f;
        ParticleSystem[] Particles = _Object.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < Particles.Length; ++i)
        {
            float Duration = Particles[i].duration + Particles[i].startLifetime;
            if (Duration > LifeTime)
                LifeTime = Duration;
        }
        return LifeTime;
    }

    public static void ApplicationQuit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Creates an orthographic camera tagged MainCamera, so Camera.main finds it at once.
    /// </summary>
    public static Camera CreateOrthoMainCamera(string _Name, float _OrthoSize, float _Depth)
    {
        GameObject Go = new GameObject(_Name);
        Go.tag = "MainCamera";
        Camera Cam = Go.AddComponent<Camera>();
        Cam.orthographic = true;
        Cam.orthographicSize = _OrthoSize;
        Cam.depth = _Depth;
        return Cam;
    }

    /// <summary>
    /// Clamps a screen point into the camera's pixel rect; z is kept.
    /// </summary>
    public static Vector3 ClampCameraViewRect(Camera _Cam, Vector3 _ScreenPos)
    {
        Rect R = _Cam.pixelRect;
        _ScreenPos.x = Mathf.Clamp(_ScreenPos.x, R.xMin, R.xMax);
        _ScreenPos.y = Mathf.Clamp(_ScreenPos.y, R.yMin, R.yMax);
        return _ScreenPos;
    }

    /// <summary>
    /// A screen position in world space of the main camera.
    /// </summary>
    public static Vector2 GetInputPosInWorldspace(Vector2 _ScreenPos)
    {
        Vector3 WorldPos = Camera.main.ScreenToWorldPoint(new Vector3(_ScreenPos.x, _ScreenPos.y, 0.0f));
        return new Vector2(WorldPos.x, WorldPos.y);
    }

    /// <summary>
    /// The mouse position divided by the screen height on both axes, so the aspect is kept: y runs
    /// 0..1 and x 0..width/height.
    /// </summary>
    public static Vector2 GetMousePosNormalized()
    {
        Vector3 MousePos = Input.mousePosition;
        float Height = Screen.height;
        return new Vector2(MousePos.x / Height, MousePos.y / Height);
    }

    /// <summary>
    /// Sets the colour of every tk2d sprite on the object and its children.
    /// </summary>
    public static void SetGameObjectSpritesColor(GameObject _Object, Color _Color)
    {
        tk2dBaseSprite[] Sprites = _Object.GetComponentsInChildren<tk2dBaseSprite>();
        for (int i = 0; i < Sprites.Length; ++i)
            Sprites[i].color = _Color;
    }

    /// <summary>
    /// True when the ray from the camera through the screen point hits the transform's collider
    /// first.
    /// </summary>
    public static bool HitTest(Transform _Transform, Vector2 _ScreenPos, Camera _Cam)
    {
        if (_Transform == null || _Cam == null)
            return false;
        Ray R = _Cam.ScreenPointToRay(new Vector3(_ScreenPos.x, _ScreenPos.y, 0.0f));
        RaycastHit Hit;
        if (Physics.Raycast(R, out Hit))
            return Hit.collider != null && Hit.collider.transform == _Transform;
        return false;
    }
}
