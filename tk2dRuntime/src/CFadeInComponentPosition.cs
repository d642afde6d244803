/*
 * Moves the object between two local positions during a fade. When a position-adjust component is
 * present, the point goes through the GUI manager's aspect translation.
 */
using UnityEngine;


public class CFadeInComponentPosition : CFadeInComponentBase 
{
	private CGuiPositionAdjComponent	m_PosAdj = null;
	
	public Vector3	m_vStartPos;
	public Vector3	m_vEndPos;
	
	public override void OnStart()
	{
		m_PosAdj = GetComponent<CGuiPositionAdjComponent>();
	}
	
	public override void FadeDirect(float _fPos)
	{
		float val = (Mathf.PI / 2f) + _fPos * Mathf.PI;
		// Eases in and out: an input of 0 gives 0, 0.5 gives 0.5 and 1 gives 1, with slow ends.
		val = Mathf.Sin(val) * -0.5f + 0.5f;
		
		if (m_PosAdj == null)
			transform.localPosition = Vector3.Lerp(m_vStartPos, m_vEndPos, val);
		else
		{
			Vector3	newPos = Vector3.Lerp(m_vStartPos, m_vEndPos, val);
			
			if (transform.parent == null)
				transform.localPosition = CGuiManager.Instance.GetTranslatedPosition(newPos);
			else
			{
				// With a parent, the translation works in world space, so the result is set as a
				// world position.
				Vector3	worldPos = transform.parent.TransformPoint(newPos);
				worldPos = CGuiManager.Instance.GetTranslatedPosition(worldPos);
				transform.position = worldPos;
			}
		}
	}
}
