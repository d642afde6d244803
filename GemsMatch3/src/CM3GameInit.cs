/*
 * Bootstraps the game: on wake it loads scene 1 when the main camera is wider than tall, else
 * scene 2, and keeps itself alive through that load; on Start it loads global static data,
 * registers the game managers with the master manager and destroys itself.
 */
using UnityEngine;

using System.Collections.Generic;
using Color = UnityEngine.Color;
using Rect = UnityEngine.Rect;
using IMGUI = UnityEngine.GUI;

public class CM3GameInit : MonoBehaviour
{
    protected void Awake()
    {
        Application.runInBackground = true;
        Application.targetFrameRate = 60;
        // pick the scene for landscape or portrait
        int level = Camera.mainCamera.aspect > 1.0f ? 1 : 2;

        CDralaviaDebug.Log(Camera.mainCamera.aspect + "," + level);

        Application.LoadLevel(level);
        // Keeps this object, and so its pending Start, alive across the scene load.
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        StartManager();
        // Its work is done once the managers are registered.
        Destroy(gameObject);
    }

    protected void StartManager()
    {
        // init static data
        List<string> _globalStaticData = new List<string>();
        _globalStaticData.Add("Assets/Data/Resources/Data/Globals.xml");
        CStaticDataManager.Init(_globalStaticData);
        // CM3Globals values such as playTime are read by managers, for example in
        // CM3GameProgressManager.Reset, so they are filled in first.
        CM3Globals.InitExternStaticDataValues(
                CStaticDataManager.Instance);

        // init managers
        CDralaviaMasterManager.Instance.AddManager<CInputManager>("InputManager");
        CDralaviaMasterManager.Instance.AddManager<CAudioManager>("AudioManager");
        CDralaviaMasterManager.Instance.AddManager<CM3FinishManager>("FinishManager");
        CDralaviaMasterManager.Instance.AddManager<CM3OptionManager>("OptionManager");
        CDralaviaMasterManager.Instance.AddManager<CM3GameController>("GameController");
        CDralaviaMasterManager.Instance.AddManager<CM3GameProgressManager>("ProgressManager");
        CDralaviaMasterManager.Instance.AddManager<CM3EndscreenManager>("EndscreenManager");
        CDralaviaMasterManager.Instance.AddManager<CM3HighscoreManager>("HighscoreManager");
    }

}
