using System;
using UnityEngine;

// base class for low-pass and high-pass filters

[Serializable]
public abstract class CAudioPassFilter : CAudioFilter
{
    /// <summary>
    /// Direction of the sweep. It is kept after bouncing stops, so a soft end carries on the same
    /// way.
    /// </summary>
    [SerializeField] protected bool m_bRaisingFreq = false; // indicates if frequency is currently raising or lowering
    [SerializeField] protected bool m_bBouncingToEnd = false; // is frequency stopping after the duration of filter is stopped
    /// <summary>
    /// The bounds stay NaN until set. Bouncing cannot be switched on while either bound or the
    /// speed is NaN.
    /// </summary>
    [SerializeField] private float m_fLowerFreqBound = float.NaN; // from this point freq begins to Raise
    [SerializeField] private float m_fUpperFreqBound = float.NaN; // from this point freq stops rising and begins to Lower
    [SerializeField] private float m_fChangeFreqSpeed = float.NaN; // how fast applied freq changes between boundaries
    [SerializeField] private float m_fFrequencyAfterBouncing = float.NaN;
    [SerializeField] private float m_fDuration = float.NaN;
    /// <summary>
    /// NaN means no countdown is running. It stays NaN forever when Duration is NaN, so bouncing
    /// then runs without a time limit.
    /// </summary>
    private float m_fDurationCurrent = float.NaN; // remaining duration
    [SerializeField] private bool m_bIsBouncingFreq = false; // indicates if listener is currently changing the freqency of source
    [SerializeField] private bool m_bSoftEnd = false;
    [SerializeField] private bool m_bDisableFilterAtEnd = false;

    // control properties =============================================================================================

    // main frequency of the filter
    public abstract float CurrentCutoffFrequency { get; set; }
    // resonance Q of the filter
    public abstract float PassResonanceQ { get; set; }

    // if set to true, frequency of the filter in every update will change in between frequencyBoundary
    public bool IsBouncingFrequency
    {
        get { return m_bIsBouncingFreq; }
        set
        {
            // check if enough parameter were set - check if they do not contain NaN value
            if (value == false || (float.IsNaN(m_fLowerFreqBound) == false && float.IsNaN(m_fUpperFreqBound) == false &&
                float.IsNaN(m_fChangeFreqSpeed) == false))
                m_bIsBouncingFreq = value;

            // if want to start changing frequency
            if (m_bIsBouncingFreq == true && float.IsNaN(DurationCurrent))
                DurationCurrent = Duration; // set default value
        }

    }

    // lower freqency boundary for bouncing source in Hz
    public float LowerFrequencyBoundary
    {
        get { return m_fLowerFreqBound; }
        // Clamped to the 10..22000 Hz range that the cutoff itself is clamped to. For example, 5
        // becomes 10 and 30000 becomes 22000.
        set { m_fLowerFreqBound = (value < 10f) ? 10f : (value > 22000f) ? 22000f : value; }
    }

    // higher freqency boundary for bouncing source in Hz
    public float UpperFrequencyBoundary
    {
        get { return m_fUpperFreqBound; }
        set { m_fUpperFreqBound = (value < 10f) ? 10f : (value > 22000f) ? 22000f : value; }
    }

    // change freqency speed for bouncing source in Hz per second
    public float ChangeFrequencyPerSecond
    {
        get { return m_fChangeFreqSpeed; }
        // Only the size of the speed is stored. The sign is dropped because the direction comes
        // from m_bRaisingFreq.
        set { m_fChangeFreqSpeed = (value < 0f) ? -value : value; }
    }

    // applies to ending the filter
    public float FrequencyAfterBouncing
    {
        get { return m_fFrequencyAfterBouncing; }
        set { m_fFrequencyAfterBouncing = (value < 10f) ? 10f : (value > 22000f) ? 22000f : value; }
    }

    // time to stop applying filter
    public float Duration
    {
        get { return m_fDuration; }
        // Zero or negative values mean no time limit, and are stored as NaN.
        set { m_fDuration = (value <= 0f) ? float.NaN : value; }
    }

    // remaining time until the filter stops
    public float DurationCurrent
    {
        get { return m_fDurationCurrent; }
        set
        {
            // Ignores an expiry when no countdown is running, so StopBouncing is not repeated
            // every update.
            if (value <= 0f && float.IsNaN(m_fDurationCurrent))
                return;

            if (value <= 0f)
            {
                // StopBouncing runs before the reset. Resetting to NaN lets the next start begin a
                // full Duration again.
                StopBouncing(SoftEnd);
                m_fDurationCurrent = float.NaN;
            }
            else
                m_fDurationCurrent = value;
        }
    }

    public bool SoftEnd
    {
        get { return m_bSoftEnd; }
        set { m_bSoftEnd = value; }
    }

    public bool DisableFilterAtEnd
    {
        get { return m_bDisableFilterAtEnd; }
        set { m_bDisableFilterAtEnd = value; }
    }

    // indicates if frequency is currently raising or lowering
    public bool RaisingFrequency
    {
        get { return m_bRaisingFreq; }
        set { m_bRaisingFreq = value; }
    }

    // ================================================================================================================

    // initialize all main values of the filter
    public void InitFilter(float _cutoffFreq)
    {
        InitFilter(_cutoffFreq, 1.0f);
    }

    // initialize all main values of the filter
    public void InitFilter(float _cutoffFreq, float _passResonanceQ)
    {
        CurrentCutoffFrequency = _cutoffFreq;
        PassResonanceQ = _passResonanceQ;
    }

    // initialize values of the filter that allow it to vary its freqency
    public void InitBouncingFrequency(float _lowerBound, float _upperBound, float _changeFreqPerSecond)
    {
        LowerFrequencyBoundary = _lowerBound;
        UpperFrequencyBoundary = _upperBound;
        ChangeFrequencyPerSecond = _changeFreqPerSecond;
    }
    
    // overload interface method
    public override void StartFilter()
    {
        SetFilterEnabled(true);
        IsBouncingFrequency = true;
        // Restarts the countdown from the full Duration, even if one was already running.
        DurationCurrent = Duration;

    }

    // stop changing current frequency immediately
    public void StopBouncing()
    {
        StopBouncing(false);
    }

    // stop changing current frequency
    public void StopBouncing(bool _softEnd)
    {
        // A hard stop happens when no soft end is asked for, or when there is no final frequency
        // to glide to.
        if (_softEnd == false || float.IsNaN(FrequencyAfterBouncing))
        {
            // Without a final frequency, the cutoff stays where the sweep left it.
            CurrentCutoffFrequency = (float.IsNaN(FrequencyAfterBouncing)) ? CurrentCutoffFrequency : FrequencyAfterBouncing;

            if (DisableFilterAtEnd == true)
            {
                SetFilterEnabled(false);
                m_bBouncingToEnd = false;
            }
        }
        else
            m_bBouncingToEnd = true;

        // This runs in both cases. The glide goes on because the update loop checks
        // m_bBouncingToEnd once bouncing is off.
        IsBouncingFrequency = false;
    }

} // class CAudioPassFilter
