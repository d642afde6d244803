/*
 * Runs a developer overlay. When the manager is added, it creates on-screen text objects for the
 * frame rate, errors and timed output messages, and registers itself as the static Instance. Each
 * update re-runs TextInit, which creates any text object still missing and gives the fps text a
 * font found among the loaded tk2dFontData assets. The update then refreshes the fps readout and
 * clears the output text when its timer runs out. The fps text is created only once EnableFpsText
 * is true, so it may appear on a later update. errorText is static and shared.
 */
using UnityEngine;

public class CDevManager : CDralaviaManagerBase
{
    public string InfoText {
		get { return m_InfoText; }
		set { m_InfoText = value; }
	}

	public static CDevManager Instance {
		get { return s_Instance; }
	}

    public bool GUIActive {
        // The setter toggles all three texts, skipping the fps text while it has not been created;
        // errorText and outputText must already exist.
        get {
            return this.bGUI;
        }
        set {
            this.bGUI = value;
            if (this.bGUI)
            {
                if(fpsText != null) fpsText.enabled = true;
                errorText.enabled = true;
                outputText.enabled = true;
            }
            else
            {
                if(fpsText != null) fpsText.enabled = false;
                errorText.enabled = false;
                outputText.enabled = false;
            }
        }
    }

    public bool EnableFpsText {
		get { return m_bEnableFpsText;}
		set { m_bEnableFpsText = value;}
	}

    /// <summary>
    /// Ring buffer of the last 60 frame times, written at m_TimerIdx by CalcFPS.
    /// </summary>
    private float[] m_FrameTimes = new float[60];
	private bool m_bEnableFpsText = false;

    protected bool bGUI;
    protected float FPSTimer;

    protected GameObject fpsTextObj;
    protected CGuiTextBox fpsText;
    protected int fpsCount;

    protected GameObject errorTextObj;
    public static GUIText errorText;

    protected GameObject outputTextObj;
    protected GUIText outputText;
    /// <summary>
    /// Seconds that a message stays visible after ShowOutputText.
    /// </summary>
    protected float m_fOutputTimerDefaultValue = 10.0f;
    protected float m_fOutputTimer;

    private int m_TimerIdx;
    private string m_InfoText = string.Empty;

    private static CDevManager s_Instance;

    protected override void OnAddManager() {
        // TextInit runs before GUIActive is set because the setter touches errorText and
        // outputText.
        TextInit();
        GUIActive = true;
        s_Instance = this;
    }

    protected override void OnRemoveManager() {
        s_Instance = null;
        base.OnRemoveManager();
    }

    protected override void OnUpdateManager(float aTimeElapsed) {
        TextInit();
        CalcFPS(aTimeElapsed);
        // The timer counts down only while it is positive, so the text is cleared once per
        // message.
        if (m_fOutputTimer > 0) {
            m_fOutputTimer -= aTimeElapsed;
            if (m_fOutputTimer <= 0)
                outputText.text = "";
        }
        // Each update in which the input manager reports scrolling as activated starts the scene
        // manager's device quality test.
        if(CInputManager.Instance != null && CInputManager.Instance.ActivatedScrolling) CSceneManager.Instance.StartDeviceQualityTest();
	}

    /// <summary>
    /// Moves the fps text to the layer of the enabled GUI screen whose camera has the highest depth
    /// below 99. For example, with screens at depths 5 and 20 it picks the layer of the one at 20.
    /// With no such screen, the layer stays unchanged.
    /// </summary>
    public void UpdateFPSTextLayer()
    {
        if(fpsTextObj == null )
            return;

        Object[] screenList = Object.FindObjectsOfType(typeof(CGuiScreen));
        float guiCameraMaxDepth = -1000;
        int currentLayer = -1;
        for(int i = 0; i < screenList.Length ; ++i)
        {
            CGuiScreen s = screenList[i] as CGuiScreen;
            if(s.GuiCamera.enabled && s.GuiCamera.depth > guiCameraMaxDepth && s.GuiCamera.depth < 99)
            {
                currentLayer = s.Layer;
                guiCameraMaxDepth = s.GuiCamera.depth;
            }
        }
        if( currentLayer > -1)
        {
            fpsTextObj.layer = currentLayer;
        }
    }

    protected virtual void TextInit() {
        // Created lazily, only after fps display has been enabled.
        if (fpsTextObj == null && m_bEnableFpsText) {
            fpsTextObj = CGuiCreator.CreateGuiTextBox(null);
            fpsText = fpsTextObj.GetComponent<CGuiTextBox>();
            fpsTextObj.AddComponent<CDontDestroyOnLoad>();
            fpsText.Text = "";
            fpsText.transform.position = new Vector3(512f, 384f, 9.99f);
            fpsText.gameObject.layer = 16;
            fpsText.name = "FpsText";
            fpsText.AlignH = CGuiElement.EAlignH.Right;
            fpsText.AlignV = CGuiElement.EAlignV.Top;
            fpsText.Size = new Vector2(500, 100);

            fpsTextObj.AddComponent<CGuiPositionAdjComponent>();

            UpdateFPSTextLayer();
        }

        // Runs on every TextInit call until the fps text mesh has a font, so the font is attached
        // as soon as a matching asset is loaded.
        if (fpsText != null && fpsText.m_TextMesh != null && fpsText.m_TextMesh.font == null && fpsText.gameObject != null && fpsText.gameObject.renderer != null)
        {
            Object[] Fonts = Resources.FindObjectsOfTypeAll(typeof(tk2dFontData));
            if (Fonts != null && Fonts.Length > 0)
            {
                foreach (Object font in Fonts)
                {
                    // Uses the first loaded font whose name contains "RionSans" and ignores the
                    // rest.
                    if (font.name.Contains("RionSans"))
                    {
                        tk2dFontData fontData = font as tk2dFontData;
                        if (fontData == null)
                            CDralaviaDebug.Log("fontData == null");
                        fpsText.m_TextMesh.font = fontData;
                        fpsText.m_TextMesh.scale = new Vector3(0.8f, 1.0f, 1.0f);
                        fpsText.gameObject.renderer.material = fontData.material;
                        fpsText.m_TextMesh.anchor = TextAnchor.UpperRight;
                        fpsText.m_TextMesh.Init(true);
                        break;
                    }
                }
            }
        }

        if (errorTextObj == null)
        {
            errorTextObj = new GameObject("ErrorText");
            errorText = errorTextObj.AddComponent<GUIText>();
            errorTextObj.AddComponent<CDontDestroyOnLoad>();
            errorText.text = "";
            // GUIText positions are in viewport space, so this places the error text at the screen
            // centre; the output text below sits near the top right.
            errorText.transform.position = new Vector3(0.5f, 0.5f, 0.5f);
        }

        if (outputTextObj == null)
        {
            outputTextObj = new GameObject("OutputText");
            outputText = outputTextObj.AddComponent<GUIText>();
            outputTextObj.AddComponent<CDontDestroyOnLoad>();
            outputText.text = "";
            outputText.transform.position = new Vector3(0.8f, 0.99f, 0.5f);
        }
    }

    /// <summary>
    /// Shows the mean frame rate over the last 60 frame times. For example, 60 frames of 0.02 s sum
    /// to 1.2 s, which gives 50 fps. Until 60 frames are written, only the written ones count, and
    /// nothing is shown while they add up to no time.
    /// </summary>
    protected virtual void CalcFPS(float aTimeElapsed) {
        if (m_bEnableFpsText == true && GUIActive) {
            // Wraps the write index, so the 61st frame overwrites slot 0.
            if (m_TimerIdx >= 60)
                m_TimerIdx = 0;

            m_FrameTimes[m_TimerIdx] = aTimeElapsed;
            float total = 0;
            for (int i = 0; i < 60; ++i) {
                total += m_FrameTimes[i];
            }
            // fpsCount grows to 60 and then stays there, which makes the divisor match the filled
            // slots while the buffer fills.
            if (fpsCount < 60)
                fpsCount++;
            float fps = fpsCount / total;
            m_TimerIdx++;

            if (total > 0)
                fpsText.Text = string.Format("{0:F1} {1}", fps, m_InfoText);   
        }
    }

    public void ShowOutputText(string _outputText)
    {
        // Restarts the timer, so a new message gets the full default duration even if an earlier
        // one is still showing.
        m_fOutputTimer = m_fOutputTimerDefaultValue;
        outputText.text = _outputText;
    }
}
