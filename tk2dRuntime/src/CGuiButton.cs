/*
 * Turns a GUI element into a clickable button that runs in two passes each frame. ScreenUpdate
 * hit-tests the mouse, reads Fire1 and puts at most one pending state into m_eNextState through
 * ChangeState. ScreenPostUpdate then commits that state, plays the press sound, toggles selection
 * and raises OnGuiButtonEvent. The static priority fields are shared by every button, so a later
 * request from a higher-priority button drops the pending state of the earlier holder. Selection
 * can tie into a CGuiButtonGroup found among the ancestors at Start, and each state can show its
 * own object and scale.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class CGuiButton : CGuiElement
{
  /// <summary>
  /// Indexed by state. Each entry's CGuiElement is shown only while that state is current, or the
  /// pressed entry while selected and no m_SelectedObj is set.
  /// </summary>
  public CStateObjects  m_StateObjects = new CStateObjects();
  public CStateObjects.EState m_eState = CStateObjects.EState.STATE_NORMAL;
  /// <summary>
  /// STATE_EOL means no change is pending. ChangeState fills this slot and ScreenPostUpdate commits
  /// it and resets it to STATE_EOL.
  /// </summary>
  private CStateObjects.EState m_eNextState = CStateObjects.EState.STATE_EOL;

  /// <summary>
  /// Scale according to the s_vStateScales instead of the m_vStateScales.
  /// </summary>
  public bool   m_bUseDefaultScales = true;
  /// <summary>
  /// Used instead of s_vStateScales when m_bUseDefaultScales is false, and then it needs an entry
  /// at every state's numeric index.
  /// </summary>
  public Vector3[] m_vStateScales;
  /// <summary>
  /// Scaling runs only when this is true and m_vStateScales is non-null. Using the default table
  /// therefore still needs m_vStateScales assigned, and an empty array suffices.
  /// </summary>
  public bool   m_bUseStateScales = false;
  
  [SerializeField]
  private string      m_EventIdentifier = string.Empty;

  /// <summary>
  /// The value "#NONE#" silences this button, while an empty value falls back to s_SfxPressDefault.
  /// </summary>
  [SerializeField]
  private string      m_SfxPress = string.Empty;

  private bool        m_bMouseOver;

  [SerializeField]
  private bool        m_bIsGroupButton = false;
  [SerializeField]
  private bool        m_bSelected;
  [SerializeField]
  private bool        m_bCheckButton;
  
  [SerializeField]
  private GameObject  m_SelectedObj;
  [SerializeField]
  private float       m_Priority;
  
  /// <summary>
  /// Starts true and blocks button events. ScreenPostUpdate clears it in the first call where Fire1
  /// is not held, and it then stays false, so a press already under way when the button appears
  /// raises no event.
  /// </summary>
  protected bool      m_bLocked = true;
  private object      m_UserData;
  /// <summary>
  /// Notified on every assignment to Selected.
  /// </summary>
  private CGuiButtonGroupCallback m_GroupCallback;
  private CGuiButtonGroup m_ButtonGroup;

  private static string       s_SfxPressDefault;
  private static IGuiButtonFilter    s_ButtonFilter = null;

  public static IGuiButtonFilter ButtonFilter
  {
    get { return s_ButtonFilter; }
    set { s_ButtonFilter = value; }
  }

  protected void SetMouseOver( bool _bMouseOver )
  {
    m_bMouseOver = _bMouseOver;
  }

  public bool IsGroupButton
  {
    get { return m_bIsGroupButton; }
    set { m_bIsGroupButton = value; }
  }

  public CGuiButtonGroupCallback GroupCallback
  {
    get { return m_GroupCallback; }
    set { m_GroupCallback = value; }
  }

  public GameObject SelectedObject
  {
    get { return m_SelectedObj; }
    set { m_SelectedObj = value; }
  }

  // Priority of one frame if set static. Set every frame to block the input of all other buttons.
  private static bool s_bBlockedByOtherButtons = false;

  public static bool BlockedByOtherButtons
  {
    get { return s_bBlockedByOtherButtons; }
    set { s_bBlockedByOtherButtons = value; }
  }

  
  /// <summary>
  /// Shared by all buttons. ChangeState accepts a request only from a button whose Priority is
  /// strictly above this value, then raises it to that Priority. Here it is lowered only through
  /// the HighestPriority setter.
  /// </summary>
  private static float s_Priority = 0;
  private static CGuiButton s_HighestPriorityButton = null;

  public object UserData
  {
    get { return m_UserData; }
    set { m_UserData = value; }
  }
  
  // sfx which should be played when button was pressed
  public string SfxPress
  {
    get { return m_SfxPress; }
    set { m_SfxPress = value; }
  }

  public bool CheckButton
  {
    get { return m_bCheckButton; }
    set { m_bCheckButton = value; }
  }

  // sfx which should be played when button was pressed, if there is no 
  // button specific one
  public static string SfxPressDefault
  {
    get { return s_SfxPressDefault; }
    set { s_SfxPressDefault = value; }
  }
  
  public CStateObjects.EState NextState
  {
    get { return m_eNextState; }
    set { m_eNextState = value; }
  }

  public string EventIdentifier
  {
    get { return m_EventIdentifier; }
    set { m_EventIdentifier = value; }
  }

  public bool Selected
  {
    get { return m_bSelected; }
    set 
    { 
      // The group callback fires on every assignment, even when the value is unchanged.
      m_bSelected = value; 
      if ( null != m_GroupCallback )
        m_GroupCallback.OnSelection( this, m_bSelected ); 
    }
  }

  public float Priority
  {
    get { return m_Priority; }
    set { m_Priority = value; }
  }

  public static float HighestPriority
  {
    get { return s_Priority; }
    set { s_Priority = value; }
  }

  public static CGuiButton HighestPriorityButton
  {
    get { return s_HighestPriorityButton; }
    set { s_HighestPriorityButton = value; }
  }

  /// <summary>
  /// The scale is captured before the first interpolation, so scaling starts from the authored
  /// localScale.
  /// </summary>
  public override void Start()
  {
    SearchAndSetupButtonGroup();
    m_eNextState = CStateObjects.EState.STATE_EOL;
    m_bMouseOver = false;
    m_vLastScale = transform.localScale;

    base.Start();
  }

  /// <summary>
  /// Walks up from the parent and counts levels, with the parent at 1 and the grandparent at 2. The
  /// first CGuiButtonGroup found gets that count. If AddButton refuses, the search ends and no
  /// group is kept.
  /// </summary>
  private void SearchAndSetupButtonGroup()
  {
    if ( null != gameObject.transform.parent && m_bIsGroupButton )
    {
      GameObject Go = gameObject.transform.parent.gameObject;
      int Index = 1;
      while ( null != Go )
      {
        CGuiButtonGroup ButtonGroup = Go.GetComponent<CGuiButtonGroup>();
        if ( null != ButtonGroup )
        {
          if ( ButtonGroup.AddButton( this, Index ) )
            m_ButtonGroup = ButtonGroup;
          else
            break;
          if ( m_bSelected )
          {
            // A button serialized as selected is made the group's selection once it registers.
            m_ButtonGroup.Select( this );
          }
          break;
        }
        else if ( null != Go.transform && null != Go.transform.parent )
          Go = Go.transform.parent.gameObject;
        else
          Go = null;
        Index++;
      }
    }
  }

  public override void ScreenUpdate()
  {
    base.Update();
    
    if ( !IsVisible() || !Enabled ) // Button not active so don't bother !
    {
      // nothing to do ...
    }
    else
    {
      // Scaling is applied before input is read, so the scale follows the state committed in the
      // previous post-update.
      if ( m_vStateScales != null && m_bUseStateScales )
        UpdateScaling();
    
      // Mouse-over is worked out again each frame. A hit counts only when a CInputManager instance
      // exists and BlockedByOtherButtons is false.
      m_bMouseOver = false;
      // evaluate button and react !
      CInputManager Man = CInputManager.Instance;
      if ( null != Man )
      {
        if ( HitTest( Input.mousePosition ) && !BlockedByOtherButtons )
        {
          m_bMouseOver = true;
        }
      }

      // bIsPressed is true while Fire1 is held. bIsDowned is true only in the frame it goes down.
      bool bIsPressed = Input.GetButton( "Fire1" );
      bool bIsDowned = Input.GetButtonDown( "Fire1" );

      // Going from normal to pressed needs a fresh press inside the rectangle, so sliding in with
      // Fire1 already held does nothing. A pending disable also blocks it.
      if ( m_eState == CStateObjects.EState.STATE_NORMAL && m_eNextState != CStateObjects.EState.STATE_DISABLED )
      {
        if ( m_bMouseOver && bIsDowned )
          ChangeState( CStateObjects.EState.STATE_PRESSED );
      }
      // The over state asks for pressed without checking the mouse.
      if ( m_eState == CStateObjects.EState.STATE_OVER )
      {
        ChangeState( CStateObjects.EState.STATE_PRESSED );
      }
      if ( m_eState == CStateObjects.EState.STATE_PRESSED )
      {  
        // Releasing Fire1 anywhere, even outside the rectangle, asks to return to normal.
        if ( !bIsPressed )
        {
          ChangeState( CStateObjects.EState.STATE_NORMAL );
        }
      }
    }
  }

  /// <summary>
  /// The request is dropped if the state is already current or already pending, if the filter
  /// rejects the button, or if the priority is not above HighestPriority. For example, with
  /// HighestPriority 1, a button of Priority 2 takes over and clears the holder's pending state,
  /// while a button of Priority 1 is ignored.
  /// </summary>
  private void ChangeState( CStateObjects.EState eWantedState )
  {
    if ( eWantedState != m_eState && m_eNextState != eWantedState )
    {
      if ( s_ButtonFilter == null || s_ButtonFilter != null && s_ButtonFilter.ButtonAllowed( this ) )
      {
        if ( HighestPriority < m_Priority )
        {
          if ( null != HighestPriorityButton )
          {
            // Only the previous holder's pending state is dropped, and its committed state stays.
            HighestPriorityButton.RestoreLastState();
          }
          HighestPriority = Priority;
          HighestPriorityButton = this;
          // The current scale becomes the start of the next interpolation.
          m_vLastScale = transform.localScale;
          m_eNextState = eWantedState;
          m_fStateTime = 0.0f;
        }
      }
    }
  }

  private void RestoreLastState()
  {
    m_eNextState = CStateObjects.EState.STATE_EOL;
  }

  public override void ScreenPostUpdate( CGuiElement _Parent )
  {
    if ( !IsVisible() || !Enabled ) // Button not active so don't bother !
    {
      base.ScreenPostUpdate( _Parent );
    }
    else 
    {
      if ( m_eNextState != CStateObjects.EState.STATE_EOL )
      {
        if ( HighestPriority > Priority )
        {
          if ( null != m_SfxPress && m_SfxPress.Length > 0 )
          {
            if ( m_SfxPress != "#NONE#" )
            {
              CAudioManager.Instance.Play( m_SfxPress, PlayType.Once );
            }
          }
          else
          {
            if ( null != s_SfxPressDefault && s_SfxPressDefault != string.Empty )
              CAudioManager.Instance.Play( s_SfxPressDefault, PlayType.Once );
          }
        }
      }
    
      // handle and notify about state changes
      if ( m_eNextState != CStateObjects.EState.STATE_EOL )
      {
        // The commit happens only when the pending state differs from the current one. The sound,
        // selection toggle, event and group selection all come before m_eState is updated.
        if ( m_eState != m_eNextState )
        {
          // Sound plays only when entering pressed and only when an audio manager exists.
          if ( m_eNextState == CStateObjects.EState.STATE_PRESSED && m_eState != CStateObjects.EState.STATE_PRESSED && null != CAudioManager.Instance )
          {
            if ( null != m_SfxPress && m_SfxPress.Length > 0 )
            {
              if ( m_SfxPress != "#NONE#" )
              {
                CAudioManager.Instance.Play( m_SfxPress, PlayType.Once );
              }
            }
            else
            {
              if ( null != s_SfxPressDefault && s_SfxPressDefault != string.Empty )
                CAudioManager.Instance.Play( s_SfxPressDefault, PlayType.Once );
            }
          }

          // A check button flips its selection on each press through the Selected setter, so the
          // group callback is told.
          if ( CheckButton && m_eNextState == CStateObjects.EState.STATE_PRESSED )
            Selected = !Selected;

          // While locked, the state still changes but no event is raised.
          if ( !m_bLocked )
            OnGuiButtonEvent( this, m_eNextState, EventIdentifier );

          switch ( m_eNextState )
          {
            case CStateObjects.EState.STATE_DISABLED:
              break;
            case CStateObjects.EState.STATE_NORMAL :
              break;
            case CStateObjects.EState.STATE_OVER :
              break;
            case CStateObjects.EState.STATE_PRESSED :

              // Only plain group buttons select themselves here. Check buttons handle selection
              // through the toggle above.
              if ( null != m_ButtonGroup && !CheckButton )
              {
                m_ButtonGroup.Select( this );
              }
              break;
            case CStateObjects.EState.STATE_ALERT :
              break;
          }
          // The scale interpolation restarts from the current scale toward the new state's scale.
          m_vLastScale = transform.localScale;
          m_fStateTime = 0.0f;
          m_eState = m_eNextState;
          m_eNextState = CStateObjects.EState.STATE_EOL;
        }
      }

      // disable all custom state specific object renderers
      for ( CStateObjects.EState eState = CStateObjects.EState.STATE_DISABLED; eState < CStateObjects.EState.STATE_EOL; ++eState )
      {
        // RenderActive is set on the state object's CGuiElement and reaches its renderer when that
        // element's own post-update applies it.
        if ( null != m_StateObjects[ eState ] )
        {
          CGuiElement Button = m_StateObjects[ eState ].GetComponent<CGuiElement>();
          if ( null != Button )
            Button.RenderActive = false;
        }
      }
      // enable the own state specific object renderer
      if ( !m_bSelected )
      {
        // When not selected, only the current state's object is shown and the selected object is
        // hidden.
        for ( CStateObjects.EState eState = CStateObjects.EState.STATE_DISABLED; eState < CStateObjects.EState.STATE_EOL; ++eState )
        {
          if ( null != m_StateObjects[ eState ] )
          {
            if ( m_eState == eState )
            {
              CGuiElement Button = m_StateObjects[ eState ].GetComponent<CGuiElement>();
              if ( null != Button )
                Button.RenderActive = true;
            }
          }
        }
        if ( m_SelectedObj )
        {
          CGuiElement Button = m_SelectedObj.GetComponent<CGuiElement>();
          if ( null != Button )
            Button.RenderActive = false;
        }
      }
      else
      {
        // When selected, m_SelectedObj is shown if set. Otherwise the pressed state's object
        // stands in.
        if ( m_SelectedObj )
        {
          CGuiElement Button = m_SelectedObj.GetComponent<CGuiElement>();
          if ( null != Button )
            Button.RenderActive = true;
        }
        else
        {
          GameObject StateObject = m_StateObjects[ CStateObjects.EState.STATE_PRESSED ];
          if ( null != StateObject )
          {
            CGuiElement Button = m_StateObjects[ CStateObjects.EState.STATE_PRESSED ].GetComponent<CGuiElement>();
            if ( null != Button )
              Button.RenderActive = true;
          }
        }
      }
      // The committed state is reported every frame the button is active.
      if ( null != CGuiManager.Instance )
        CGuiManager.Instance.SetAnyButtonPressed( m_eState );

      m_bMouseOver = false;

      // Once false, m_bLocked is never set again, because it is assigned only while still true.
      if ( m_bLocked )
        m_bLocked = Input.GetButton( "Fire1" );

      // The base call runs after the flags are set, so state objects that are children of this
      // button get their renderers updated in the same frame.
      base.ScreenPostUpdate( _Parent );
    }
  }

  /// <summary>
  /// This is a Unity mouse message. The next ScreenUpdate overwrites the value.
  /// </summary>
  void OnMouseOver()
  {
    m_bMouseOver = true;
  }

  /// <summary>
  /// Holds the hit result from ScreenUpdate until the end of ScreenPostUpdate clears it.
  /// </summary>
  public bool GetMouseOver()
  {
    return m_bMouseOver;
  }
  /// <summary>
  /// Indexed by the state's numeric value. The pressed scale is also used for any selected button.
  /// </summary>
  public static Vector3[] s_vStateScales = { Vector3.zero, Vector3.one, new Vector3( 1.1f, 1.1f, 1.0f ), new Vector3( 1.15f, 1.15f, 1.0f ), Vector3.one };
  private Vector3 m_vLastScale;

  /// <summary>
  /// This is the interpolation fraction. It is clamped to 0..1 when used and reset to 0 on each
  /// state change.
  /// </summary>
  private float m_fStateTime;

  /// <summary>
  /// Blends from m_vLastScale toward the target scale. The fraction grows by ten times
  /// CUtils.DeltaTime per call. For example, at a delta of 0.02, a scale going from 1 to 1.15 gives
  /// 1, 1.03, 1.06 and so on, and reaches 1.15 on the sixth call.
  /// </summary>
  private void UpdateScaling()
  {
    // This guards the array index, so STATE_EOL and any values outside the enum range skip
    // scaling.
    if ( m_eState >= 0 && m_eState < CStateObjects.EState.STATE_EOL )
    {
      
      Vector3[] StateScales = m_bUseDefaultScales ? s_vStateScales : m_vStateScales;

      Vector3 vScale;
      // A selected button always uses the pressed scale, whatever its state.
      if ( !m_bSelected )
        vScale = StateScales[ (int) m_eState ];
      else
        vScale = StateScales[ (int) CStateObjects.EState.STATE_PRESSED ];

      m_fStateTime = Mathf.Clamp( m_fStateTime, 0.0f, 1.0f );
      vScale = Vector3.Lerp( m_vLastScale, vScale, m_fStateTime );
      m_fStateTime += CUtils.DeltaTime * 10.0f;

      transform.localScale = vScale;
    }
  }
}
