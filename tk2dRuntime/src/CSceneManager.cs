using System;
using UnityEngine;
using CommonUnity;

/// <summary>
/// Holds one instance, set in OnAddManager and cleared in OnRemoveManager. It measures frame rate
/// once to get a performance index and scales particle emission by it.
/// </summary>
public class CSceneManager : CDralaviaManagerBase
{
    #region Properties
    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>
    /// The instance.
    /// </value>
    public static CSceneManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Gets or sets the calc performance index.
    /// </summary>
    /// <value>
    /// The calc performance index.
    /// </value>
    internal float CalcPerformanceIndex
    {
        get
        {
            return m_CalcPerformanceIndex;
        }
        set
        {
            if (value != m_CalcPerformanceIndex)
            {
                // Kept between 0 and PerformanceIndexRef. Lowering it also pulls the custom index
                // down, so the custom index never exceeds the measured one.
                if (value > CGameGlobals.PerformanceIndexRef)
                    value = CGameGlobals.PerformanceIndexRef;

                if (value < 0)
                    value = 0.0f;

                m_CalcPerformanceIndex = value;

                if (CustomPerformanceIndex > m_CalcPerformanceIndex)
                    CustomPerformanceIndex = m_CalcPerformanceIndex;

            }
        }
    }

    /// <summary>
    /// Gets or sets the index of the custom performance.
    /// </summary>
    /// <value>
    /// The index of the custom performance.
    /// </value>
    public float CustomPerformanceIndex
    {
        get
        {
            return m_CustomPerformanceIndex;
        }
        set
        {
            if (value != m_CustomPerformanceIndex)
            {
                if (value > CGameGlobals.PerformanceIndexRef)
                    value = CGameGlobals.PerformanceIndexRef;

                if (value < 0)
                    value = 0.0f;

                // The custom index can lower quality but never raise it above the measured index.
                if (value > CalcPerformanceIndex)
                    value = CalcPerformanceIndex;

                // Must run before the field is stored, because undoing the earlier scaling needs
                // the old index.
                EvaluatePerformanceIndex(value, m_CustomPerformanceIndex);

                m_CustomPerformanceIndex = value;

            }

        }
    }

    /// <summary>
    /// Gets or sets the scene control.
    /// </summary>
    /// <value>
    /// The scene control.
    /// </value>
    public CSceneControl SceneControl
    {
        get
        {
            return m_sceneControl;
        }
        set
        {
            if (m_sceneControl != value)
            {
                // Scaling is undone on the old control before the swap and then applied to the new
                // one, so each control is scaled once.
                ResetSceneEffectQuality(CustomPerformanceIndex);

                m_sceneControl = value;

                SetSceneEffectQuality(CustomPerformanceIndex);
            }
        }
    }

    #endregion Properties

    #region Class_Methods_Public

    /// <summary>
    /// Called when [remove manager].
    /// </summary>
    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
        instance = null;
    }

    /// <summary>
    /// Called when [add manager].
    /// </summary>
    protected override void OnAddManager()
    {
        instance = this;
    }

    /// <summary>
    /// Called when [update manager].
    /// </summary>
    /// <param name="aTimeElapsed">The time elapsed.</param>
    protected override void OnUpdateManager(float aTimeElapsed)
    {
        if (m_bFpsCheckActive)
            FpsUpdate();

    }


    /// <summary>
    /// Starts the device quality test.
    /// </summary>
    public void StartDeviceQualityTest()
    {
        StartFpsCheck();
    }

    /// <summary>
    /// Evaluates the performance index.
    /// </summary>
    /// <param name="_newPerformanceIdx">Index of the _new performance.</param>
    /// <param name="_oldPerformanceIdx">Index of the _old performance.</param>
    private void EvaluatePerformanceIndex(float _newPerformanceIdx, float _oldPerformanceIdx)
    {
        if (_newPerformanceIdx != _oldPerformanceIdx)
        {
            ChangeSceneEffectQuality(_oldPerformanceIdx, _newPerformanceIdx);
        }
    }

    /// <summary>
    /// Adjusts the texture quality.
    /// </summary>
    public void AdjustTextureQuality()
    {
        string TextureQualityTxt = "Full Res";

        // The low check must come first. Any screen under the low limits also passes the middle
        // check.
        if (CheckLowScreenResolution() == true)
        {
            SetUnityQualityLevel(CGameGlobals.QualityLevelMobileFast);
            TextureQualityTxt = "Quarter Res";
        }
        else if (CheckMiddleScreenResolution() == true)
        {
            SetUnityQualityLevel(CGameGlobals.QualityLevelMobileSimple);
            TextureQualityTxt = "Half Res";
        }

        if (CDevManager.Instance != null)
            CDevManager.Instance.ShowOutputText(TextureQualityTxt);
        CDralaviaDebug.Log("Quality Setting: " + TextureQualityTxt);
    }

    private bool CheckScreenResolution(float _ResX, float _ResY)
    {
        float ScreenResX = Screen.currentResolution.height;
        float ScreenResY = Screen.currentResolution.width;

        bool ScreenRotationLandscapeLeft = true;

        if (ScreenResX > ScreenResY)
            ScreenRotationLandscapeLeft = false;

        // The shorter screen side is compared with _ResY and the longer side with _ResX. For
        // example, 1280x800 gives 800 <= 1100, so it counts as middle; 2048x1536 passes neither
        // middle limit.
        if ((ScreenRotationLandscapeLeft == true && (ScreenResX <= _ResY || ScreenResY <= _ResX))
            || (ScreenRotationLandscapeLeft == false && (ScreenResY <= _ResY || ScreenResX <= _ResX)))
        {
            return true;
        }
        else
            return false;
    }

    private bool CheckMiddleScreenResolution()
    {
        if (CheckScreenResolution(CGameGlobals.ResolutionMiddleScreenX, CGameGlobals.ResolutionMiddleScreenY) == true)
        {
            return true;
        }
        else
            return false;
    }

    private bool CheckLowScreenResolution()
    {
        if (CheckScreenResolution(CGameGlobals.ResolutionLowScreenX, CGameGlobals.ResolutionLowScreenY) == true)
        {
            return true;
        }
        else
            return false;
    }

	/// <summary>
	/// Sets the unity quality level.
	/// </summary>
	/// <param name="_level">The _level.</param>
    internal void SetUnityQualityLevel(string _level)
    {
        // A name that matches no quality level leaves the current level unchanged.
        for (int i = 0; i < QualitySettings.names.Length; i++)
        {
            if (QualitySettings.names[i] == _level)
                QualitySettings.SetQualityLevel(i);
        }
    }

    /// <summary>
    /// Fps the update.
    /// </summary>
    private void FpsUpdate()
    {
        if (m_bFpsCheckActive)
        {
            // Time comes from Time.deltaTime, not from the elapsed time passed to OnUpdateManager.
            m_FpsTimer += Time.deltaTime;
            ++m_FpsCount;

            // The check runs once. After five seconds the average is frames divided by time, so
            // 150 frames in 5.0 s gives 30 fps. StartFpsCheck starts it again.
            if (m_FpsTimer >= CGameGlobals.FpsTimerDefaultValue)
            {
                m_bFpsCheckActive = false;
                m_FpsLastTestValue = m_FpsCount / m_FpsTimer;
                EvaluateFps(m_FpsLastTestValue);
            }
        }
    }

    /// <summary>
    /// Starts the fps check.
    /// </summary>
    private void StartFpsCheck()
    {
        m_bFpsCheckActive = true;
        m_FpsTimer = 0.0f;
        m_FpsCount = 0;
    }

    /// <summary>
    /// Evaluates the fps.
    /// </summary>
    /// <param name="_calcFps">The _calc FPS.</param>
    private void EvaluateFps(float _calcFps)
    {
        // 30 fps maps to index 1.0 and 60 fps to 2.0, before the setter clamps the value to
        // PerformanceIndexRef.
        CalcPerformanceIndex = _calcFps / CGameGlobals.FpsRefValue; // device width 60 fps and 30fps
    }

    /// <summary>
    /// Gets the scene effect quality value.
    /// </summary>
    /// <param name="_performanceIndex">Index of the _performance.</param>
    /// <param name="_prioLevel">The _prio level.</param>
    /// <returns></returns>
    private float GetSceneEffectQualityValue(float _performanceIndex, ScenePrioLevel _prioLevel)
    {
        // Each level has its own ramp: Low runs from 0, Normal from 0.33 and High from 0.5, each
        // rising with the index. For index 0.5 they give 0.5, 0.665 and 0.75. At or below
        // PerformanceIndexMin the floor value is used, and above PerformanceIndexRef the result is
        // 1.
        float result = 1.0f;

        switch (_prioLevel)
        {
            case ScenePrioLevel.Low:
                if (_performanceIndex <= CGameGlobals.PerformanceIndexMin)
                    result = CGameGlobals.EffectQualityMinValueLowPrioEffects;
                else if (_performanceIndex > CGameGlobals.PerformanceIndexRef)
                    result = CGameGlobals.EffectQualityMaxValue;
                else
                    result = (1.0f) * _performanceIndex + (0.0f);
                break;

            case ScenePrioLevel.Normal:
                if (_performanceIndex <= CGameGlobals.PerformanceIndexMin)
                    result = CGameGlobals.EffectQualityMinValueNormalPrioEffects;
                else if (_performanceIndex > CGameGlobals.PerformanceIndexRef)
                    result = CGameGlobals.EffectQualityMaxValue;
                else
                    result = (0.67f) * _performanceIndex + (0.33f);
                break;

            case ScenePrioLevel.High:
                if (_performanceIndex <= CGameGlobals.PerformanceIndexMin)
                    result = CGameGlobals.EffectQualityMinValueHighPrioEffects;
                else if (_performanceIndex > CGameGlobals.PerformanceIndexRef)
                    result = CGameGlobals.EffectQualityMaxValue;
                else
                    result = (0.5f) * _performanceIndex + (0.5f);
                break;

        }
        CDralaviaDebug.Log(result.ToString());
        return result;
    }

    /// <summary>
    /// Changes the scene effect quality.
    /// </summary>
    /// <param name="_oldPerformanceIndex">Index of the _old performance.</param>
    /// <param name="_newPerformanceIndex">Index of the _new performance.</param>
    private void ChangeSceneEffectQuality(float _oldPerformanceIndex, float _newPerformanceIndex)
    {
        ResetSceneEffectQuality(_oldPerformanceIndex);

        SetSceneEffectQuality(_newPerformanceIndex);

    }

    /// <summary>
    /// Sets the scene effect quality.
    /// </summary>
    /// <param name="_PerformanceIndex">Index of the _performance.</param>
    private void SetSceneEffectQuality(float _PerformanceIndex)
    {
        // Index 1.0 skips scaling here and in the reset alike, which keeps the two paired.
        if (SceneControl != null && _PerformanceIndex != 1.0f)
        {
            float Value = GetSceneEffectQualityValue(_PerformanceIndex, ScenePrioLevel.Low);
            SetScenePrioGroupEffectQuality(SceneControl.LowPrioEffects, Value);


            Value = GetSceneEffectQualityValue(_PerformanceIndex, ScenePrioLevel.Normal);
            SetScenePrioGroupEffectQuality(SceneControl.NormalPrioEffects, Value);

            Value = GetSceneEffectQualityValue(_PerformanceIndex, ScenePrioLevel.High);
            SetScenePrioGroupEffectQuality(SceneControl.HighPrioEffects, Value);
        }
    }

    /// <summary>
    /// Resets the scene effect quality.
    /// </summary>
    /// <param name="_oldPerformanceIndex">Index of the _old performance.</param>
    private void ResetSceneEffectQuality(float _oldPerformanceIndex)
    {
        if (SceneControl != null && _oldPerformanceIndex != 1.0f)
        {
            // Dividing by the factor applied earlier restores emission; for example, 0.5 applied
            // is undone by 2.0. A zero factor toggled the objects, and passing 0 again toggles
            // them back.
            float Value = GetSceneEffectQualityValue(_oldPerformanceIndex, ScenePrioLevel.Low);

            float ResetValue;
            if (Value <= 0.0f)
                ResetValue = 0.0f;
            else
                ResetValue = 1.0f / Value;


            SetScenePrioGroupEffectQuality(SceneControl.LowPrioEffects, ResetValue);


            Value = GetSceneEffectQualityValue(_oldPerformanceIndex, ScenePrioLevel.Normal);

            if (Value <= 0.0f)
                ResetValue = 0.0f;
            else
                ResetValue = 1.0f / Value;

            SetScenePrioGroupEffectQuality(SceneControl.NormalPrioEffects, ResetValue);

            Value = GetSceneEffectQualityValue(_oldPerformanceIndex, ScenePrioLevel.Normal);

            if (Value <= 0.0f)
                ResetValue = 0.0f;
            else
                ResetValue = 1.0f / Value;



            ResetValue = 1.0f / GetSceneEffectQualityValue(_oldPerformanceIndex, ScenePrioLevel.High);
            SetScenePrioGroupEffectQuality(SceneControl.HighPrioEffects, ResetValue);
        }
    }

    /// <summary>
    /// Sets the scene prio group effect quality.
    /// </summary>
    /// <param name="_group">The _group.</param>
    /// <param name="_qualityValue">The _quality value.</param>
    private void SetScenePrioGroupEffectQuality(GameObject[] _group, float _qualityValue)
    {
        for (int i = 0; i < _group.Length; ++i)
        {
            // An object may carry a ParticleSystem, a ParticleEmitter or both, and each one found
            // is handled.
            ParticleSystem System = _group[i].GetComponent<ParticleSystem>();
            if (System != null)
            {
                if (_qualityValue > 0.0f)
                {
                    // Emission is multiplied, not set, so every set has to be matched by a reset
                    // with the reciprocal.
                    System.emissionRate *= _qualityValue;
                }
                else
                {
                    // A zero factor flips the active state instead of scaling emission, and a
                    // second zero call flips it back.
                    if (_group[i].active)
                        _group[i].active = false;
                    else
                        _group[i].active = true;

                }
            }

            ParticleEmitter Emitter = _group[i].GetComponent<ParticleEmitter>();
            if (Emitter != null)
            {
                if (_qualityValue > 0.0f)
                {
                    Emitter.minEmission *= _qualityValue;
                    Emitter.maxEmission *= _qualityValue;
                }
                else if (System == null)
                {
                    // An object that also has a ParticleSystem was flipped above already.
                    if (_group[i].active)
                        _group[i].active = false;
                    else
                        _group[i].active = true;

                }
            }
        }
    }

    #endregion Class_Methods_Public

    #region Constants

    /// <summary>
    /// The calculate performance index
    /// </summary>
    private float m_CalcPerformanceIndex = CGameGlobals.PerformanceIndexRef;

    /// <summary>
    /// The custom performance index
    /// </summary>
    private float m_CustomPerformanceIndex = CGameGlobals.PerformanceIndexRef;

    /// <summary>
    /// The instance
    /// </summary>
    private static CSceneManager instance;

    #endregion Constants

    #region Private Variables

    /// <summary>
    /// The m_scene control
    /// </summary>
    private CSceneControl m_sceneControl;

    /// <summary>  
    /// The m_ fps last test value
    /// </summary>
    float m_FpsLastTestValue = 0f;

    /// <summary>
    /// The m_b FPS check active
    /// </summary>
    private bool m_bFpsCheckActive = false;

    /// <summary>
    /// The m_FPS timer
    /// </summary>
    float m_FpsTimer = 0.0f;

    /// <summary>
    /// The m_FPS count
    /// </summary>
    int m_FpsCount = 0;
    #endregion Private Variables
}
