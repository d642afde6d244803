/*
 * A Unity component that survives scene loads, forwards its per-frame and quit callbacks to the
 * master manager singleton, and keeps the screen sleep timeout at a fixed global value.
 */
using UnityEngine;

public class CDralaviaMasterManagerUpdater : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad( this );
        Screen.sleepTimeout = CGlobalsBase.SCREEN_DARKEN_TIMEOUT;
    }

    private void Update()
    {
        CDralaviaMasterManager.Instance.OnUpdate();
    }

    private void LateUpdate()
    {
        CDralaviaMasterManager.Instance.OnLateUpdate();
    }

    private void OnEnable()
    {
		// Applied again on every enable, warning first if something changed it since Awake.
		if( Screen.sleepTimeout != CGlobalsBase.SCREEN_DARKEN_TIMEOUT )
        	CDralaviaDebug.LogWarning("SleepTimout was resettet, that should never happen! (From " + Screen.sleepTimeout + " to " + CGlobalsBase.SCREEN_DARKEN_TIMEOUT + ")");
		Screen.sleepTimeout = CGlobalsBase.SCREEN_DARKEN_TIMEOUT;
    }

    private void OnDisable()
    {
    }

    private void OnApplicationQuit()
    {
        CDralaviaMasterManager.Instance.OnApplicationQuit();
    }

    /// <summary>
    /// The string argument is not read.
    /// </summary>
    public void LowMemoryWarning(string _AppleSuxxBigTime)
    {
        CDralaviaDebug.LogWarning("LowMemoryWarning received!");
        // Frees loaded assets that nothing references anymore.
        Resources.UnloadUnusedAssets();
        CDralaviaDebug.LogWarning("Called Resources.UnloadUnusedAssets()");
    }
}
