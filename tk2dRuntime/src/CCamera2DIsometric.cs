/*
 * Adds a z-axis rotation to the smooth 2D camera so that scrolling moves along the rotated axes. A
 * lazily created singleton attaches itself to the camera from CCamera2D.InitCamera, starts at the
 * origin and zeroes the shared third-dimension Y. Both scroll paths turn their vectors by
 * Rotation.z before using them.
 */
using UnityEngine;

public class CCamera2DIsometric : CCamera2DSmooth {
    private static CCamera2DIsometric m_instance = null;
    public static CCamera2DIsometric Instance { get {
            if(m_instance == null) {
                CCamera2D.InitCamera(out CCamera2D.m_instanceUnityCamera);
                m_instance = CCamera2D.m_instanceUnityCamera.gameObject.AddComponent<CCamera2DIsometric>();
                m_instance.SetCameraPosition(Vector2.zero);
                CCamera2D.m_fPositionDim3_Y = 0f;
            }
            return m_instance;
        } }
    protected Vector3 m_vRotation = Vector3.zero;
    public Vector3 Rotation { get { return m_vRotation; } set { m_vRotation = value; } }

    protected override void Awake() {
        base.Awake();
    }

    protected override void CalcScrollingCameraPosition(Vector2 _positionDiff) {
		Vector2 cameraPosition = PositionTargetValue;
        // Turns the drag into world directions; at Rotation.z = 90 a drag of (1, 0) becomes (0,
        // 1).
        _positionDiff = Quaternion.Euler(0, 0, m_vRotation.z) * _positionDiff;
        if(!FlippedCamera)
			cameraPosition -= _positionDiff;
		else
			cameraPosition += _positionDiff;
        SetCameraPosition(cameraPosition);
	}

	public Vector2 GetCurrentScrollDeltaWorldPosition() {
		if(CInputManager.Instance == null)
			return Vector2.zero;
		// add rotation for returning current Delta Position
		Vector3 returnValue = CInputManager.Instance.CurrentScrollDeltaPosition * (OrthoSize / 100f); 
        returnValue = Quaternion.Euler(0, 0, m_vRotation.z) * returnValue;
		return returnValue;
	}
}
