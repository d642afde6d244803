using UnityEngine;
using CommonUnity;

/// <summary>
/// InputManager
/// </summary>   
public class CInputManager : CDralaviaManagerBase 
{
    /// <summary>
    /// Instance
    /// </summary>	
	private static CInputManager s_Instance = null;
    /// <summary>
    /// Texteingabe-Feld
    /// </summary>
    private static TouchScreenKeyboard keyboard = null;
    /// <summary>
    /// Zoom aktivieren
    /// </summary>	
	private bool m_bEnableZoom = false;
    /// <summary>
    /// Scrollen aktivieren
    /// </summary>	
    private bool m_bEnableScrolling = false;
    /// <summary>
    /// InputPanel transparent Color
    /// </summary>   
    private Color m_cScrollGuiTransparentColor = new Color(1.0f, 1.0f, 1.0f, 0.4f);
    /// <summary>
    /// bInputClickDown fire1 button is down
    /// </summary>
    private bool m_bInputClickDown = false;
    /// <summary>
    /// bInputClickDown fire1 mouse button is down
    /// </summary>
    private bool m_bInputClick = false;
    /// <summary>
    /// InputClickUp fire1 button is up
    /// </summary>
    private bool m_bInputClickUp = false;
    /// <summary>
    /// forces a click exclusive
    /// </summary>
    private bool m_bForceClick = false;
    /// <summary>
    /// Exclusives: some clicks while zooms and scrolls are not invoked
    /// </summary>
    private bool m_bExclusiveClickOrScrolling = false;	
	
    /// <summary>
    /// Current zoom value
    /// </summary>
	private float m_currentZoom = 0;
    /// <summary>
    /// previous touch vector
    /// </summary>
    private Vector2 prevTouchVec = Vector2.zero;
    /// <summary>
    /// current touch vector
    /// </summary>
    private Vector2 currentTouchVec = Vector2.zero;
    /// <summary>
    /// Zoom ist aktiviert
    /// </summary>
    private bool bActivatedZoom = false;
    /// <summary>
    /// Focus point for zooming (weltkoordinaten)
    /// </summary>
    private Vector2 m_zoomPoint = Vector2.zero;
    /// <summary>
    /// Scrollen ist aktiviert
    /// </summary>
    public bool bActivatedScrolling = false;
    /// <summary>
    /// Scroll startet
    /// </summary>
    public bool m_bBeginScrolling = false;
    /// <summary>
    /// current scrolling delta position
    /// </summary>
    private Vector2 m_deltaPosition = Vector2.zero;
    /// <summary>
    /// previous mouse position
    /// </summary>
    private bool m_bPreMousePosition = false;
    /// <summary>
    /// previous mouse position
    /// </summary>
    private Vector2 preMousePosition = Vector2.zero;
    /// <summary>
    /// current mouse position
    /// </summary>
    private Vector2 currentMousePosition = Vector2.zero;
    /// <summary>
    /// Gui element for choosing the scroll area where scrolling is recognized
    /// </summary>
    private CGuiElement m_ScrollGuiElement = null;
    /// <summary>
    /// Parallaxe Effekt aktiviert
    /// </summary>
    public bool bActivatedAcceleration = false;
    /// <summary>
    /// current acceleration delta position
    /// </summary>
    private Vector2 m_deltaAcceleration = Vector2.zero;
    /// <summary>
    /// Touchscreen Keyboard text
    /// </summary>
    private string m_sKeyBoardText = "";

    /// <summary>
    /// Instance
    /// </summary>
	public static CInputManager Instance 
	{
		get { return s_Instance; }
	}
    /// <summary>
    /// Enable Zoom
    /// </summary>
    public bool EnableZoom
    {        
        get { return m_bEnableZoom; }
        set
        {
            m_bEnableZoom = value;
            // Disabling also ends a running zoom, so ActivatedZoom does not stay true.
            if (!m_bEnableZoom) bActivatedZoom = false;
        }        
    }
    /// <summary>
    /// Enable Scrolling
    /// </summary>
    public bool EnableScrolling
    {
        get { return m_bEnableScrolling; }
        set
        {
            m_bEnableScrolling = value;
            // Disabling also ends a running scroll, so ActivatedScrolling does not stay true.
            if (!m_bEnableScrolling) bActivatedScrolling = false;
        }
    }
    /// <summary>
    /// Exclusive click or scrolling
    /// </summary>
    public bool ExclusiveClickOrScrolling
    {
        get { return m_bExclusiveClickOrScrolling; }
        set { m_bExclusiveClickOrScrolling = value; }
    }
    /// <summary>
    /// Forces a click exclusive
    /// </summary>
    public bool ForceClick
    {
        get { return m_bForceClick; }
        set { m_bForceClick = value; }
    }
    /// <summary>
    /// Scroll area
    /// </summary>
    public CGuiElement ScrollGuiElement
    {
        get
        {
            return m_ScrollGuiElement;
        }

        set
        {
            m_ScrollGuiElement = value;

        }
    }
    /// <summary>
    /// Fire1 key is down once
    /// </summary>
    public bool InputClickDown
    {
        get { return m_bInputClickDown; }
    }
    /// <summary>
    /// Left mouse button is down
    /// </summary>
    public bool InputClick
    {
        get { return m_bInputClick; }
    }
    /// <summary>
    /// Fire1 key is up once
    /// </summary>
    public bool InputClickUp
    {
        get { return m_bInputClickUp; }
    }
    /// <summary>
    /// Input click position inside space
    /// </summary>
    public Vector3 InputClickPosition
    {
        get
        {
            return Input.mousePosition;
        }
    }

    /// <summary>
    /// Android: check if back key is released
    /// </summary>
    /// <returns></returns>
    public static bool IsBackKeyReleased()
    {
        return Input.GetKeyUp(KeyCode.Escape);
    }

    /// <summary>
    /// Zoom Activated
    /// </summary>
    public bool ActivatedZoom
    {
        get { return bActivatedZoom; }
    }
	/// <summary>
    /// Current zoom
    /// </summary>
    public float CurrentZoom
    {
        get { return m_currentZoom; }
    }
    /// <summary>
    /// Zoom Point
    /// </summary>
    public Vector2 ZoomPoint
    {
        get { return m_zoomPoint; }
    }
    /// <summary>
    /// Activated Scrolling
    /// </summary>
    public bool ActivatedScrolling
    {
        get { return bActivatedScrolling; }
    }
    /// <summary>
    /// Current Scroll Delta Pos
    /// </summary>
    public Vector2 CurrentScrollDeltaPosition
    {
        get { return m_deltaPosition; }
    }
    
    /// <summary>
    /// Activated parallax effect
    /// </summary>
    public bool ActivatedParallaxEffect
    {
        get { return bActivatedAcceleration; }
    }
    /// <summary>
    /// Current acceleration
    /// </summary>
    public Vector2 CurrentAcceleration
    {
        get { return m_deltaAcceleration; }
    }
    /// <summary>
    /// Touchscreen Keyboard Text Input
    /// </summary>
    public string KeyboardText 
    {        
        get 
        {
            // Reads back from an open keyboard first, so the returned text follows what the user
            // typed there.
            if (keyboard != null) m_sKeyBoardText = keyboard.text;
            return m_sKeyBoardText; 
        }
        set
        {
            if (keyboard != null) keyboard.text = value;
            m_sKeyBoardText = value;
        }
    }
    /// <summary>
    /// Dpi Faktor 
    /// </summary>
    private float m_fDpiFactor = 1.0f;
	/// <summary>
    /// On Added to scene
    /// </summary>
    protected override void OnAddManager() 
	{
        // Reset attributes
        m_currentZoom = 0;
        prevTouchVec = Vector2.zero;
        currentTouchVec = Vector2.zero;
        bActivatedZoom = false;
        bActivatedScrolling = false;
        m_deltaPosition = Vector2.zero;
        preMousePosition = Vector2.zero;
        currentMousePosition = Vector2.zero;
        m_sKeyBoardText = "";

        // Compute dpi factor
        if (Screen.dpi > 0)
        {
            // Scales to a 72 dpi baseline, e.g. 144 dpi gives 0.5. A reported dpi of 0 leaves the
            // previous factor in place.
            m_fDpiFactor = 72.0f / Screen.dpi;
            CDralaviaDebug.Log("Dpi (standard 72): " + Screen.dpi + " Faktor:" + m_fDpiFactor, CDralaviaLogType.INFO);
        }
        else CDralaviaDebug.Log("Dpi: " + Screen.dpi, CDralaviaLogType.INFO);

        // The instance is published only after all state has been reset.
        s_Instance = this;
	}
    /// <summary>
    /// On removed from scene
    /// </summary>
    protected override void OnRemoveManager() 
	{
        s_Instance = null;
	}
    /// <summary>
    /// On update manager
    /// </summary>
    /// <param name="aTimeElapsed"></param>
    protected override void OnUpdateManager(float aTimeElapsed)
    {
        // no scrolling if input over Gui or Gui active
        if (CGuiManager.Instance == null || 
            (CGuiManager.Instance != null && !CGuiManager.Instance.IsAnyButtonOver() && !CGuiManager.Instance.IsAnyButtonPressed()))
        {
            #region Zoom
            // Zoom
            if (m_bEnableZoom)
            {
                // Zoom and scroll exclude each other: zoom runs only while not scrolling, and
                // scrolling only while not zooming. Zoom is evaluated first, so a zooming frame
                // skips scrolling. While a GUI button is hovered or pressed, neither runs and both
                // flags keep their last values.
                if (!bActivatedScrolling)
                {
                    Zoom();
                }
            }
            else
            {
                bActivatedZoom = false;
            }
            #endregion Zoom

            #region Scroll
            // ForceClick suspends scrolling, so a press always reaches the click flags.
            if (m_bEnableScrolling && !m_bForceClick)
            {
                if (!bActivatedZoom)
                {
                    Scrolling();
                }
            }
            else
            {
                bActivatedScrolling = false;	
            }
            #endregion Scroll
        }

        // exclusive?
        bool bInput = !ExclusiveClickOrScrolling || (m_bForceClick || 
                (!bActivatedZoom && !bActivatedScrolling));
        // Recomputed every frame, so Down and Up are true for one frame only. With
        // ExclusiveClickOrScrolling set, all three stay false while zooming or scrolling unless
        // ForceClick is set.
        if (bInput && Input.GetButtonDown("Fire1")) m_bInputClickDown = true; else m_bInputClickDown = false;
        if (bInput && Input.GetButton("Fire1")) m_bInputClick = true; else m_bInputClick = false;
        if (bInput && Input.GetButtonUp("Fire1")) m_bInputClickUp = true; else m_bInputClickUp = false;

        // Tilt and typed text are read once per frame as well.
        Acceleration();
        TextInput();
    }
    /// <summary>
    /// GetInputPosition
    /// </summary>
    /// <returns></returns>
    public Vector2 GetInputPosition()
    {
        // return the input position normalized (-0.5, 0.5)        
         Vector2 temp = Vector2.zero;
         // Maps screen pixels to -0.5..0.5, e.g. the screen centre gives (0, 0) and the
         // bottom-left corner gives (-0.5, -0.5).
         temp.x = (Input.mousePosition.x / Screen.width) - 0.5f;
         temp.y = (Input.mousePosition.y / Screen.height) - 0.5f;
         return temp;        
    }
    /// <summary>
    /// Zoom
    /// </summary>
    private void Zoom()
    {
        if (Input.touchCount == 2)
        {            
            bActivatedZoom = true;

            // 2. Finger auswerten
            currentTouchVec = Input.GetTouch(0).position - Input.GetTouch(1).position;
            // The previous finger positions are rebuilt by subtracting each touch's deltaPosition.
            prevTouchVec = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
            // Half the change in finger distance in pixels. Fingers now 200 px apart that were 180
            // px apart give 10; moving together gives a negative value.
            m_currentZoom = (currentTouchVec.magnitude - prevTouchVec.magnitude) * CGameGlobals.InputZoomCalcFaktor;

            // apply zoom
            if (m_currentZoom != 0) 
            {
                bActivatedZoom = true;    

                // calc zoom origin position
                if (m_zoomPoint == Vector2.zero)
                {
                    m_zoomPoint = CUnityUtils.GetInputPosInWorldspace(CalcFocusTouchZoomPoint(Input.GetTouch(0).position, Input.GetTouch(1).position));
                }
            }
        }
        else
        {            
            m_currentZoom = 0;
            m_zoomPoint = Vector2.zero;

            bActivatedZoom = false;
        }
    }
    /// <summary>
    /// calculate the zoom focus point of 2 touch scrreen vectors
    /// </summary>
    /// <param name="_touch1"></param>
    /// <param name="_touch2"></param>
    /// <returns></returns>
    private Vector2 CalcFocusTouchZoomPoint(Vector2 _touch1, Vector2 _touch2)
    {
        Vector2 distance = _touch2 - _touch1;
        // Midpoint of the two touches, e.g. (100,100) and (300,100) give (200,100). Identical
        // touches return _touch1.
        return _touch1 + distance.magnitude * 0.5f * distance.normalized;
    }
    /// <summary>
    /// Scrolling
    /// </summary>
    private void Scrolling()
    {
        if (!m_bEnableScrolling) return;

        // Scrolling needs exactly one touch. With zero touches (mouse only) or several touches it
        // stops here.
        if (Input.touchCount == 1)
        {            
            bActivatedScrolling = true;
        }
        else
        {
            // The drag ends as on release: its delta and anchor are cleared.
            bActivatedScrolling = false;
            m_bPreMousePosition = false;
            m_deltaPosition = Vector2.zero;

            return;
        }

        // A drag is anchored only when the press begins inside the scroll area, so a drag that
        // starts outside never scrolls.
        if (Input.GetButtonDown("Fire1"))
        {
            // check the scroll panel is selected (null = full screen scroll)
            if (m_ScrollGuiElement == null || CheckScrollAreaContainedInputPosition())
            {
                preMousePosition = CUnityUtils.GetMousePosNormalized() * CGlobalsBase.TargetScreenY;
                m_bPreMousePosition = true;

                bActivatedScrolling = true;
            }
        }
        if (m_bPreMousePosition && Input.GetButton("Fire1"))
        {
            currentMousePosition = CUnityUtils.GetMousePosNormalized() * CGlobalsBase.TargetScreenY;
            // Combined with the 0.02 factor below, the stored delta is 0.6 times the movement
            // since the last frame, e.g. 10 units gives 6.
            m_deltaPosition = (currentMousePosition - preMousePosition) * CGameGlobals.InputMouseScrollCalcFaktor;

            preMousePosition = currentMousePosition;
        }
        else
        {
            // Releasing, or never anchoring, clears the delta so no scroll carries over to later
            // frames.
            bActivatedScrolling = false;

            preMousePosition = Vector2.zero;
            m_bPreMousePosition = false;
            currentMousePosition = Vector2.zero;
            m_deltaPosition = Vector2.zero;
        }
        m_deltaPosition *= 0.02f;

        // input gui panel
        if (m_ScrollGuiElement != null)
        {
            // The scroll area is fully opaque while scrolling and at 40% alpha otherwise.
            if (bActivatedScrolling)
            {
                CUnityUtils.SetGameObjectSpritesColor(m_ScrollGuiElement.gameObject, Color.white);
            }
            else
            {
                CUnityUtils.SetGameObjectSpritesColor(m_ScrollGuiElement.gameObject, m_cScrollGuiTransparentColor);
            } 
        }
    }
    /// <summary>
    /// Set Scroll area visible
    /// </summary>
    /// <param name="_visible"></param>
    public void SetScrollAreaVisible(bool _visible)
    {
        if (m_ScrollGuiElement != null)
        {
            // only change if needed
            if (m_ScrollGuiElement.RenderActive != _visible)
                m_ScrollGuiElement.RenderActive = _visible;       
        }
    }
    /// <summary>
    /// Check if input position is contained inside the scroll area
    /// </summary>
    /// <returns></returns>
    private bool CheckScrollAreaContainedInputPosition()
    {
        return this.CheckScrollAreaContainedInputPosition(this.GetInputPosition());
    }
    /// <summary>
    /// Check the input position
    /// </summary>
    /// <param name="_inputPosition">normalized (-0.5-0.5) input position</param>
    /// <returns></returns>
    private bool CheckScrollAreaContainedInputPosition(Vector2 _inputPosition)
    {
        if (m_ScrollGuiElement != null)
        {
            if (m_ScrollGuiElement.HitTestSelfAndChilds(Input.mousePosition))
            {
                return true;
            }
        }
        else
        {
            // full scroll area
            return true;
        }
        return false;
    }
    /// <summary>
    /// Acceleration
    /// </summary>
    private void Acceleration()
    {
        // Only Y tilt beyond a 0.1 dead zone drives X, with the sign inverted; e.g. y 0.3 gives x
        // -0.3 before scaling. Tilt on X never contributes.
        if (Input.acceleration.x != 0 || Input.acceleration.y != 0)
        {
            Vector2 temp = Vector2.zero;
            if (Input.acceleration.y > CGameGlobals.InputScrollAccelerationMinValue || Input.acceleration.y < -CGameGlobals.InputScrollAccelerationMinValue) temp.x = -Input.acceleration.y;

            // we have an scrolling point
            if (temp.x != 0 || temp.y != 0)
            {
                m_deltaAcceleration = temp * CGameGlobals.InputAccelerationScrollCalcFaktor;
                bActivatedAcceleration = true;
            }
            else
            {
                m_deltaAcceleration = Vector2.zero;
                bActivatedAcceleration = false;
            }
        }
        else
        {
            m_deltaAcceleration = Vector2.zero;
            bActivatedAcceleration = false;
        }
    }
    /// <summary>
    /// Touchsceen Keyboard TextInput
    /// </summary>
    private void TextInput()
    {
        foreach (char c in Input.inputString)
        {
            // Backspace removes the last character and does nothing on empty text. Carriage
            // returns and newlines are dropped.
            if (c == "\b"[0])
            {
                if (m_sKeyBoardText.Length != 0)
                {
                    m_sKeyBoardText = m_sKeyBoardText.Substring(0, m_sKeyBoardText.Length - 1);
                }
            }
            else
            {
                if (c == "\n"[0] || c == "\r"[0])
                {
                    // line breaks are ignored
                }
                else
                {
                    m_sKeyBoardText += c.ToString();        
                }
            }
        }
    }
    /// <summary>
    /// Is Keyboard open?
    /// </summary>
    /// <returns></returns>
    public bool IsKeyboardOpen()
    {
        if (keyboard != null && keyboard.active) return true;
        else
            return false;
    }
    /// <summary>
    /// Close Keyboard
    /// </summary>
    public void CloseKeyboard()
    {
        if (keyboard != null)
            keyboard.active = false;
    }
    /// <summary>
    /// Starts the textfield modification mode
    /// </summary>
    public void StartTextFieldModification(string _text)
    {
        // The keyboard reference is static, so opening one replaces it for every instance.
        keyboard = TouchScreenKeyboard.Open(_text, TouchScreenKeyboardType.NamePhonePad);

        m_sKeyBoardText = _text;
    }
    /// <summary>
    /// Starts the textfield modification mode
    /// </summary>
    public void StartTextFieldModification(string _text, TouchScreenKeyboardType _Type)
    {
        // This overload opens the keyboard with autocorrection off.
        keyboard = TouchScreenKeyboard.Open(_text, _Type, false);

        m_sKeyBoardText = _text;
    }
    /// <summary>
    /// Check if gameobject clicked
    /// </summary>
    /// <param name="_object"></param>
    public bool CheckGameObjectClicked(GameObject _object)
    {
        return this.CheckGameObjectClicked(_object, Camera.mainCamera);
    }
    /// <summary>
    /// Check if gameobject clicked
    /// </summary>
    /// <param name="_object"></param>
    /// <param name="_camera"></param>
    public bool CheckGameObjectClicked(GameObject _object, Camera _camera)
    {
        // Only touches are checked; mouse clicks never return true.
        int touchCount = Input.touchCount;
        for (int i = 0; i < touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            bool intersected = CUnityUtils.HitTest(_object.transform, touch.position, _camera);

            // Check also childs
            Collider[] colliders = _object.GetComponentsInChildren<Collider>();
            // If the object itself is missed, a hit on any child collider counts.
            if (!intersected)
            {
                for (int ii = 0; ii < colliders.Length; ii++)
                {
                    if (CUnityUtils.HitTest(colliders[ii].transform, touch.position, _camera))
                        intersected = true;
                }
            }
            
            if (intersected)
            {
                // True only on the frame a single tap begins over the object. The second tap of a
                // double tap (tapCount 2) returns false.
                if (touch.phase == TouchPhase.Began)
                {
                    if (touch.tapCount == 1)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
