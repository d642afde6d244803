using UnityEngine;

/// <summary>
/// Fade in component. base class, because we might want to fade something else
/// and keeping it abstract is the most generic way
/// 
/// kind of like for blending: http://forum.unity3d.com/threads/how-to-make-a-variable-fade-over-time.108848/
/// </summary>
public abstract class CFadeInComponentBase : MonoBehaviour {

	/// <summary>
	/// Maximum change of the fade value per unit of CUtils.DeltaTime; higher is faster.
	/// </summary>
	public float m_fFadeSpeed = 1.0f;
	float m_FadeTo = 0.0f;
	float m_FadeCurrent = 0.0f; 
	
	public abstract void OnStart();
	public abstract void FadeDirect(float _fPos);
	
	void Start () {
		OnStart();
	}
	
	void Update () {
		// Approximately avoids endless tiny steps caused by float rounding near the target.
		if(!Mathf.Approximately(m_FadeCurrent, m_FadeTo))
		{
			float fMaxDelta = CUtils.DeltaTime * m_fFadeSpeed;			// required change
			
			if(m_FadeCurrent < m_FadeTo)	// increase
			{
				float fDifference = m_FadeTo - m_FadeCurrent;
				// Min clamps the last step so the value lands on the target instead of
				// overshooting and swinging back.
				m_FadeCurrent += Mathf.Min(fMaxDelta, fDifference);
			}
			else if(m_FadeCurrent > m_FadeTo)	// decrease
			{
				float fDifference = m_FadeCurrent - m_FadeTo;
				m_FadeCurrent -= Mathf.Min(fMaxDelta, fDifference);
			}
			
			FadeDirect(m_FadeCurrent);
		}
	}
	
	public void FadeTo(float _fPos)
	{
		FadeTo(_fPos, false);
	}
	
	public void FadeTo(float _fPos, bool bDirect)
	{
		if(!bDirect)
			m_FadeTo = _fPos;
		else
		{
			// Setting current and target together makes Update see no gap, so it stops stepping.
			m_FadeCurrent = _fPos;
			m_FadeTo = _fPos;
			FadeDirect(_fPos);
		}
	}
	
	public bool IsFading()
	{
		return !Mathf.Approximately(m_FadeTo, m_FadeCurrent);
	}
}
