/*
 * Keeps an original position and returns it translated by the GUI manager, or unchanged when no
 * manager exists. Init stores that position.
 */
using UnityEngine;

[AddComponentMenu("DRALAVIAGui/GuiPositionAdjustment")]
public class CGuiPositionAdjComponent : MonoBehaviour {

	private Vector3 m_vOrigPos;
	
	public Vector3 Init(Vector3 _vOrigPos)
	{
		m_vOrigPos = _vOrigPos;
		return GetAdjustedPosition();
	}
	
	public Vector3 GetAdjustedPosition()
	{
		if(CGuiManager.Instance != null)
		{
			return CGuiManager.Instance.GetTranslatedPosition(m_vOrigPos);
		}
		
		return m_vOrigPos;
	}
}
