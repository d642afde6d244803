using UnityEngine;
using CommonUnity;

/// <summary>
/// Orthographic 2D camera kept inside an arena rectangle. Callers set target ortho size and
/// position; while Activated, Update moves the real camera toward them each frame.
/// </summary>
public class CCamera2D : MonoBehaviour 
{
  /// <summary>
  /// static attributes
  /// </summary>
  //=======================  
  protected static float m_fPositionDim3_Z = -500.0f;
  protected static float m_fPositionDim3_Y = 500.0f;

  private static CCamera2D m_instance;
  /// <summary>
  /// Lazily takes Camera.mainCamera, creating one if there is none, and adds this component to its
  /// GameObject. The Unity camera goes into the static m_instanceUnityCamera, which subclasses
  /// share.
  /// </summary>
  public static CCamera2D Instance
  {
    get
    {
      if(m_instance == null)
      {
        InitCamera(out m_instanceUnityCamera);        
        m_instance = m_instanceUnityCamera.gameObject.AddComponent<CCamera2D>();        
      }
      
      return m_instance;
    }
  }

  /// <summary>
  /// Initializes the camera.
  /// </summary>
  /// <param name="_camera">the Unity camera to use</param>  
  protected static void InitCamera (out Camera _camera)
  {
    InitCamera(out _camera, CGlobalsBase.OrthoSizeNormal, new Vector3(0.0f, 0.0f, m_fPositionDim3_Z));
  }


  /// <summary>
  /// Initializes the camera.
  /// </summary>
  /// <param name="_camera">the Unity camera to use</param>
  /// <param name="_initOrthoSize">Init ortho size.</param>   
  protected static void InitCamera (out Camera _camera, float _initOrthoSize, Vector3 _initPosition)
  {  
    if (Camera.mainCamera == null)
    {
      CUnityUtils.CreateOrthoMainCamera("CCMainCamera", CGlobalsBase.OrthoSizeNormal, CGlobalsBase.CameraDepthGame);     
    }
    
    _camera = Camera.mainCamera;
    _camera.orthographic = true;
    _camera.orthographicSize = _initOrthoSize;
    
    CDralaviaDebug.Log ("create camera 2d", CDralaviaLogType.Camera2D);
  }
  
  /// <summary>
  /// instance properties
  /// </summary>
  //=======================  
  protected bool m_bActivated = false;
  public bool Activated
  {
    get { return m_bActivated; }
    set { m_bActivated = value; }
  }
  
  /// <summary>
  /// OrthoSize 
  /// </summary>
  /// <returns>The ortho size.</returns>
  /// <param name="_orhtoSize">_orho size.</param>  
  protected static Camera m_instanceUnityCamera;
  public float OrthoSize
  {
    get{ return m_instanceUnityCamera.orthographicSize; }
  }
  
  /// <summary>
  /// OrthoSizeTargetValue 
  /// </summary>
  /// <returns>The ortho size.</returns>
  /// <param name="_orhtoSize">_orho size.</param>  
  protected float m_fOrthoSizeTargetValue;
  public float OrthoSizeTargetValue
  {
    get{ return m_fOrthoSizeTargetValue; }
  }
  
  protected CameraType m_CameraType = CameraType.Vertical;
    
  /// <summary>
  /// Position 
  /// </summary>
  /// <returns>The position.</returns>
  /// <param name="_orhtoSize">_orho size.</param>     
  public Vector2 Position
  {
    // Horizontal type maps world X/Z to the 2D position, with the camera held at m_fPositionDim3_Y
    // above the plane. Vertical type uses X/Y and drops Z. This is the inverse of
    // AdjustCameraPosition.
    get{ if ( m_CameraType == CameraType.Horizontal ) return new Vector2(this.transform.localPosition.x, this.transform.localPosition.z);
        else return this.transform.localPosition; 
      }
  }

  
  /// <summary>
  /// PositionTargetValue 
  /// </summary>
  /// <returns>The target value.</returns>
  /// <param name="_orhtoSize">_orho target value.</param>  
  protected Vector2 m_vPositionTargetValue;
  public Vector2 PositionTargetValue
  {
    get{ return m_vPositionTargetValue; }
  }
  
  
  /// <summary>
  /// Flipped camera ( 180 degrees Z -> y )
  /// </summary>
  protected bool m_bFlippedCamera = false;
  public bool FlippedCamera
  {
    get{ return m_bFlippedCamera; }
    set{ m_bFlippedCamera = value; }
  }
  
  protected bool m_bScrollingFreezeXActive = false;
  public bool ScrollingFreezeXActive
  {
    get{ return m_bScrollingFreezeXActive; }
    set{ m_bScrollingFreezeXActive = value; }
  }
  
  protected bool m_bScrollingFreezeYActive = false;
  public bool ScrollingFreezeYActive
  {
    get{ return m_bScrollingFreezeYActive; }
    set{ m_bScrollingFreezeYActive = value; }
  }
  
  protected Vector2 m_vArenaPos;
  protected Vector2 m_vArenaSize;
  /// <summary>
  /// ArenaSize 
  /// </summary>
  /// <returns>The aren size.</returns>
  /// <param name="_arenSize">_aren size.</param>      
  public Vector2 ArenaSize
  {
    get{ return m_vArenaSize; }
  }
  
  public Vector2 ArenaPos
  {
    get{ return m_vArenaPos; }
  }  
  
  
  //
  protected Vector2 m_vPositionLeftBottom;
  protected Vector2 m_vPositionRightTop;
  
  /// <summary>
  /// OrthoSize 
  /// </summary>
  protected float m_fOrthoSizeMin;   // min OrthoSize ===> max Zoom factor Level
  protected float m_fOrthoSizeMax;   // max OrthoSize ===> min Zoom factor Level
  protected float m_fMinOrthoSizeManual;
  protected float m_fMaxOrthoSizeManual;  

  protected bool m_bActivatedScrolling = true;
  /// <summary>
  /// Activates the scrolling.
  /// </summary>
  /// <value><c>true</c> if activated; otherwise, <c>false</c>.</value>  
  public bool ActivatedScrolling
  {
    get{ return m_bActivatedScrolling; }
    set { m_bActivatedScrolling = value; }
  }
  
  protected bool m_bActivatedZoom = true;
  /// <summary>
  /// Activates the zoom.
  /// </summary>
  /// <value><c>true</c> if activated; otherwise, <c>false</c>.</value>  
  public bool ActivatedZoom 
  {
    get{ return m_bActivatedZoom; }
    set { m_bActivatedZoom = value; }
  }

  
  /// <summary>
  /// Awake this instance.
  /// </summary>  
  protected virtual void Awake()
  {
    m_vPositionTargetValue = new Vector2(0.0f, 0.0f);
  }
  
  /// <summary>
  /// Update this instance.
  /// </summary>  
  protected virtual void Update()
  {
    if(m_bActivated)
    {     
      if(ActivatedZoom) Zoom();
      if(ActivatedScrolling) Scrolling();
      
      if(!IsOrthoSizeAdjusted()) 
      {
        UpdateAdjustOrthoSize();
      }
      
      if(!IsPositionAdjusted())
      {
        UpdateAdjustPosition();
      }  
    }
  }
  
  /// <summary>
  /// Updates the adjust ortho size.
  /// </summary>  
  protected virtual void UpdateAdjustOrthoSize()
  {
    if (m_instanceUnityCamera == null) return;
    SetSafeOrthoSize(m_fOrthoSizeTargetValue);
  }
  
  /// <summary>
  /// Updates the adjust position.
  /// </summary>  
  protected virtual void UpdateAdjustPosition()
  {
    AdjustCameraPosition(PositionTargetValue);
  }
  
  /// <summary>
  /// Adjusts the camera position.
  /// </summary>
  /// <param name="_instantPosition">_instant position.</param>  
  protected virtual void AdjustCameraPosition(Vector2 _instantPosition)
  {
    // Vertical type keeps Z at m_fPositionDim3_Z. Horizontal type fixes Y at m_fPositionDim3_Y and
    // stores the 2D y in Z.
    Vector3 instantPosition3D = new Vector3(_instantPosition.x, _instantPosition.y, m_fPositionDim3_Z);

    if ( m_CameraType == CameraType.Horizontal)
    {
      instantPosition3D.y = m_fPositionDim3_Y;
      instantPosition3D.z = _instantPosition.y;
    }

    transform.localPosition = instantPosition3D;
  }
  
  /// <summary>
  /// Sets the OrthoSize if it is valid.
  /// </summary>
  /// <param name="_orthoSize">_ortho size.</param>  
  protected void SetSafeOrthoSize(float _orthoSize)
  {
      // Values outside 1..10000, and NaN, are only logged, and the camera keeps its current size.
      // Comparisons with NaN are always false, so IsNaN is the check that catches it.
      if (float.IsNaN(_orthoSize) || 
          float.IsInfinity(_orthoSize) ||
          float.IsNegativeInfinity(_orthoSize) ||
          float.IsPositiveInfinity(_orthoSize) ||
          _orthoSize == float.NaN ||
          _orthoSize == float.NegativeInfinity ||
          _orthoSize == float.PositiveInfinity ||
          _orthoSize < float.MinValue ||
          _orthoSize > float.MaxValue ||
          (_orthoSize < 1.0f) || 
          (_orthoSize > 10000.0f))
      {
        CDralaviaDebug.LogError ("invalid orthosize", CDralaviaLogType.Camera2D);
        CDralaviaDebug.LogError ("orthoSize: " + _orthoSize, CDralaviaLogType.Camera2D);
        return;
      }

      m_instanceUnityCamera.orthographicSize = _orthoSize;
  }
  
  /// <summary>
  /// Raises the pre cull event.
  /// </summary>  
  protected virtual void OnPreCull()
  {
    // Mirrors the image horizontally by scaling the projection's X by -1. The projection is reset
    // first, so the scale is applied once per frame instead of compounding every frame.
    if(m_bFlippedCamera)     
    {
      camera.ResetWorldToCameraMatrix();
      camera.ResetProjectionMatrix();
      camera.projectionMatrix = camera.projectionMatrix * Matrix4x4.Scale( new Vector3(-1,1,1) );
    }
  }
  
  /// <summary>
  /// Activate the specified _leftBottomBorderPos, _rightTopRightPos and _initOrthoSize.
  /// </summary>
  /// <param name="_leftBottomBorderPos">_left bottom border position.</param>
  /// <param name="_rightTopRightPos">_right top right position.</param>
  /// <param name="_initOrthoSize">_init ortho size.</param>
  public virtual void Activate (Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, CameraType _cameraType, float _initOrthoSize)
  {
    int mask = 17;
    Activate(_leftBottomBorderPos, _rightTopRightPos, _initOrthoSize, false, mask, _cameraType);

  }

  public void Activate (Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, float _initOrthoSize, bool _cameraFlipped, int _cullingmask)  
  {
    Activate(_leftBottomBorderPos, _rightTopRightPos, _initOrthoSize, _cameraFlipped, _cullingmask, CameraType.Vertical);
  }
  
  public void Activate (Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, float _initOrthoSize, bool _cameraFlipped, int _cullingmask, CameraType _cameraType)  
  {
    Activated = true;
    m_CameraType = _cameraType;
    m_instanceUnityCamera.cullingMask = _cullingmask;
    
    // set arena size and position
    m_vArenaPos = (_leftBottomBorderPos + _rightTopRightPos) * 0.5f; 
    
    m_vArenaSize.x = _rightTopRightPos.x - _leftBottomBorderPos.x;
    m_vArenaSize.y = _rightTopRightPos.y - _leftBottomBorderPos.y;
    
    // Order matters. The ortho limits need the arena size. The size is then applied instantly, so
    // that SetCameraPosition computes its position limits from the new size before it clamps the
    // arena centre.
    CalcOrthoSizeLimits();
    SetCameraOrthoSize(_initOrthoSize, true);
    SetCameraPosition(m_vArenaPos, true); 
    
    // OnPreCull reads this flag every frame.
    m_bFlippedCamera = _cameraFlipped;
    
    CDralaviaDebug.Log ("Activate Camera; ArenaPos: " + m_vArenaPos + " ArenaSize: " + m_vArenaSize, CDralaviaLogType.Camera2D);
  }

  /// <summary>
  /// Sets the camera position.
  /// </summary>
  /// <returns>real position.</returns>
  /// <param name="_position">new value.</param>
  public virtual Vector2 SetCameraPosition (Vector2 _position)
  {  
    return SetCameraPosition(_position, false);
  }
  
  /// <summary>
  /// Sets the camera position.
  /// </summary>
  /// <returns>real position.</returns>
  /// <param name="_position">new value.</param>  
  /// <param name="_instant">_instant.</param>
  public virtual Vector2 SetCameraPosition (Vector2 _position, bool _instant)
  {    
    // A repeated target returns without recomputing limits. When the ortho size changes,
    // SetCameraOrthoSize reclamps the target itself.
    if(_position == PositionTargetValue)
    {
      return PositionTargetValue;
    }
    
    // Cell: val vert bottom (horiz lft rght) top( horiz lft rght)
    //( pos horiz. lft )===>3          62<===( pos horiz. rgt )
    //                           
    //                      23===>expquad<===38
    //                           
    // 1. Arena size: 5 x 5 Cell, target position y = 3
    // 2. Cam pos: posY = 2.5 centered , ortho size := 125 ( 2 x y - Cell) , aspect := 3/4 
    // 2.1. Max Camera-position: 2.5 centered by default
    // 2.2. Min Camera-position: 2.5 centered by default     
    CalcCameraPositionLimits();  
    // The target is clamped to the limits for the camera's current size. Without _instant, Update
    // moves the camera there over several frames.
    AdjustPositionTargetValue(_position);
    if( _instant ) AdjustCameraPosition(PositionTargetValue);
    return PositionTargetValue;
  }
  
  protected void AdjustPositionTargetValue (Vector2 _position)
  {
    m_vPositionTargetValue.x = CUtils.Clamp(_position.x, m_vPositionLeftBottom.x, m_vPositionRightTop.x);
    m_vPositionTargetValue.y = CUtils.Clamp(_position.y, m_vPositionLeftBottom.y, m_vPositionRightTop.y);    
  }
  
  protected void ClampTargetCameraPosition ()
  {
    AdjustPositionTargetValue(PositionTargetValue);
  }
  
  protected virtual Vector2 ClampTargetCameraPosition (Vector2 _newPosition)
  {
    _newPosition.x = CUtils.Clamp(_newPosition.x, m_vPositionLeftBottom.x, m_vPositionRightTop.x);
    _newPosition.y = CUtils.Clamp(_newPosition.y, m_vPositionLeftBottom.y, m_vPositionRightTop.y);     
    return _newPosition;
  }
  
  /// <summary>
  /// Determines whether this position of the camera is adjusted.
  /// </summary>
  /// <returns><c>true</c> if this camera position is adjusted; otherwise, <c>false</c>.</returns>
  public virtual bool IsPositionAdjusted()
  {    
    // Within 0.05 units the position counts as reached, and Update stops calling
    // UpdateAdjustPosition.
    if(Vector2.Distance (Position, PositionTargetValue) > 0.05f) return false;
    else return true;
  }
  
  /// <summary>
  /// Set the camera size
  /// </summary>
  /// <param name="_orthoSize">Camera ortho size.</param>
  public virtual float SetCameraOrthoSize(float _orthoSize)
  {    
    return SetCameraOrthoSize(_orthoSize, false);
  }
  
  public virtual float SetCameraOrthoSize (float _orthoSize, bool _instant)
  {
    // An unchanged target returns early, so calling this every frame does not reclamp the
    // position. An instant call always applies, as the limits may have changed since.
    if(_orthoSize == m_fOrthoSizeTargetValue && !_instant)
    {
      return m_fOrthoSizeTargetValue;
    }
      
    m_fOrthoSizeTargetValue = CUtils.Clamp(_orthoSize, 
                                           m_fOrthoSizeMin, 
                                           m_fOrthoSizeMax);
                                
    // Limits come from the larger of the camera's current size and the new target, so the position
    // also fits once a growing size has eased to its target.
    CalcCameraPositionLimits(Mathf.Max(m_instanceUnityCamera.orthographicSize, m_fOrthoSizeTargetValue), out m_vPositionLeftBottom, out m_vPositionRightTop);
    ClampTargetCameraPosition();
    if(_instant) SetSafeOrthoSize(m_fOrthoSizeTargetValue);
    return m_fOrthoSizeTargetValue;
  }
  
  /// <summary>
  /// Determines whether this OrthoSize is adjusted.
  /// </summary>
  /// <returns><c>true</c> if this OrthoSize is adjusted; otherwise, <c>false</c>.</returns>
  public virtual bool IsOrthoSizeAdjusted()
  {
    if(m_instanceUnityCamera == null) return false;        
    if(m_instanceUnityCamera.orthographicSize != OrthoSizeTargetValue) return false;
    else return true;
  }
  
  /// <summary>
  /// Sets ortho size manually.
  /// </summary>
  /// <param name="_manualMinOrthoSize">_manual minimale ortho size.</param>
  /// <param name="_manualMaxOrthoSize">_manual max ortho size.</param>
  public void SetManualOrthoSize (float _manualMinOrthoSize, float _manualMaxOrthoSize)
  {
    // Non-positive arguments leave the stored manual limit unchanged. If min would exceed max, min
    // is lowered to max.
    if (_manualMaxOrthoSize > 0.0f) m_fMaxOrthoSizeManual = _manualMaxOrthoSize;    
    if (_manualMinOrthoSize > 0.0f)  m_fMinOrthoSizeManual = _manualMinOrthoSize;
    
    if (m_fMinOrthoSizeManual > m_fMaxOrthoSizeManual)
    {
      m_fMinOrthoSizeManual = m_fMaxOrthoSizeManual;
      CDralaviaDebug.LogWarning ("manual ortho size: min size = max size");
    }
  
    CalcOrthoSizeLimits();
  }
  
  /// <summary>
  /// Calculates the ortho size limits.
  /// </summary>
  protected virtual void CalcOrthoSizeLimits ()
  {        
    CalcOrthoSizeLimits(m_vArenaSize, out m_fOrthoSizeMin, out m_fOrthoSizeMax);
  }

  protected void CalcOrthoSizeLimits (Vector2 _ArenaSize, out float _minOrthoSize, out float _maxOrthoSize)
  { 
    // The largest size whose view still fits the arena is the smaller of half the height and half
    // the width divided by the aspect. Example: arena 1000x500 at aspect 4/3 gives 375 and 250, so
    // the max is 250. The min is always 100.
    float orthoHorizSize = _ArenaSize.x * 0.5f * (1.0f / CGameGlobals.screenAspectRatio);
    float orthoVertSize = _ArenaSize.y * 0.5f;

    if (orthoHorizSize < orthoVertSize) _maxOrthoSize = orthoHorizSize;
    else _maxOrthoSize = orthoVertSize;

    _minOrthoSize = 100.0f;
    
    // Manual limits are skipped entirely when both are negative.
    if (m_fMaxOrthoSizeManual < 0.0f && m_fMinOrthoSizeManual < 0.0f) return;

    if (m_fMaxOrthoSizeManual > 0.0f &&
        m_fMaxOrthoSizeManual < _maxOrthoSize &&
        m_fMaxOrthoSizeManual > _minOrthoSize)
    {
      _maxOrthoSize = m_fMaxOrthoSizeManual;
    }

    if (m_fMinOrthoSizeManual > 0.0f &&
        m_fMinOrthoSizeManual < _maxOrthoSize &&
        m_fMinOrthoSizeManual > _minOrthoSize)
    {
      _minOrthoSize = m_fMinOrthoSizeManual;
    }
  }
  
  /// <summary>
  /// Calculates the camera camera position limits.
  /// Cell: val vert bottom horiz lft rght
  //( pos horiz. lft )===>3          62<===( pos horiz. rgt )
  //                           
  //                     23===>expquad<===38
  //                           
  // 1. Arena size: 5 x 5 Cell, target position y = 3
  // 2. Cam pos: arena / 2 centered , ortho size := 125 ( 2 x y - Cell) , aspect := 3/4 
  // 2.1. Max Camera-position: 2.5 centered by default
  // 2.2. Min Camera-position: 2.5 centered by default
  /// </summary>
  public void CalcCameraPositionLimits (float _orthoSize, out Vector2 _minPos, out Vector2 _maxPos)
  {    
    // Calc maxpos

    // x value
    _maxPos.x = m_vArenaSize.x * 0.5f - _orthoSize * CGameGlobals.screenAspectRatio; // max camera x
    // The camera centre may move by half the arena minus half the view, where the view's
    // half-width is size times aspect. Example: arena 1000x500, size 200, aspect 4/3 gives max x =
    // 500 - 266.7 = 233.3 and max y = 250 - 200 = 50, both offset by the arena centre. If the view
    // is larger than the arena, max falls below min.
    _minPos.x = -_maxPos.x; // min camera x 
    
    // y value
    _maxPos.y = m_vArenaSize.y * 0.5f - _orthoSize; // max camera y
    _minPos.y = -_maxPos.y; // min camera y
    

    // adjust relative to target pos 
    _maxPos = _maxPos + m_vArenaPos;
    _minPos = _minPos + m_vArenaPos;  
  }
  
  /// <summary>
  /// Calculates the camera camera position limits.
  /// </summary>
  protected void CalcCameraPositionLimits ()
  {
    if(m_instanceUnityCamera == null)
    {
      CDralaviaDebug.LogError ("Unity camera is null", CDralaviaLogType.Camera2D);
      return;
    }
          
    // Uses the camera's actual size, not the target.
    CalcCameraPositionLimits(m_instanceUnityCamera.orthographicSize, out m_vPositionLeftBottom, out m_vPositionRightTop);
  }
  
  /// <summary>
  /// CameraSize zoom by key + and x (via direct access to unity3d zoom functionality)
  /// </summary>
  protected virtual void Zoom()
  {
    if(CInputManager.Instance == null) return;      
    if(CInputManager.Instance.ActivatedZoom)   
    {
      // A positive CurrentZoom shrinks the size, which zooms in. Example: zoom 2 at size 125
      // requests 115, which is then clamped to the limits.
      float zoomFactorLevel = CInputManager.Instance.CurrentZoom * 5;
      SetCameraOrthoSize(m_instanceUnityCamera.orthographicSize - zoomFactorLevel);
    }
  }
  
  /// <summary>
  /// Mouse scrolling
  /// </summary>
  protected void Scrolling()
  { 
    if(CInputManager.Instance == null) return;       
    if(CInputManager.Instance.ActivatedScrolling)   
    {  
      // The delta is scaled by size/100 so panning speed follows the zoom level. Example: at size
      // 200, a delta of 3 moves 6 units.
      Vector2 positionDiff = CInputManager.Instance.CurrentScrollDeltaPosition * (m_instanceUnityCamera.orthographicSize / 100.0f);
      if(m_bScrollingFreezeXActive) positionDiff.x = 0.0f;
      if(m_bScrollingFreezeYActive) positionDiff.y = 0.0f;
      
      // When there is no input, the target is set to the actual position, so any easing still in
      // progress stops where the camera is now.
      if(positionDiff.magnitude > 0.0f)
      {
        CalcScrollingCameraPosition(positionDiff);
      }
      else
      {
        // Set to current Position
        SetCameraPosition(Position);
      }      
    }
  }
  
  /// <summary>
  /// Calcs the scrolling camera position.
  /// </summary>
  /// <param name="_positionDiff">_position diff.</param>  
  protected virtual void CalcScrollingCameraPosition (Vector2 _positionDiff)
  { 
    Vector2 newPosition = PositionTargetValue;
    // The camera moves against the drag so the content follows the pointer. A flipped view
    // reverses the sign on both axes.
    if(!FlippedCamera) newPosition -= _positionDiff;	                    // standard
    else newPosition += _positionDiff;                                  // flipped
    SetCameraPosition(newPosition);
  }
}
