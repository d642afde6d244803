/*
 * Extends the 2D camera so zoom and position ease toward their targets over several frames instead
 * of snapping. The base Update runs first and calls the overridden easing steps here. When a
 * border tolerance is set, the code then pushes a settled camera back from its position limits and
 * shrinks a too-large ortho size. When fix scrolling is active, the code derives the camera's y
 * from its x along a line between two given points. Each correction writes its result back into
 * the target values so that the easing does not undo it.
 */
using UnityEngine;

public class CCamera2DSmooth : CCamera2D 
{
  /// <summary>
  /// instance attributes
  /// </summary>
  //=======================
  protected float m_fOrthoSizeSmoothFactor = 1.0f;
  protected float m_fPositionSmoothFactor = 1.0f; 
  /// <summary>
  /// Width of the band just inside the position limits that Update pushes the camera out of; zero
  /// switches off both border corrections.
  /// </summary>
  protected float m_fPositionBorderTolerance = 0.0f;
  protected float m_fPositionBorderToleranceSmoothFactor = 1.0f;
  /// <summary>
  /// None of the Activate overloads here set this, so it stays 1.0 as declared.
  /// </summary>
  protected float m_fOrthoSizeBorderToleranceSmoothFactor = 1.0f;
  protected float m_fPositionCurrentTotalDistance;
  /// <summary>
  /// Largest ortho size that still fits the arena once the tolerance is removed from every side;
  /// the long Activate sets it, and Update eases the zoom back below it.
  /// </summary>
  protected float m_fOrthoSizeMaxMinusTolerance;

  /// <summary>
  /// A separate static field from the base class's, so CCamera2D.Instance and this getter each add
  /// their own component to the main camera object if both are used.
  /// </summary>
  private static CCamera2DSmooth m_instance;
  public static new CCamera2DSmooth Instance
  {
    get
    {
      if(m_instance == null)
      {
        // Creates the main camera if none exists and stores it in the static camera field shared
        // by every instance of both classes.
        CCamera2D.InitCamera(out CCamera2D.m_instanceUnityCamera);  
        m_instance = CCamera2D.m_instanceUnityCamera.gameObject.AddComponent<CCamera2DSmooth>();        
      }
      
      return m_instance;
    }
  }
  
  /// <summary>
  /// Activate the specified _leftBottomBorderPos, _rightTopRightPos and _initOrthoSize.
  /// </summary>
  /// <param name="_leftBottomBorderPos">_left bottom border position.</param>
  /// <param name="_rightTopRightPos">_right top right position.</param>
  /// <param name="_initOrthoSize">_init ortho size.</param>
  public override void Activate (Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, CameraType _cameraType, float _initOrthoSize)
  {
    int mask = 17;
    // Defaults: border tolerance 10, all three smoothing factors 1.0, camera not flipped.
    Activate (_leftBottomBorderPos, _rightTopRightPos, 10, 1.0f, 1.0f, 1.0f, _initOrthoSize, false, mask, _cameraType);      
  }
  public virtual void Activate (Vector2 _leftBottomBorderPos, 
                                Vector2 _rightTopRightPos, 
                                float _borderTolerance, 
                                float _borderToleranceSmoothFactor,
                                float _orthoSizeSmoothFactor,
                                float _positionSmoothFactor,
                                float _initOrthoSize,  
                                bool _cameraFlipped,
                                int _cullingmask)  
  {
    Activate(_leftBottomBorderPos, _rightTopRightPos, _borderTolerance, _borderToleranceSmoothFactor, _orthoSizeSmoothFactor, _positionSmoothFactor, _initOrthoSize, _cameraFlipped, _cullingmask, CameraType.Vertical);
  }

  public virtual void Activate (Vector2 _leftBottomBorderPos, 
                                Vector2 _rightTopRightPos, 
                                float _borderTolerance, 
                                float _borderToleranceSmoothFactor,
                                float _orthoSizeSmoothFactor,
                                float _positionSmoothFactor,
                                float _initOrthoSize,  
                                bool _cameraFlipped,
                                int _cullingmask,
                                CameraType _cameraType)  
  {
    // The smoothing values are stored before the base Activate runs, because that call already
    // sets the first ortho size and position.
    m_fPositionBorderTolerance = _borderTolerance;
    m_fPositionBorderToleranceSmoothFactor = _borderToleranceSmoothFactor;
    m_fOrthoSizeSmoothFactor = _orthoSizeSmoothFactor;
    m_fPositionSmoothFactor = _positionSmoothFactor;
    
    Activate(_leftBottomBorderPos, _rightTopRightPos, _initOrthoSize, _cameraFlipped, _cullingmask, _cameraType);  

    // Castlevania test
    ScrollingFreezeYActive = true;

    // Arena shrunk by the tolerance on each side, e.g. 400 x 300 with tolerance 10 gives 380 x
    // 280. The max size computed from that becomes the reduced limit, and the min is discarded.
    // Manual ortho limits still apply inside CalcOrthoSizeLimits.
    Vector2 arenaSize = new Vector2(m_vArenaSize.x - 2.0f * m_fPositionBorderTolerance, m_vArenaSize.y - 2.0f * m_fPositionBorderTolerance);
    float OrthoSizeMin;
    CalcOrthoSizeLimits (arenaSize, out OrthoSizeMin, out m_fOrthoSizeMaxMinusTolerance);
  }
  
  protected bool m_bFixScrollActive = false;
  protected Vector2 m_vFixScrollLeftPosition;
  protected Vector2 m_vFixScrollRightPosition;
  protected Vector2 m_vFixScrollDirection;
  protected Vector2 m_vFixScrollCurrentLeftPosition;
  protected Vector2 m_vFixScrollCurrentRightPosition;
  protected Vector2 m_vFixScrollCurrentDirection;
  public virtual void ActivateFixScrolling (Vector2 _fixScrollLeftPos, Vector2 _fixScrollRightPos)
  {
    m_bFixScrollActive = true;
    m_vFixScrollLeftPosition = _fixScrollLeftPos;
    m_vFixScrollRightPosition = _fixScrollRightPos;    
    // The line is stored as a start point and a unit direction;
    // GetFixScrollingVectorFunctionYValue reads the Current copies.
    m_vFixScrollDirection = (_fixScrollRightPos - _fixScrollLeftPos).normalized;
    m_vFixScrollCurrentDirection = m_vFixScrollDirection;
    m_vFixScrollCurrentLeftPosition = m_vFixScrollLeftPosition;
    m_vFixScrollCurrentRightPosition = m_vFixScrollRightPosition;
  }

  public virtual void DeactivateFixScrolling ()
  {
    m_bFixScrollActive = false;
  }
  
  /// <summary>
  /// Example: endpoints (0,0) and (400,100) give ratio 4 and factor (4/3)/4 = 1/3. A horizontal
  /// line (vert 0) returns false and leaves the factor at 1.
  /// </summary>
  public virtual bool GetFixScrollPositionRatioFactor (out float _ratioFactor)
  {
    _ratioFactor = 1.0f;
    float horiz = m_vFixScrollRightPosition.x - m_vFixScrollLeftPosition.x;
    float vert = m_vFixScrollRightPosition.y - m_vFixScrollLeftPosition.y;
    if (vert == 0.0f) return false;
    float ratio = horiz / vert;

    _ratioFactor = 4.0f / 3.0f / ratio;
    return true;
  }
  
  /// <summary>
  /// Update this instance.
  /// </summary>  
  protected override void Update()
  {
    // Input zoom, scrolling and the easing steps run first, so the corrections below act on this
    // frame's result.
    base.Update();
    
    if(Activated && (m_fPositionBorderTolerance > 0.0f || m_bFixScrollActive))
    {
      // Limits are taken from the current ortho size, not the target, so they match what is on
      // screen now.
      CalcCameraPositionLimits(); 
      float MinPosX = m_vPositionLeftBottom.x + m_fPositionBorderTolerance;
      float MaxPosX = m_vPositionRightTop.x - m_fPositionBorderTolerance;
      float MinPosY = m_vPositionLeftBottom.y + m_fPositionBorderTolerance;
      float MaxPosY = m_vPositionRightTop.y - m_fPositionBorderTolerance;
      
      Vector2 newPosition = Position;      
      float orthoSize = m_instanceUnityCamera.orthographicSize;

      if (m_fPositionBorderTolerance > 0.0f)
      {
        // The border push only runs once the camera is within 0.05 of its target, so it does not
        // fight scrolling that is still under way.
        if (IsPositionAdjusted())
        {
          float adjustDist = CUtils.DeltaTime * m_fPositionBorderToleranceSmoothFactor;
          if(Position.x <= m_vPositionLeftBottom.x + m_fPositionBorderTolerance)
          {
            float border = CUtils.GetEaseFactor(CUtils.EaseType.BackInOut, Position.x, m_vPositionLeftBottom.x + m_fPositionBorderTolerance, m_fPositionBorderTolerance);
            // The camera moves inward from the left limit by tolerance × ease factor × (delta time
            // × smooth factor); the other three branches mirror this for the right, bottom and
            // top.
            newPosition.x += (m_fPositionBorderTolerance * border * adjustDist);
          }
          else if(Position.x >= m_vPositionRightTop.x - m_fPositionBorderTolerance)
          {
            float border = CUtils.GetEaseFactor(CUtils.EaseType.BackInOut, Position.x, m_vPositionRightTop.x - m_fPositionBorderTolerance, m_fPositionBorderTolerance);
            newPosition.x -= (m_fPositionBorderTolerance * border * adjustDist);
          }
        
          if(Position.y <= m_vPositionLeftBottom.y + m_fPositionBorderTolerance)
          {
            float border = CUtils.GetEaseFactor(CUtils.EaseType.BackInOut, Position.y, m_vPositionLeftBottom.y + m_fPositionBorderTolerance, m_fPositionBorderTolerance);
            newPosition.y += (m_fPositionBorderTolerance * border * adjustDist);
          }
          else if(Position.y >= m_vPositionRightTop.y - m_fPositionBorderTolerance)
          {
            float border = CUtils.GetEaseFactor(CUtils.EaseType.BackInOut, Position.y, m_vPositionRightTop.y - m_fPositionBorderTolerance, m_fPositionBorderTolerance);
            newPosition.y -= (m_fPositionBorderTolerance * border * adjustDist);
          }
        }

        if(orthoSize > m_fOrthoSizeMaxMinusTolerance)
        {
          float adjustDist = 10.0f * CUtils.DeltaTime * m_fOrthoSizeBorderToleranceSmoothFactor;
          // Example: size 260 against a reduced max of 250 gives an excess of 10. Each frame
          // removes that excess times the ease factor and 10 × delta time.
          float excessOrthoSize = orthoSize - m_fOrthoSizeMaxMinusTolerance;
          float border = CUtils.GetEaseFactor(CUtils.EaseType.BackInOut, orthoSize, m_fOrthoSizeMaxMinusTolerance, m_fOrthoSizeMax - m_fOrthoSizeMaxMinusTolerance, 0.3f);
          orthoSize -= (excessOrthoSize * border * adjustDist);
        }  
      }
      
      if (m_bFixScrollActive)
      {  
        // The y follows the line at the corrected x, kept inside the tolerance band rather than
        // the full limits.
        float ValueY = GetFixScrollingVectorFunctionYValue(newPosition.x);
        newPosition.y = CUtils.Clamp(ValueY, MinPosY, MaxPosY); 
      }
      
      if (Position != newPosition)
      {
        // The target is also overwritten (and clamped to the limits) so UpdateAdjustPosition does
        // not ease the camera back to the old target next frame.
        AdjustCameraPosition (newPosition);
        // force target value to new 
        AdjustPositionTargetValue(newPosition);
      }
        
      if(m_instanceUnityCamera.orthographicSize != orthoSize) 
      {
        SetSafeOrthoSize(orthoSize);
        // force target value to new 
        m_fOrthoSizeTargetValue = orthoSize; 
      }
    }
  }
  
  /// <summary>
  /// Updates the adjust ortho size.
  /// </summary>  
  protected override void UpdateAdjustOrthoSize()
  {     
    if (m_instanceUnityCamera == null) return;
    float adjustOrthoSize = 60.0f * CUtils.DeltaTime * m_fOrthoSizeSmoothFactor;
    float factor = CUtils.GetEaseFactor (CUtils.EaseType.BackInOut, m_instanceUnityCamera.orthographicSize, OrthoSizeTargetValue, 100.0f, 0.2f);
    float adjustSignOrthoSize = (OrthoSizeTargetValue - m_instanceUnityCamera.orthographicSize);     
    // The step is the remaining difference × ease factor × 60 × delta time × smooth factor.
    // Example: at 200 with target 300, a combined multiplier of 0.5 gives 250.
    float tmpOrthoSize = m_instanceUnityCamera.orthographicSize + (adjustSignOrthoSize * factor * adjustOrthoSize);
    
    // A step that passes the target lands exactly on it, so a large delta time cannot make the
    // size oscillate.
    if((m_instanceUnityCamera.orthographicSize < OrthoSizeTargetValue && tmpOrthoSize > OrthoSizeTargetValue) ||
       (m_instanceUnityCamera.orthographicSize > OrthoSizeTargetValue && tmpOrthoSize < OrthoSizeTargetValue)) 
    {
      tmpOrthoSize = OrthoSizeTargetValue;  
    }
    
    // Clamped again because the current size may lie outside limits that Activate or
    // SetManualOrthoSize changed.
    tmpOrthoSize = CUtils.Clamp(tmpOrthoSize, m_fOrthoSizeMin, m_fOrthoSizeMax);
    
    SetSafeOrthoSize(tmpOrthoSize);
  }
  
  /// <summary>
  /// Updates the adjust position.
  /// </summary>  
  protected override void UpdateAdjustPosition()
  {    
    // move camera over the arena with smooth velocity
    float adjustPosition = 30.0f * CUtils.DeltaTime * m_fPositionSmoothFactor;
    Vector2 adjustSignPos = PositionTargetValue - Position;
    // The ease factor comes from the remaining distance against a range of 500. The step is the
    // offset × that factor × 30 × delta time × smooth factor.
    float factor = CUtils.GetEaseFactor (CUtils.EaseType.BackInOut, 0.0f, adjustSignPos.magnitude, 500.0f, 0.2f);
    Vector3 newPosition = Position + (adjustSignPos * factor * adjustPosition);
    
    // Each axis that passes its target snaps to it separately, so one axis can finish while the
    // other still eases.
    if(((Position.x < PositionTargetValue.x) && (newPosition.x > PositionTargetValue.x)) ||
       ((Position.x > PositionTargetValue.x) && (newPosition.x < PositionTargetValue.x)))
    {
      newPosition.x = PositionTargetValue.x;
    }
    if(((Position.y < PositionTargetValue.y) && (newPosition.y > PositionTargetValue.y)) ||
       ((Position.y > PositionTargetValue.y) && (newPosition.y < PositionTargetValue.y)))
    {
      newPosition.y = PositionTargetValue.y;
    }  
    
    // Done by CCamera2DSmooth.ClampTargetCameraPosition
    newPosition = ClampTargetCameraPosition(newPosition);

    // Only the transform moves; the target stays, so easing continues until IsPositionAdjusted is
    // within 0.05.
    AdjustCameraPosition (newPosition);
  }
  
  protected override Vector2 ClampTargetCameraPosition (Vector2 _newPosition)
  {
    // Done by CCamera2D.ClampTargetCameraPosition
    _newPosition.x = CUtils.Clamp(_newPosition.x, m_vPositionLeftBottom.x, m_vPositionRightTop.x);

    // With fix scrolling, the input y is replaced by the line's y for the clamped x. That y is
    // limited to the tolerance band first, then to the full limits.
    if (m_bFixScrollActive)
    {  
      _newPosition.y = GetFixScrollingVectorFunctionYValue(_newPosition.x);
      // clamp to borders
      float MinPosY = m_vPositionLeftBottom.y + m_fPositionBorderTolerance;
      float MaxPosY = m_vPositionRightTop.y - m_fPositionBorderTolerance;
      _newPosition.y = CUtils.Clamp(_newPosition.y, MinPosY, MaxPosY);
    }
    _newPosition.y = CUtils.Clamp(_newPosition.y, m_vPositionLeftBottom.y, m_vPositionRightTop.y);     
    return _newPosition;
  }
  
  public float GetFixScrollingVectorFunctionYValue (float _cameraXPos)
  {         
    // t is the distance along the unit direction needed to reach this x; valueY is the line's
    // height there. Example: line from (0,100) to (400,300), x = 200 gives y = 200.
    float t = (_cameraXPos - m_vFixScrollCurrentLeftPosition.x) / m_vFixScrollCurrentDirection.x;
    float valueY = m_vFixScrollCurrentLeftPosition.y + (t * m_vFixScrollCurrentDirection.y);
    // The result is limited to the y range between the two endpoints, so x values beyond either
    // end give a flat height.
    float max = (m_vFixScrollLeftPosition.y > m_vFixScrollRightPosition.y) ? m_vFixScrollLeftPosition.y : m_vFixScrollRightPosition.y;
    float min = (m_vFixScrollLeftPosition.y < m_vFixScrollRightPosition.y) ? m_vFixScrollLeftPosition.y : m_vFixScrollRightPosition.y;
    
    if (valueY > max)
    {
      valueY = max;
    }
    else if (valueY < min) 
    {
      valueY = min;
    }
                  
    // Adding the ortho size (half the view height) places the line at the bottom edge of the view.
    // Example: 200 with size 150 gives a camera y of 350.
    valueY += CCamera2D.m_instanceUnityCamera.orthographicSize;
    return valueY;
  }
}
