/*
 * Wraps one AudioSource so that its volume and mute follow a category setting held by
 * CAudioManager, with the volume also scaled by a fade factor. A caller runs Init once, then Play
 * or Stop, and calls UpdateAudio each frame. UpdateAudio counts down a start delay, after which it
 * asks CAudioManager to play this object by name; it also steps a fade in or out, updates each
 * added filter, and then checks for cleanup. Cleanup runs an optional one-shot callback when
 * playback goes from playing to stopped. Once the sound has been started or stopped and is idle,
 * cleanup asks CAudioManager to destroy the game object and/or prefab keyed by this object's name,
 * according to the two keep flags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("DRALAVIAAudio/CCategorizedAudio")]
public class CCategorizedAudio : MonoBehaviour
{
    public enum FilterTypes
    {
        DistortionFilter = 0,
        EchoFilter,
        HighPassFilter,
        LowPassFilter,
    }

    /// <summary>
    /// Cached lazily by the AudioSource property and null until that property is first read.
    /// </summary>
    private AudioSource m_AudioSource = null;
    public AudioCategory m_AudioCategory = AudioCategory.SoundEffects;

    /// <summary>
    /// Negative means not yet captured. OrigVolume reads the source's volume on first access and
    /// keeps it as the base that category volume and fade multiply, so later writes by UpdateVolume
    /// do not compound.
    /// </summary>
    private float m_OrigVolume = -1;
	private FadeType m_FadingType = FadeType.NONE;
    private PlayType m_PlayType = PlayType.Once;
    private float m_FadeSpeedPerSecond = 0;
    /// <summary>
    /// Fade multiplier, clamped to 0..1 by UpdateVolume.
    /// </summary>
    private float m_FadeValue = 1;
    private float m_FadeTimeDuration = 0;
    private float m_DelayTimeDuration = 0;
    /// <summary>
    /// Stays true until Play or Stop runs, which keeps CheckForDestroy from destroying an object
    /// that has not started yet.
    /// </summary>
    private bool m_NotYetPlayed = true;

    /// <summary>
    /// When false, CheckForDestroy asks CAudioManager to destroy the game object once playback is
    /// done; m_KeepPrefab does the same for the prefab.
    /// </summary>
    public bool m_KeepGameObject = true;
    public bool m_KeepPrefab = true;

    /// <summary>
    /// One-shot callback that CheckForAction runs with m_ActionParams when playback stops; the
    /// callback and its parameters are both cleared after the call.
    /// </summary>
    private Action<object[]> m_Action;
    private object[] m_ActionParams;
    /// <summary>
    /// Playing state seen by the previous CheckForAction, used to detect the edge from playing to
    /// stopped.
    /// </summary>
    private bool m_bWasPlaying = false;

    public Action<object[]> Action{
        get {
            return m_Action;
        }
        set {
            m_Action = value;
        }
    }
    public object[] ActionParams{
        get {
            return m_ActionParams;
        }
        set {
            m_ActionParams = value;
        }
    }

    [SerializeField]
    private List<CAudioFilter> m_AddedFilters = null;
    public CAudioFilter test;

    /// <summary>
    /// Fetches the AudioSource component on first read; a set replaces the cached one.
    /// </summary>
    public AudioSource AudioSource {
        get {
            if (m_AudioSource == null)
                m_AudioSource = GetComponent<AudioSource>();
            return m_AudioSource;
        }
        set {
            m_AudioSource = value;
        }
    }

    public float OrigVolume {
        get {
            if (m_OrigVolume < 0)
                m_OrigVolume = AudioSource.volume;
            return m_OrigVolume;
        }
    }

    public FadeType FadingType {
        get {
            return m_FadingType;
        }
        set {
            m_FadingType = value;
        }
    }

    public PlayType PlayType {
        get {
            return m_PlayType;
        }
        set {
            // KeepCurrent is ignored, so the previous play type stays in place.
            if (value != PlayType.KeepCurrent) m_PlayType = value;
        }
    }

    public float FadeSpeedPerSecond {
        get {
            return m_FadeSpeedPerSecond;
        }
        set {
            m_FadeSpeedPerSecond = value;
        }
    }

    public float FadeValue {
        get {
            return m_FadeValue;
        }
        set {
            m_FadeValue = value;
        }
    }

    public float DelayTimeDuration {
        get {
            return m_DelayTimeDuration;
        }
        set {
            m_DelayTimeDuration = value;
        }
    }

    public bool NotYetPlayed {
        get {
            return m_NotYetPlayed;
        }
        set {
            m_NotYetPlayed = value;
        }
    }


    /// <summary>
    /// Turns off play-on-awake, creates the filter list if serialization left it null, and applies
    /// the current category volume and mute. It must run before UpdateAudio or any filter method,
    /// because those iterate m_AddedFilters.
    /// </summary>
    public void Init()
    {
        AudioSource.playOnAwake = false;
        if (m_AddedFilters == null)
            m_AddedFilters = new List<CAudioFilter>(4);
        UpdateVolume();
        UpdateMute();
    }

    public void UpdateVolume()
    {
        if (m_FadeValue > 1)
            m_FadeValue = 1;
        else if (m_FadeValue < 0)
            m_FadeValue = 0;

        // Example: an original volume of 0.8, a category volume of 0.5 and a fade of 0.25 give 0.8
        // * 0.5 * 0.25 = 0.1.
        AudioSource.volume = OrigVolume * CAudioManager.Instance.GetCategoryVolume(m_AudioCategory) * m_FadeValue;
    }

    public void UpdateMute()
    {
        AudioSource.mute = CAudioManager.Instance.GetCategoryMute(m_AudioCategory);
    }

    public bool IsFading()
    {
        return m_FadingType != FadeType.NONE;
    }

    public bool IsDelayed()
    {
        return m_DelayTimeDuration > 0;
    }

    /// <summary>
    /// deltaTime is passed only to the filters; the delay and the fade advance by
    /// CUtils.DeltaTimeUnaffected. While a delay is pending, no fading happens in that frame.
    /// </summary>
    public void UpdateAudio(float deltaTime)
    {
        if (IsDelayed()) {
            m_DelayTimeDuration -=CUtils.DeltaTimeUnaffected;
            if (m_DelayTimeDuration <= 0) {
                m_DelayTimeDuration = 0;
                // Playback starts through the manager by this object's name rather than through a
                // direct call to Play.
                CAudioManager.Instance.Play(name, m_PlayType);
            }
        }
        else if (IsFading()) {
            // The fade speed is a signed change per second. For example, -0.5 takes a full fade
            // out from 1 to 0 in 2 seconds. UpdateVolume clamps the value before the IN/OUT checks
            // below.
            m_FadeValue += m_FadeSpeedPerSecond * CUtils.DeltaTimeUnaffected;
            m_FadeTimeDuration +=CUtils.DeltaTimeUnaffected;
            UpdateVolume();

            if (m_FadingType == FadeType.IN)
            {
                if (m_FadeValue >= 1) {
                    m_FadeValue = 1;
                    m_FadingType = FadeType.NONE;
                }
            }
            else if (m_FadingType == FadeType.OUT)
            {
                // Reaching zero on a fade out also stops the source, which lets CheckForDestroy
                // clean up on the same call.
                if (m_FadeValue <= 0) {
                    m_FadeValue = 0;
                    m_FadingType = FadeType.NONE;
                    AudioSource.Stop();
                }
            }
        }

		foreach(CAudioFilter filter in m_AddedFilters)
			filter.UpdateFilter(deltaTime);

        CheckForDestroy();
    }

    /// <summary>
    /// Loop always restarts the source. Other play types start it only when it is not already
    /// playing, so a repeated call does not restart a running sound.
    /// </summary>
    public void Play()
    {
        AudioSource source = AudioSource;
        if (source != null) {
            if (m_PlayType == PlayType.Loop)
                source.loop = true;
            else
                source.loop = false;

            if ((m_PlayType == PlayType.Loop) || (AudioSource.isPlaying == false)) {
                UpdateVolume();
                UpdateMute();
                source.Play();
            }
            m_NotYetPlayed = false;
        }
    }

    public void Stop()
    {
        m_NotYetPlayed = false;
        AudioSource source = AudioSource;
        if (source != null)
            source.Stop();
        CheckForDestroy();
    }

    private void CheckForDestroy()
    {
        // The callback check runs first, so the callback fires even if the object is destroyed
        // just after.
        CheckForAction();
        // Cleanup requires that Play or Stop has run, that the source is not playing, and that no
        // fade or delay is pending.
        if (!m_NotYetPlayed && !AudioSource.isPlaying && !IsFading() && !IsDelayed())
        {   
            string key = name;
            if (!m_KeepGameObject) CAudioManager.Instance.DestroyGameObject(key);
            if (!m_KeepPrefab) CAudioManager.Instance.DestroyPrefab(key);
        }
    }

    public bool IsPlaying()
    {
        if (AudioSource != null)
            return AudioSource.isPlaying;
        return false;
    }

    private void CheckForAction()
    {
        bool bIsPlaying = IsPlaying();

        // Fires only when two consecutive checks see playing and then not playing; a callback set
        // while the source is idle waits for the next play to end.
        if( m_Action != null && m_bWasPlaying && !(bIsPlaying) )
        {
            m_Action(m_ActionParams);
            m_Action = null;
            m_ActionParams = null;
        }
        
        m_bWasPlaying = bIsPlaying;
    }

	public T AddFilter<T>() where T : CAudioFilter, new() {
		// default(T) is null for a class, so the overload below creates a new T.
		return AddFilter<T>(default(T));
	}

	/// <summary>
	/// Keeps at most one filter per type: an existing T is dropped from the list, with a warning,
	/// before the new one is initialized on this game object and added.
	/// </summary>
	public T AddFilter<T>(T _instance) where T : CAudioFilter, new() {
		T filter = GetFilter<T>();
		if (filter != null) {
			m_AddedFilters.Remove(filter);
			CDralaviaDebug.LogWarning("Already contained " + typeof(T).Name);
		}

		T newFilter = _instance;
		if (_instance == null) {
			newFilter = new T();
		}

		newFilter.Init(this.gameObject);
		m_AddedFilters.Add(newFilter);
		return newFilter;
	}

	/// <summary>
	/// Returns the first filter that is a T, subclasses included, or null.
	/// </summary>
	public T GetFilter<T>() where T : CAudioFilter, new() {
		foreach(CAudioFilter filter in m_AddedFilters)
		{
			if (filter as T != null)
				return filter as T;
		}

		return null;
	}
    //Destroys the filter component and removes it from the list
	public void RemoveFilter<T>() where T : CAudioFilter, new() {
        // Returns right after Remove, before the enumerator moves on, so only the first matching
        // filter is removed.
        foreach(CAudioFilter filter in m_AddedFilters)
        {
            if (filter as T != null) {
                filter.RemoveFilter();
                m_AddedFilters.Remove(filter);
                return;
            }
        }
	}

    public void RemoveFilterEditor<T>() where T : CAudioFilter, new() {
        foreach(CAudioFilter filter in m_AddedFilters)
        {
            if (filter as T != null) {
                filter.RemoveFilterEditor();
                m_AddedFilters.Remove(filter);
                return;
            }
        }
    }

	public void SetFilterEnabled<T>(bool _enabled) where T : CAudioFilter, new()
	{
		// GetFilter returns null when no filter of type T was added, so a filter of that type must
		// have been added first; StartFilter has the same requirement.
		T filter = GetFilter<T>();
		filter.SetFilterEnabled(_enabled);
	}

	public void SetFilterEnabledAll(bool _enabled) {
		foreach(CAudioFilter filter in m_AddedFilters)
		   filter.SetFilterEnabled(_enabled);
	}

	public void StartFilter<T>() where T : CAudioFilter, new() {
		T filter = GetFilter<T>();
		filter.StartFilter();
	}
}
