/*
 * Wraps Unity's AudioDistortionFilter as a timed effect. StartFilter enables it and ramps
 * distortion from its current level to a maximum over RaiseDuration, then holds it until the
 * combined time ends the run. Init must find or attach the component first, and InitFilter must
 * set a positive raise duration before StartFilter. UpdateFilter drives the ramp and the countdown
 * each frame; a NaN current duration marks that no run is in progress.
 */
using UnityEngine;

[System.Serializable()]
public abstract class CAudioFilter :  ScriptableObject
{
	public abstract void Init(GameObject go);
	public abstract void UpdateFilter(float aTimeElapsed);
	public abstract void StartFilter();

	public void OnEnable()
	{
		// HideAndDontSave keeps these filter objects out of the hierarchy and out of saved scenes.
		hideFlags = HideFlags.HideAndDontSave;
	}

	public abstract void SetFilterEnabled(bool _enabled);
	public abstract void RemoveFilter();
	public abstract void RemoveFilterEditor();
}

[System.Serializable()]
public class CAudioDistortionFilter : CAudioFilter 
{
	[SerializeField]
	private UnityEngine.AudioDistortionFilter m_filter;

	private float m_fCurrentDuration = float.NaN;
	public float DistortionLevel
	{
		get
		{
			return m_filter.distortionLevel;
		}
		set
		{
			// Clamped to 0..1, so -0.2 stores 0 and 1.5 stores 1.
			m_filter.distortionLevel = (value < 0) ? 0 : ((value > 1) ? 1 : value);																	
		}
	}

	[SerializeField]
	private float m_fRaiseDuration = float.NaN;
	private float m_fRaisePerSecond = float.NaN;

	[SerializeField]
	private float m_fDistortionMaximum = float.NaN;
	public float DistortionLevelMaximum
	{
		get
		{
			return m_fDistortionMaximum;
		}
		set
		{
			m_fDistortionMaximum = (value < 0) ? 0 : ((value > 1) ? 1 : value);
		}
	}


	public float RaiseDuration
	{
		get
		{
			return m_fRaiseDuration;
		}
		set
		{
			// A zero or negative value makes this NaN, which StartFilter rejects with an
			// exception.
			if (value <= 0)
				m_fRaiseDuration = float.NaN;
			else
				m_fRaiseDuration = value;
		}
	}


	[SerializeField]
	private float m_fDurationAtMaximum = 0;
	public float DurationAtMaximum
	{
		get
		{
			return m_fDurationAtMaximum;
		}
		set
		{
			m_fDurationAtMaximum = (value > 0) ? value : 0;
		}
	}

	public float CurrentDuration
	{
		get
		{
			return m_fCurrentDuration;
		}
	}

	public float CurrentDurationSetter
	{
		set
		{
			// Once stopped, further non-positive values are ignored, so the end steps run once per
			// run.
			if (value <= 0 && float.IsNaN(m_fCurrentDuration)) return;
			if (value <= 0)
			{
				m_fCurrentDuration = float.NaN;
				// At the end the level drops to 0, and the filter stays enabled unless
				// DisableFilterAtEnd is set.
				SetFilterEnabled(!DisableFilterAtEnd);
				DistortionLevel = 0;
			}
			else
			{
				m_fCurrentDuration = value;
			}
		}
	}

	[SerializeField]
	private bool m_bDisableFilterAtEnd = false;
	public bool DisableFilterAtEnd
	{
		get
		{
			return m_bDisableFilterAtEnd;
		}
		set
		{
			m_bDisableFilterAtEnd = value;
		}
	}

	public override void Init(GameObject go)
	{
		m_filter = go.GetComponent<UnityEngine.AudioDistortionFilter>();
		if (m_filter == null)
			 m_filter = go.AddComponent<UnityEngine.AudioDistortionFilter>();
		ResetFilter();
	}

	public override void UpdateFilter(float aTimeElapsed)
	{
		if (m_filter == null) return;
		if (!m_filter.enabled) return;
		if (float.IsNaN(CurrentDuration) || !m_filter.enabled) return;

		// raising phase
		if (DistortionLevel < DistortionLevelMaximum)
		{
			// With a maximum of 0.8 from level 0 over 2 s, the rate is 0.4 per second, so a 0.5 s
			// frame raises the level to 0.2; any overshoot is capped at the maximum.
			float level = DistortionLevel + aTimeElapsed * m_fRaisePerSecond;
			DistortionLevel = (level > DistortionLevelMaximum) ? DistortionLevelMaximum : level;
		}

		// duration at max phase
		CurrentDurationSetter = CurrentDuration - aTimeElapsed;
	}

	public void InitFilter(float _distortionMaximum, float _raiseDuration)
	{
		InitFilter(_distortionMaximum, _raiseDuration, 0);
	}

	public void InitFilter(float _distortionMaximum, float _raiseDuration, float _durationAtMaximum)
	{
		DistortionLevelMaximum = _distortionMaximum;
		RaiseDuration = _raiseDuration;
		DurationAtMaximum = _durationAtMaximum;
	}

	public override void StartFilter()
	{
		if (float.IsNaN(RaiseDuration)) throw new System.InvalidOperationException("RaiseDuration is not initialised");
		SetFilterEnabled(true);
		m_fRaisePerSecond = (DistortionLevelMaximum - DistortionLevel) / RaiseDuration;
		// Caps the total at float.MaxValue when the sum would exceed it; a raise of 2 and a hold
		// of 3 give 5 seconds.
		CurrentDurationSetter = (float.MaxValue - RaiseDuration < DurationAtMaximum) ? float.MaxValue : RaiseDuration + DurationAtMaximum;
	}

	public void ResetFilter()
	{
		DistortionLevel = 0;
		SetFilterEnabled(false);
	}

	public override void RemoveFilter()
	{
		GameObject.Destroy(m_filter);
	}

	public override void RemoveFilterEditor()
	{
		GameObject.DestroyImmediate(m_filter, true);
	}

	public override void SetFilterEnabled(bool _enabled)
	{
		m_filter.enabled = _enabled;
	}
}
