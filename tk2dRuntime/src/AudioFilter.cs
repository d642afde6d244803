/*
 * Drives two Unity audio filter components from game code. The high-pass class clamps cutoff and
 * resonance into fixed ranges. On each UpdateFilter call it either sweeps the cutoff back and
 * forth between two boundaries, or moves it to a final frequency and stops there. The echo class
 * raises the wet mix linearly toward a maximum over a set time, holds it, then zeroes it; NaN in
 * its duration fields marks values that are unset or a run that is not active. Init must run first
 * in both, since it finds or adds the component that the other members use.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CAudioHighPassFilter : CAudioPassFilter 
{
    [SerializeField] protected AudioHighPassFilter m_filter;

    public override float CurrentCutoffFrequency
    {
        get { return m_filter.cutoffFrequency; }
        set
        {
            // NaN input is ignored and any other value is clamped, e.g. 5 becomes 10 and 30000
            // becomes 22000. Boundaries outside this range are therefore also limited to it.
            if (float.IsNaN(value)) return;
            m_filter.cutoffFrequency = value < 10 ? 10 : value > 22000 ? 22000 : value;
        }
    }

    public override float PassResonanceQ
    {
        get { return m_filter.highpassResonaceQ; }
        set
        {
            // Resonance is clamped to [1, 10], e.g. 0.5 becomes 1.
            m_filter.highpassResonaceQ = value < 1 ? 1 : value > 10 ? 10 : value;
        }
    }

    public override void Init(GameObject go)
    {
        // Reuses an existing high-pass component on the object if there is one, otherwise adds
        // one; the filter then starts disabled and not sweeping.
        m_filter = go.GetComponent<AudioHighPassFilter>();
        if (m_filter == null) m_filter = go.AddComponent<AudioHighPassFilter>();
        SetFilterEnabled(false);
        IsBouncingFrequency = false;
    }

    public override void UpdateFilter(float aTimeElapsed)
    {
        if (m_filter == null)
        {
            return ;
        }
        // A disabled filter is left untouched, so any sweep pauses while it is off.
        if (!m_filter.enabled) return;

        // Movement needs a non-empty boundary range and a real, non-zero rate; otherwise the else
        // branch turns sweeping off.
        if (LowerFrequencyBoundary < UpperFrequencyBoundary && ChangeFrequencyPerSecond != 0 && !float.IsNaN(ChangeFrequencyPerSecond))
        {
            if (IsBouncingFrequency)
            {
                // Steps the cutoff by rate times Time.deltaTime in the current direction and
                // reflects at a boundary. Example: rate 1000, deltaTime 0.02, cutoff 4990 rising
                // with upper boundary 5000 gives 5010, which is pinned to 5000, and the direction
                // flips to falling.
                CurrentCutoffFrequency = m_bRaisingFreq ? CurrentCutoffFrequency + ChangeFrequencyPerSecond * Time.deltaTime : CurrentCutoffFrequency - ChangeFrequencyPerSecond * Time.deltaTime;
                if (CurrentCutoffFrequency >= UpperFrequencyBoundary)
                {
                    CurrentCutoffFrequency = UpperFrequencyBoundary;
                    m_bRaisingFreq = false;
                }
                else if (CurrentCutoffFrequency <= LowerFrequencyBoundary)
                {
                    CurrentCutoffFrequency = LowerFrequencyBoundary;
                    m_bRaisingFreq = true;
                }
                // Only sweeping mode counts the remaining duration down, and it uses the caller's
                // elapsed time.
                DurationCurrent -= aTimeElapsed;
            }
            else if (m_bBouncingToEnd)
            {
                // Ending mode keeps moving in the current direction until the cutoff crosses
                // FrequencyAfterBouncing. Comparing against prevFreq catches the crossing even
                // when one step jumps past the target.
                float prevFreq = CurrentCutoffFrequency;
                CurrentCutoffFrequency = m_bRaisingFreq ? CurrentCutoffFrequency + ChangeFrequencyPerSecond * Time.deltaTime : CurrentCutoffFrequency - ChangeFrequencyPerSecond * Time.deltaTime;
                // Crossing the target while rising, or in the next branch while falling, pins the
                // cutoff to it, leaves ending mode and disables the filter if DisableFilterAtEnd
                // is set.
                if (prevFreq <= FrequencyAfterBouncing && CurrentCutoffFrequency >= FrequencyAfterBouncing && m_bRaisingFreq)
                {
                    CurrentCutoffFrequency = FrequencyAfterBouncing;
                    m_bBouncingToEnd = false;
                    if (DisableFilterAtEnd) SetFilterEnabled(false);
                }
                else if (prevFreq >= FrequencyAfterBouncing && CurrentCutoffFrequency <= FrequencyAfterBouncing && !m_bRaisingFreq)
                {
                    CurrentCutoffFrequency = FrequencyAfterBouncing;
                    m_bBouncingToEnd = false;
                    if (DisableFilterAtEnd) SetFilterEnabled(false);
                }
                else if (FrequencyAfterBouncing < UpperFrequencyBoundary && CurrentCutoffFrequency >= UpperFrequencyBoundary)
                {
                    CurrentCutoffFrequency = UpperFrequencyBoundary;
                    m_bRaisingFreq = false;
                }
                else if (FrequencyAfterBouncing > LowerFrequencyBoundary && CurrentCutoffFrequency <= LowerFrequencyBoundary)
                {
                    CurrentCutoffFrequency = LowerFrequencyBoundary;
                    m_bRaisingFreq = true;
                }

            }
        }
        else IsBouncingFrequency = false; // When a boundary is invalid, then it is impossible to bounce the frequency
    }

    public override void RemoveFilter()
    {
        // Unity defers Destroy to the end of the frame; the editor variant below destroys at once
        // and allows assets to be destroyed.
        UnityEngine.Object.Destroy(m_filter);
    }
    public override void RemoveFilterEditor()
    {
        UnityEngine.Object.DestroyImmediate(m_filter, true);
    }
    public override void SetFilterEnabled(bool _enabled)
    {
        // Relies on Init having set m_filter, since there is no null check here.
        m_filter.enabled = _enabled;
    }
}

[System.Serializable]
public class CAudioEchoFilter : CAudioFilter
{
    [SerializeField]
        private AudioEchoFilter m_filter;

        /// <summary>
        /// NaN means no run is active, and UpdateFilter does nothing until StartFilter sets a
        /// positive duration.
        /// </summary>
        private float m_fCurrentDuration = float.NaN;
        [SerializeField] private float m_fRaiseDuration = float.NaN;
        /// <summary>
        /// Wet mix gained per second; StartFilter computes it from the gap to the maximum.
        /// </summary>
        [SerializeField] private float m_fRaisePerSecond = float.NaN;
        [SerializeField] private float m_fWetMixMaximum = float.NaN;
        [SerializeField] private float m_fDurationAtMaximum = 0;
        [SerializeField] private bool m_bDisableFilterAtEnd = false;

        /// <summary>
        /// current echoIntensity value [0..1]
        /// </summary>
        public float WetMix
        {
            get { return m_filter.wetMix; }
            set { m_filter.wetMix = value < 0 ? 0 : value > 1 ? 1 : value; }
        }

        /// <summary>
        /// maximum value for echoIntensity parameter [0..1]
        /// </summary>
        public float WetMixMaximum
        {
            get { return m_fWetMixMaximum; }
            set { m_fWetMixMaximum = value < 0 ? 0 : value > 1 ? 1 : value; }
        }
        
        /// <summary>
        /// current fadeOut amount of the dry signal [0..1]
        /// </summary>
        public float DryMix
        {
            get { return m_filter.dryMix; }
            set { m_filter.dryMix = value < 0 ? 0 : value > 1 ? 1 : value; }
        }
        
        /// <summary>
        /// current decay setting [0..1]
        /// </summary>
        public float DecayRatio
        {
            get { return m_filter.decayRatio; }
            set { m_filter.decayRatio = value < 0 ? 0 : value > 1 ? 1 : value; }
        }

        /// <summary>
        /// current delay time measured in milliseconds [10..5000]
        /// </summary>
        public float Delay
        {
            get { return m_filter.delay; }
            set { m_filter.delay = value < 10 ? 10 : value > 5000 ? 5000 : value; }
        }

        /// <summary>
        /// InitFilter() to set 
        /// Duration for raising
        /// </summary>
        public float RaiseDuration
        {
            get { return m_fRaiseDuration; }
            // Zero or negative durations are stored as NaN, which makes StartFilter throw until a
            // positive value is given.
            set { m_fRaiseDuration = value <= 0 ? float.NaN : value; }
        }

        /// <summary>
        /// Duration for filter at max value, before beginning to fade out, by default 0s
        /// </summary>
        public float DurationAtMaximum
        {
            get { return m_fDurationAtMaximum; }
            // Negative values become 0.
            set { m_fDurationAtMaximum = value > 0 ? value : 0; }
        }


        /// <summary>
        /// Seconds before the filter reaches its start position again. float.NaN if not running
        /// </summary>
        public float CurrentDuration
        {
            get { return m_fCurrentDuration; }
        }

        /// <summary>
        /// only to be used internally!
        /// </summary>
        private float CurrentDurationSetter
        {
            set 
            {
                // When CurrentDuration is already NaN, don't set it to NaN
                if (value <= 0 && float.IsNaN(m_fCurrentDuration))
                { }
                // When CurrentDuration is elapsed, set it to NaN and fade out the filter
                else if (value <= 0)
                {
                    m_fCurrentDuration = float.NaN;
                    SetFilterEnabled(!DisableFilterAtEnd);
                    WetMix = 0;
                }
                else
                    m_fCurrentDuration = value;
            }
        }

        /// <summary>
        /// At the end of the duration, the filter will be disabled if this is set
        /// </summary>
        public bool DisableFilterAtEnd
        {
            get { return m_bDisableFilterAtEnd;}
            set { m_bDisableFilterAtEnd = value; }
        }

        public override void Init(GameObject go)
        {
            m_filter = go.GetComponent<AudioEchoFilter>();
            // Reuses or adds the echo component, then resets it to silent and disabled.
            if (m_filter == null) m_filter = go.AddComponent<AudioEchoFilter>();
            ResetFilter();
        }

        public override void UpdateFilter(float aTimeElapsed)
        {
            if (m_filter == null)
            {
                return;
            }
            // Runs only while a run is active and the component is enabled.
            if (float.IsNaN(CurrentDuration) || !m_filter.enabled) return;


            if (WetMix < WetMixMaximum)
            {
                // Linear raise, capped at the maximum. Example: maximum 0.8 and raise duration 2 s
                // from wet mix 0 give 0.4 per second, so 0.5 s of elapsed time yields 0.2.
                float newIntensity = WetMix + aTimeElapsed * m_fRaisePerSecond;
                WetMix = newIntensity > WetMixMaximum ? WetMixMaximum : newIntensity; // newIntensity has to be smaller or equal to WetMixMaximum
            }

            // Counting down through the private setter lets it end the run once the time is used
            // up.
            CurrentDurationSetter = CurrentDuration - aTimeElapsed;
        }



        public void InitFilter(float _wetMixMaximum, float _raiseDuration)
        {
            // The hold time at maximum defaults to 0.
            InitFilter(_wetMixMaximum, _raiseDuration, 0);
        }

        public void InitFilter(float _wetMixMaximum, float _raiseDuration, float _durationAtMaximum)
        {
            WetMixMaximum = _wetMixMaximum;
            RaiseDuration = _raiseDuration;
            DurationAtMaximum = _durationAtMaximum;
        }

        public override void StartFilter()
        {
            // RaiseDuration is NaN both when it was never set and when it was set to zero or less.
            if (float.IsNaN(RaiseDuration)) throw new InvalidOperationException("RaiseDuration is not initialised");

            SetFilterEnabled(true);
            // The rate uses the current wet mix, so starting again mid-run only covers the
            // remaining gap to the maximum. The run then lasts raise time plus hold time, e.g. a 2
            // s raise and a 1 s hold run for 3 s.
            m_fRaisePerSecond = (WetMixMaximum - WetMix) / RaiseDuration;
            // when the sum of the two duration are larger than float.MaxValue then use float.MaxValue
            CurrentDurationSetter = (float.MaxValue - RaiseDuration < DurationAtMaximum ? float.MaxValue : RaiseDuration + DurationAtMaximum);
        }

        public void ResetFilter()
        {
            WetMix = 0; // Without changed variables no version of this FilterEffect should sound different when the enableFilter is setted to false
            // The current duration is not cleared here, so a run in progress stays paused while
            // disabled and resumes if the filter is enabled again.
            SetFilterEnabled(false);
        }
        public override void RemoveFilter()
        {
            UnityEngine.Object.Destroy(m_filter);
        }
        public override void RemoveFilterEditor()
        {
            UnityEngine.Object.DestroyImmediate(m_filter, true);
        }
        public override void SetFilterEnabled(bool _enabled)
        {
            m_filter.enabled = _enabled;
        }
    
}
