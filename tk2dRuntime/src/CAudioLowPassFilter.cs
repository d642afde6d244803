using System;
using UnityEngine;

// Unity low pass filter component is a builtin function that lets sounds pass through if they're frequency is below a certain frequency 
// (sound is muted if its frequency is above specific frequency value)

[Serializable]
public class CAudioLowPassFilter : CAudioPassFilter
{
    [SerializeField] private AudioLowPassFilter m_filter; // links with a new component

    // main frequency of the filter
    public override float CurrentCutoffFrequency
    {
        get { return m_filter.cutoffFrequency; }
        set
        {
            // NaN is ignored, so an unset final frequency leaves the cutoff unchanged.
            if (float.IsNaN(value) == true)
                return;

            m_filter.cutoffFrequency = (value < 10f) ? 10f : (value > 22000f) ? 22000f : value;
        }
    }

    // resonance Q of the filter
    public override float PassResonanceQ
    {
        get { return m_filter.lowpassResonaceQ; }
        set
        {
            // From Unity Documentation
            // (http://docs.unity3d.com/ScriptReference/AudioLowPassFilter-lowpassResonanceQ.html) 
            // Determines how much the filter's self-resonance is dampened.
            m_filter.lowpassResonaceQ = (value < 1f) ? 1f : (value > 10f) ? 10f : value;
        }
    }

    #region MonoBehaviour interface

    // adds the filter as a new component
    public override void Init(GameObject go)
    {
        // check if filter component is already attached
        m_filter = go.GetComponent<AudioLowPassFilter>();

        // if it doesn't attach it; else use the current one
        if (m_filter == null)
            m_filter = go.AddComponent<AudioLowPassFilter>();

        // The filter starts disabled and bouncing off. StartFilter enables it.
        SetFilterEnabled(false);
        IsBouncingFrequency = false;
    }

    // updates the freqency depending on the delta time
    public override void UpdateFilter(float aTimeElapsed)
    {
        if (m_filter == null) 
            return;

        // A disabled filter freezes everything, including the countdown and the soft glide.
        if (m_filter.enabled == false)
            return;

        // Needs lower < upper and a non-zero speed. NaN bounds fail this comparison too.
        if (LowerFrequencyBoundary < UpperFrequencyBoundary &&
            ChangeFrequencyPerSecond != 0.0f && float.IsNaN(ChangeFrequencyPerSecond) == false)
        {
            if (IsBouncingFrequency == true)
            {
                // The step uses Time.deltaTime, while the countdown uses aTimeElapsed. For
                // example, 1000 Hz/s over a 0.02 s frame moves the cutoff by 20 Hz.
                CurrentCutoffFrequency = (m_bRaisingFreq == true) ?
                    CurrentCutoffFrequency + (ChangeFrequencyPerSecond * Time.deltaTime) :
                    CurrentCutoffFrequency - (ChangeFrequencyPerSecond * Time.deltaTime);

                // if reached boundaries then go the other way around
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

                // When the countdown reaches zero, the DurationCurrent setter calls StopBouncing.
                DurationCurrent -= aTimeElapsed;
            }
            else if (m_bBouncingToEnd == true)
            {
                // The frequency before the step is kept so that a target crossed within one step
                // is still caught.
                float frequencyBeforeStep = CurrentCutoffFrequency;

                // move in direction, where one will reach faster the value FrequencyAfterChanging
                CurrentCutoffFrequency = (m_bRaisingFreq == true) ?
                    CurrentCutoffFrequency + (ChangeFrequencyPerSecond * Time.deltaTime) :
                    CurrentCutoffFrequency - (ChangeFrequencyPerSecond * Time.deltaTime);

                // if crossed edge point of changing filter (we need ending freq value) then stop immediately
                if (frequencyBeforeStep <= FrequencyAfterBouncing && CurrentCutoffFrequency >= FrequencyAfterBouncing
                    && m_bRaisingFreq == true)
                {
                    CurrentCutoffFrequency = FrequencyAfterBouncing;
                    m_bBouncingToEnd = false;

                    if (DisableFilterAtEnd == true)
                        SetFilterEnabled(false);
                }
                else if (frequencyBeforeStep >= FrequencyAfterBouncing && CurrentCutoffFrequency <= FrequencyAfterBouncing
                    && m_bRaisingFreq == false)
                {
                    CurrentCutoffFrequency = FrequencyAfterBouncing;
                    m_bBouncingToEnd = false;

                    if (DisableFilterAtEnd == true)
                        SetFilterEnabled(false);
                }
                // another bouncing checks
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
        else // if can't change freq, then stop immediately
            IsBouncingFrequency = false;
    }

    // delete the component filter
    public override void RemoveFilter()
    {
        // Destroy is deferred to the end of the frame.
        GameObject.Destroy(m_filter);
    }

    public override void RemoveFilterEditor()
    {
        // This is for edit mode, where the deferred Destroy cannot be used.
        GameObject.DestroyImmediate(m_filter, true);
    }

    // enables or disables the filter component
    public override void SetFilterEnabled(bool _enabled)
    {
        // Requires m_filter, which is assigned by Init or by serialization.
        m_filter.enabled = _enabled;
    }

    #endregion

} // class CAudioLowPassFilter
