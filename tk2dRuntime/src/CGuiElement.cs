/*
 * Base behaviour for GUI elements: a rectangle of Size with alignment, hit-tested in world space
 * through the camera of the enclosing CGuiScreen. Updates run in two recursive passes over element
 * children. ScreenUpdate descends while the element itself is enabled. ScreenPostUpdate copies the
 * parent's effective enabled and render flags into each child and applies them to the Unity
 * renderer. Parent, screen, renderer and collider are looked up lazily and cached.
 */
using System;
using UnityEngine;

[Serializable]
public class CGuiElement : CGuiCallbackReceiver
{
  public enum EAlignV
  {
    Top,
    Center,
    Bottom
  };

  public enum EAlignH
  {
    Left,
    Center,
    Right
  };
  
  [SerializeField]
  public Vector2 m_vSize = new Vector2( 100.0f, 100.0f );

  public Vector2 Size
  { 
    get { return m_vSize; } 
    set 
    { 
      m_vSize = value; 
      // Resizing calls OnResize every time, even when the size is unchanged.
      OnResize(); 
    } 
  }

  [SerializeField]
  private EAlignH   m_eAlignH = EAlignH.Center;
  [SerializeField]
  private EAlignV   m_eAlignV = EAlignV.Center;

  [SerializeField]
  private bool   m_bRenderActive = true;
  private bool   m_bRenderActiveInherited = true;
  public bool    RenderActiveInherited { get { return m_bRenderActiveInherited; } }
  [SerializeField]
  private bool   m_bEnabled = true;
  private bool   m_bEnabledInherited = true;
  /// <summary>
  /// Filled from the parent in ScreenPostUpdate. A root element keeps its last value, which starts
  /// as true.
  /// </summary>
  public bool    EnabledInherited { get { return m_bEnabledInherited; } protected set { m_bEnabledInherited = value; } }

  private IScreenUpdateReceiver m_ScreenUpdateReceiver;

  public IScreenUpdateReceiver  ScreenUpdateReceiver 
  { 
    get { return m_ScreenUpdateReceiver; }
    set { m_ScreenUpdateReceiver = value; }
  }
  
  private CGuiScreen           m_Screen;

  /// <summary>
  /// Updated from the parent only for elements without a renderer.
  /// </summary>
  private bool                 m_bVisible = true;

#region Input testing (mouse cursor, game touches ...)
  protected void SetCollider( Collider _Collider )
  {
    m_Collider = _Collider;
  }
#endregion
#region Rendering

  private Renderer GetRenderer()
  { 
    return m_Renderer; 
  }

#endregion 
  
  private CGuiElement m_Parent = null;
  private Renderer m_Renderer = null;
  private Collider m_Collider = null;

  public CGuiElement Parent
  {
    get
    {
      // A found parent is cached. A null result is looked up again on each access.
      if ( null == m_Parent )
      {
        if ( null != gameObject && null != gameObject.transform && null != gameObject.transform.parent && null != gameObject.transform.parent.gameObject )
          m_Parent = gameObject.transform.parent.gameObject.GetComponent<CGuiElement>(); 
      }

      return m_Parent;
    }
  }

  public CGuiElement.EAlignV AlignV
  {
    get { return m_eAlignV; }
    set 
    { 
      m_eAlignV = value; 
      UpdateVertices(); 
    }
  }

  public CGuiElement.EAlignH AlignH
  {
    get { return m_eAlignH; }
    set 
    { 
      m_eAlignH = value; 
      UpdateVertices(); 
    }
  }
  
  /// <summary>
  /// The effective value needs both the own flag and the inherited flag. The setter changes only
  /// the own flag, and children see it at their next post-update.
  /// </summary>
  public bool Enabled
  {
    get { return m_bEnabled && m_bEnabledInherited; }
    set 
    { 
      m_bEnabled = value;
    }
  }

  public bool RenderActive
  {
    get { return m_bRenderActive && m_bRenderActiveInherited; }
    set 
    { 
      m_bRenderActive = value;
    }
  }

  public bool OwnRenderActive { get { return m_bRenderActive; } } 
  public bool OwnEnabled { get { return m_bEnabled; } } 

  /// <summary>
  /// Gives the offset from the transform position to the rectangle's centre. For example, with Size
  /// 100x40, Left gives x +50, so the position is the left edge. Top gives y -20, so the position
  /// is the top edge. Center gives 0.
  /// </summary>
  public Vector3 GetRelativeAnchor()
  {
    float fOffsetX = 0.0f;
    float fOffsetY = 0.0f;

    switch ( m_eAlignH )
    {
      case EAlignH.Left:
        fOffsetX = Size.x * 0.5f;
        break;
      case EAlignH.Right:
        fOffsetX = -Size.x * 0.5f;
        break;
    }

    switch ( m_eAlignV )
    {
      case EAlignV.Top:
        fOffsetY = -Size.y * 0.5f;
        break;
      case EAlignV.Bottom:
        fOffsetY = Size.y * 0.5f;
        break;
    }

    return new Vector3( fOffsetX, fOffsetY, 0.0f );
  }

  public virtual void UpdateVertices()
  {
  }

  protected virtual void OnResize()
  {
  }

  private CGuiTextComponent GuiTextComponent
  {
    get
    {
      // Starts at this object and returns the first CGuiTextComponent found walking up the
      // parents.
      GameObject Go = gameObject;
      while ( null != Go )
      {
        CGuiTextComponent TextComponent = Go.GetComponent<CGuiTextComponent>();
        if ( null != TextComponent )
          return TextComponent;
        else if ( null != Go.transform && null != Go.transform.parent )
          Go = Go.transform.parent.gameObject;
        else
          break;
      }
      return null;
    }
  }

  public bool HitTestSelfAndChilds( Vector3 _vPos )
  {
    Camera Cam = GetCamera();
    if ( null != Cam )
    {
      // The screen point is clamped to the camera's view rect before conversion.
      Vector3 WorldPos = Cam.ScreenToWorldPoint( CUnityUtils.ClampCameraViewRect( Cam, _vPos ) );
      if ( HitTestWorldCoords( WorldPos ) )
        return true;
      else
        return HitTestChildsWorldCoords( WorldPos );
    }
    return false;
  }

  public bool HitTestChildsWorldCoords( Vector3 _vViewPortPos )
  {
    // GetComponentsInChildren also returns this object's own element and searches all descendants,
    // not only direct children.
    CGuiElement[] ChildList = gameObject.GetComponentsInChildren<CGuiElement>();
    foreach ( CGuiElement Element in ChildList )
    {
      if ( null != Element && Element != this )
      {
        if ( Element.HitTestWorldCoords( _vViewPortPos ) )
          return true;
      }
    }
    return false;
  }

  public bool HitTest( Vector3 _vPos )
  {
    Camera Cam = GetCamera();
    if ( null != Cam )
    {
      Vector3 WorldPos = Cam.ScreenToWorldPoint( CUnityUtils.ClampCameraViewRect( Cam, _vPos ) );
      return HitTestWorldCoords( WorldPos );
    }
    return false; 
  }

  /// <summary>
  /// Uses Size in world units around the anchored world position, without the transform's scale or
  /// rotation. Edges count as hits. For example, at the origin with size 100x40 and centred
  /// alignment, x runs from -50 to 50 and y from -20 to 20.
  /// </summary>
  public bool HitTestWorldCoords( Vector3 _vWorldPos )
  {
    Vector3 AnchorPos = GetRelativeAnchor() + transform.position; 
    
    float xMin = AnchorPos.x - Size.x * 0.5f;
    float xMax = AnchorPos.x + Size.x * 0.5f;
    float yMin = AnchorPos.y - Size.y * 0.5f;
    float yMax = AnchorPos.y + Size.y * 0.5f;

    if ( _vWorldPos.x >= xMin )
      if ( _vWorldPos.x <= xMax )
        if ( _vWorldPos.y >= yMin )
          if ( _vWorldPos.y <= yMax )
            return true;
    return false;
  }

  public Collider GetCollider()
  {
    // Uses Unity object truthiness, so a destroyed collider is looked up again.
    if ( m_Collider )
      return m_Collider;
    else
    {
      m_Collider = gameObject.collider;
      return m_Collider;
    }
  }


  /// <summary>
  /// The position adjustment runs only in play mode, so edit-mode execution leaves authored
  /// positions alone.
  /// </summary>
  public virtual void Start()
  {
    OnResize();
    
    if ( null != gameObject )
    {
      CGuiPositionAdjComponent PositionAdjComp = gameObject.GetComponent<CGuiPositionAdjComponent>();
      if ( null != PositionAdjComp )
        if ( Application.isPlaying )
        {
          transform.position = PositionAdjComp.Init( transform.position );
        }
    }

    if ( null == m_Renderer )
      m_Renderer = gameObject.renderer;

    UpdateUnityRendererState();
  }

  public virtual void Update()
  {
  }

  /// <summary>
  /// Only the own enabled flag is checked here, not the inherited one.
  /// </summary>
  public virtual void ScreenUpdate()
  {
    if ( m_bEnabled )
    {
      ScreenUpdateChilds();

      if ( null != m_ScreenUpdateReceiver )
        m_ScreenUpdateReceiver.ScreenUpdate();
    }
  }

  /// <summary>
  /// Recurses only through direct children that carry a CGuiElement, and a child without one ends
  /// descent down that branch.
  /// </summary>
  protected void ScreenUpdateChilds()
  {
    Transform T = gameObject.transform;
    int ChildCount = T.childCount;

    for ( int Idx = 0; Idx < ChildCount; ++Idx )
    {
      Transform TChild = T.GetChild( Idx );
      if ( null != TChild )
      {
        GameObject ChildGo = TChild.gameObject;
        if ( null != ChildGo )
        {
          CGuiElement Child = ChildGo.GetComponent<CGuiElement>();
          if ( null != Child && Child != this )
            Child.ScreenUpdate();
        }
      }
    }   
  }

  public virtual void ScreenPostUpdate( CGuiElement _Parent )
  {
    if ( null != _Parent )
    {
      // A null parent leaves the inherited flags as they were.
      m_bRenderActiveInherited = _Parent.RenderActive;
      m_bEnabledInherited = _Parent.Enabled;
    }
    UpdateUnityRendererState();
    ScreenPostUpdateChilds();
  }

  protected void ScreenPostUpdateChilds()
  {
    Transform T = gameObject.transform;
    int ChildCount = T.childCount;

    for ( int Idx = 0; Idx < ChildCount; ++Idx )
    {
      Transform TChild = T.GetChild( Idx );
      if ( null != TChild )
      {
        GameObject ChildGo = TChild.gameObject;
        if ( null != ChildGo )
        {
          CGuiElement Child = ChildGo.GetComponent<CGuiElement>();
          if ( null != Child && Child != this )
            Child.ScreenPostUpdate( this );
        }
      }
    }   
  }

  public void UpdateUnityRendererState()
  {
    if ( null != GetRenderer() )
    {
      bool bStateCheck = GetRenderer().enabled;
      bool bFinalCheckResult = RenderActive; // Variable very useful while debugging .....
      
      // The renderer is written only when its state differs.
      if ( !( bStateCheck == bFinalCheckResult ) )
        GetRenderer().enabled = bFinalCheckResult;

    }
    else
    {
      CGuiElement ParentElem = Parent;
      if ( null != ParentElem )
      {
        // Without a renderer, visibility comes from the parent's IsVisible.
        m_bVisible = ParentElem.IsVisible();
      }
    }
  }

  void OnDrawGizmosSelected()
  {
    DrawElementGizmos( Color.red );
  }

  void OnDrawGizmos()
  {
    DrawElementGizmos( Color.green );
  }

  protected void DrawElementGizmos( Color _GizmoColor )
  {
    // The rectangle is drawn only for the camera of the element's own screen.
    if ( CDralaviaAppInfo.IsInEditor() && ( Size.x > 0 || Size.y > 0 ) )
    {
      if ( Camera.current == GetCamera() )
      {
        Vector3[] DrawRect = new Vector3[ 4 ];
        Vector3 rSize = Size;
        // Y is flipped so the corner below is the top-left one and the outline runs downward.
        // TransformPoint makes the gizmo follow scale and rotation, unlike the hit test.
        rSize.y = -rSize.y;
        Vector3 Anchor = GetRelativeAnchor();

        Vector3 Corner = Anchor;
        Corner -= rSize * 0.5f;

        DrawRect[ 0 ] = transform.TransformPoint( Corner );
        DrawRect[ 1 ] = transform.TransformPoint( Corner + new Vector3( rSize.x, 0.0f, 0.0f ) );
        DrawRect[ 2 ] = transform.TransformPoint( Corner + rSize );
        DrawRect[ 3 ] = transform.TransformPoint( Corner + new Vector3( 0.0f, rSize.y, 0.0f ) );

        Color ActCol = Gizmos.color;
        Gizmos.color = _GizmoColor;
        Gizmos.DrawLine( DrawRect[ 0 ], DrawRect[ 1 ] );
        Gizmos.DrawLine( DrawRect[ 1 ], DrawRect[ 2 ] );
        Gizmos.DrawLine( DrawRect[ 2 ], DrawRect[ 3 ] );
        Gizmos.DrawLine( DrawRect[ 3 ], DrawRect[ 0 ] );

        // The original colour is restored before the sphere, so the sphere at the origin uses that
        // colour.
        Gizmos.color = ActCol;
        Gizmos.DrawSphere( transform.TransformPoint( 0.0f, 0.0f, 0.0f ), 3.0f );
      }
    }   
  }

  public void DrawDebugFrame()
  {
    DrawDebugFrame( new Vector3( 0, 0, 0 ) );
  }
  
  /// <summary>
  /// _vOffset is the top-left corner in local space, and alignment is not applied. Lines use the
  /// current Gizmos colour and appear only while the renderer is enabled.
  /// </summary>
  public void DrawDebugFrame( Vector3 _vOffset )
  {
    if ( CDralaviaAppInfo.IsInEditor() && ( Size.x > 0 || Size.y > 0 ) && null != renderer && renderer.enabled )
    {
      Vector3[] DrawRect = new Vector3[ 4 ];
      Vector3 rSize = Size;
      rSize.y = -rSize.y;

      DrawRect[ 0 ] = transform.TransformPoint( _vOffset );
      DrawRect[ 1 ] = transform.TransformPoint( _vOffset + new Vector3( rSize.x, 0.0f, 0.0f ) );
      DrawRect[ 2 ] = transform.TransformPoint( _vOffset + rSize );
      DrawRect[ 3 ] = transform.TransformPoint( _vOffset + new Vector3( 0.0f, rSize.y, 0.0f ) );

      Gizmos.DrawLine( DrawRect[ 0 ], DrawRect[ 1 ]);
      Gizmos.DrawLine( DrawRect[ 1 ], DrawRect[ 2 ]);
      Gizmos.DrawLine( DrawRect[ 2 ], DrawRect[ 3 ]);
      Gizmos.DrawLine( DrawRect[ 3 ], DrawRect[ 0 ]);
    }   
  }

  public Camera GetCamera()
  {
    CGuiScreen Screen = GetScreen();
    if ( null != Screen )
    {
      return Screen.GetComponent<Camera>();
    }
    return null;
  }
  
  public CGuiScreen GetScreen()
  {
    // Cached after the first non-null result.
    if ( null == m_Screen )
    {
      m_Screen = GetScreen( gameObject );
    }
    return m_Screen;
  }

  /// <summary>
  /// Checks the object itself first, then each ancestor, and returns null at the root.
  /// </summary>
  public static CGuiScreen GetScreen( GameObject _Object )
  {
    while ( null != _Object )
    {
      CGuiScreen Screen = _Object.GetComponent<CGuiScreen>();
      if ( null != Screen )
        return Screen;
      else
      {
        if ( null == _Object.transform.parent )
        {
          break;
        }
        _Object = _Object.transform.parent.gameObject;
      }
    }
    return null;
  }

  protected bool IsVisible()
  {
    return m_bVisible && RenderActive;
  }

  public void PlayAnimQueued( string _AnimName )
  {
    Animation aInterface =  animation;
    if ( null != aInterface )
    {
      // The animation plays at once and stops animations on the same layer.
      aInterface.PlayQueued( _AnimName, QueueMode.PlayNow, PlayMode.StopSameLayer );
    }  
  }

  public void StopAnim( string _AnimName )
  {
    Animation aInterface =  animation;
    if ( null != aInterface )
    {
      aInterface.Stop();
    }
  }

  /// <summary>
  /// Recursion passes only through element children, so other child objects and their subtrees keep
  /// their layer.
  /// </summary>
  public void SetLayer( int _Layer )
  {
    gameObject.layer = _Layer;     
    SetLayerChilds( _Layer );
  }

  protected void SetLayerChilds( int _Layer )
  {
    Transform T = gameObject.transform;
    int ChildCount = T.childCount;

    for ( int Idx = 0; Idx < ChildCount; ++Idx )
    {
      Transform TChild = T.GetChild( Idx );
      if ( null != TChild )
      {
        GameObject ChildGo = TChild.gameObject;
        if ( null != ChildGo )
        {
          CGuiElement Child = ChildGo.GetComponent<CGuiElement>();
          if ( null != Child && Child != this )
            Child.SetLayer( _Layer );
        }
      }
    }   
  }
}
