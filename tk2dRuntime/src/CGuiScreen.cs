using UnityEngine;

/// <summary>
/// Root of a GUI screen: the object with the screen's Camera, above its element tree (e.g. the
/// "GuiNull" element of CGuiCreator.CreateGuiScreen). Each screen renders its own layout layer.
/// On Start it joins its owning CLogicGui: the logic that already lists it, or else the logic
/// whose scene was loaded last. It routes the tree's GUI events to that logic and marks the
/// logic's screen as initialised. A screen without a logic is updated by CScreenManager.
/// </summary>
[AddComponentMenu("DRALAVIAGui/GuiScreen")]
public class CGuiScreen : CGuiElement
{
  private int       m_Layer = -1;
  private CLogicGui m_Logic = null;

  /// <summary>
  /// The layout layer of this screen, locked in Awake and freed in OnDestroy.
  /// </summary>
  public int Layer
  {
    get { return m_Layer; }
  }

  public Camera GuiCamera
  {
    get { return GetComponent<Camera>(); }
  }

  void Awake()
  {
    m_Layer = CGlobalsBase.GetAndLockLayoutLayer();
    if ( null != GuiCamera )
      GuiCamera.cullingMask = CGlobalsBase.ConvertLayerToMask( m_Layer );
  }

  public override void Start()
  {
    base.Start();

    SetLayer( m_Layer );
    JoinLogic();
  }

  void OnDestroy()
  {
    if ( m_Layer >= 0 )
      CGlobalsBase.FreeLockedLayoutLayer( m_Layer );
    m_Layer = -1;
  }

  /// <summary>
  /// Updates the whole tree from the root down; the root keeps its own flags.
  /// </summary>
  public void ScreenPostUpdate()
  {
    ScreenPostUpdate( null );
  }

  private void JoinLogic()
  {
    if ( null != CLogicManager.Instance )
    {
      foreach ( CLogicGui Logic in CLogicManager.Instance.GetLogics<CLogicGui>() )
      {
        if ( Logic.GuiScreens.Contains( this ) )
          m_Logic = Logic;
      }
      string Level = Application.loadedLevelName;
      if ( null == m_Logic && !string.IsNullOrEmpty( Level ) )
      {
        m_Logic = CLogicManager.Instance.GetLogicBySceneName<CLogicGui>( Level );
        if ( null != m_Logic )
          m_Logic.AddScreen( this );
      }
    }

    if ( null != m_Logic )
    {
      GuiCallbackReceiver = m_Logic;
      m_Logic.m_bScreenInit = true;
    }
    else if ( null != CScreenManager.Instance )
      CScreenManager.Instance.AddScreen( this );
  }
}
