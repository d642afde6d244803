/*
 * Keeps GUI-wide state: the strongest button state reported this frame, and the factors that map a
 * fixed 512 by 384 half-resolution onto the real screen aspect. Adding the manager publishes the
 * singleton and reads the screen size once; removing it clears the singleton. Buttons report
 * through SetAnyButtonPressed, and each manager update resets the state.
 */
using UnityEngine;

public class CGuiManager : CDralaviaManagerBase
{
	private static			CGuiManager		m_Instance = null;
	private					Vector3			m_vScreenResolution;
	private					Vector3			m_vCorrectionFactor;
	private					Vector3			m_vGuiResHalf = new Vector3(512f, 384f, 0f);
	private					Vector3			m_vGuiResHalfVirt;
	private					float			m_fScreenAspect = 1f;
	private					CStateObjects.EState	m_eButtonState;
	
	public					CGuiManager()	{}
	
	public static				CGuiManager		Instance
	{
		get
		{
			return m_Instance;
		}			
	}

	public void SetAnyButtonPressed(CStateObjects.EState _eState)
	{
		// Keeps only the highest state, by enum order, until the next update.
		if (_eState > m_eButtonState)
			m_eButtonState = _eState;
	}

	public bool IsAnyButtonPressed()
	{
		if (m_eButtonState == CStateObjects.EState.STATE_PRESSED)
			return true;
		return false;
	}

	public bool IsAnyButtonOver()
	{
		if (m_eButtonState >= CStateObjects.EState.STATE_OVER)
			return true;
		return false;
	}

	public string GetInfo()
	{
		string Output = "CGuiManager:\n";
		
		return Output;
	}
	
	/// <summary>
	/// The derived manager has to implement these functions
	/// to do necessary things when the manager will be added/removed
	/// </summary>
	protected override void	OnAddManager()
	{
		// Correction factors read the Screen size only here, so a later resolution change is not
		// picked up.
		m_Instance = this;

		CalculateCorrectionFactors();
	}

	protected override void	OnRemoveManager()
	{
		m_Instance = null;
	}
	
	/// <summary>
	/// The derived manager has to implement this functions
	/// to do the necessary things of updating datas
	/// </summary>
	/// <param name="aTimeElapsed">A time elapsed since the last call.</param>
	protected override void	OnUpdateManager(float aTimeElapsed)
	{
		// The reset runs every update, so buttons have to report again each frame to count.
		m_eButtonState = CStateObjects.EState.STATE_NORMAL;
	}
	
	private void CalculateCorrectionFactors()
	{
		m_vScreenResolution.x = Screen.width;
		m_vScreenResolution.y = Screen.height;
		
		float targetAspect	= (float)CGlobalsBase.TargetScreenX / CGlobalsBase.TargetScreenY;
		m_fScreenAspect		= m_vScreenResolution.x / m_vScreenResolution.y;
		
		// The half-height stays 384 and the half-width follows the screen aspect; at 1920x1080 it
		// is about 682.7.
		m_vGuiResHalfVirt = new Vector3(m_vGuiResHalf.y * m_fScreenAspect, m_vGuiResHalf.y, 0f);
		
		float deltaAspect = m_fScreenAspect / targetAspect;
		
		m_vCorrectionFactor.x = deltaAspect;
		// Only x is corrected: at 16:9 against a 4:3 target the factor is about 1.33.
		m_vCorrectionFactor.y = 1.0f;
	}

	public Vector3 GetTranslatedPosition(Vector3 _vPos)
	{
		Vector3 returnValue;
		returnValue = new Vector3();
		returnValue.y = _vPos.y;
		returnValue.z = _vPos.z;
		
		// Keeps the distance to the nearer edge: at aspect 16:9, x = 500 becomes 500 - 512 + 682.7
		// = 670.7. An x of exactly 0 stays 0.
		if (_vPos.x > 0f)
		{
			returnValue.x = _vPos.x - m_vGuiResHalf.x;
			returnValue.x = returnValue.x + m_vGuiResHalfVirt.x;
		}
		else if (_vPos.x < 0f)
		{
			returnValue.x = _vPos.x + m_vGuiResHalf.x;
			returnValue.x = returnValue.x - m_vGuiResHalfVirt.x;
		}
		return returnValue;
	}
	
	public Vector3 GetVirtualResolutionHalf()
	{
		return m_vGuiResHalfVirt;
	}
	
	public Vector3 ScreenResolution
	{
		get { return m_vScreenResolution; }
	}
	
	public Vector3 CorrectionFactor
	{
		get { return m_vCorrectionFactor; }
	}
}
