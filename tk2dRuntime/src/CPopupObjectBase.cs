/*
 * Runs a fade state machine for a popup's root GUI element, with the fade value held between 0 and
 * 1. Activate and Deactivate only choose a state. Update does the timed transitions, enables or
 * disables the root, and calls the virtual hooks that subclasses override. OnUpdateAnim is called
 * only on frames where the fade value has changed.
 */
using UnityEngine;

public class CPopupObjectBase
{
    public enum EState
    {
        FADE_IN_START = 0,
        FADE_IN,
        FADED_IN,
        FADE_OUT,
        FADED_OUT,

        REOPEN,

        EOL
    }

    protected CGuiElement m_PopupRoot;
    public CGuiElement PopupRoot { get { return m_PopupRoot; } }

    public EState m_eState = EState.FADED_OUT;
    public float m_fFadeValue = 0.0f;
    public bool m_PlayFadeInSound = true;

    protected object m_TargetObject = null;
    /// <summary>
    /// Starting at MinValue means the first Update always calls OnUpdateAnim, even when the fade
    /// value is 0.
    /// </summary>
    protected float m_fLastFadeValue = float.MinValue;

    protected CPopupObjectBase(CGuiElement _PopupRoot)
    {
        m_PopupRoot = _PopupRoot;
    }

    public void Update(float _fTimeElapsed)
    {
        // The fade moves 5 per unit of elapsed time. For example, with 0.05 per call it changes by
        // 0.25, so fading from 0 to 1 takes four Updates.
        float fFadeChange = _fTimeElapsed * 5.0f;

        switch (m_eState)
        {
            // This state lasts for one Update. It enables the root but leaves the fade value as it
            // is, so a fade-in that interrupts a fade-out continues from its current value.
            case EState.FADE_IN_START:
                OnFadeInStart();
                m_PopupRoot.Enabled = true;
                m_PopupRoot.RenderActive = true;
                m_eState = EState.FADE_IN;
                break;

            case EState.FADE_IN:
                m_fFadeValue += fFadeChange;
                if (m_fFadeValue >= 1.0f)
                {
                    m_fFadeValue = 1.0f;
                    m_eState = EState.FADED_IN;
                    OnFadeInEnd();
                }
                break;

            case EState.FADED_IN:
                break;

            // REOPEN takes the same fade-out path but ends in FADE_IN_START instead of FADED_OUT.
            case EState.REOPEN:
            case EState.FADE_OUT:
                m_fFadeValue -= fFadeChange;
                if (m_fFadeValue <= 0.0f)
                {
                    m_fFadeValue = 0.0f;
                    m_PopupRoot.Enabled = false;
                    m_PopupRoot.RenderActive = false;

                    OnFadeOutDone();

                    if (m_eState == EState.REOPEN)
                        m_eState = EState.FADE_IN_START;
                    else
                        m_eState = EState.FADED_OUT;
                }
                break;

            case EState.FADED_OUT:
                break;
        }

        if (!Mathf.Approximately(m_fLastFadeValue, m_fFadeValue))
        {
            OnUpdateAnim(m_fFadeValue);
            m_fLastFadeValue = m_fFadeValue;
        }
    }

    public void Activate(object _Object)
    {
        // A new target causes a REOPEN even when the popup is FADED_OUT. With the fade already at
        // 0, the next Update clamps it to 0, disables the root, calls OnFadeOutDone, and then
        // fades in again.
        if (m_TargetObject != _Object)
        {
            m_eState = EState.REOPEN;
            OnFadeOutStart();
        }

        // The new target is stored right away, so the hooks called during the closing fade-out
        // already see it.
        SetTargetObject(_Object);
        // With the same target, any state other than FADED_IN restarts the fade-in, including one
        // that is partway through fading out.
        if (m_eState != EState.FADED_IN && m_eState != EState.REOPEN)
            m_eState = EState.FADE_IN_START;



    }

    public void Deactivate()
    {
        // Calling this during REOPEN cancels the reopen, so the popup ends up FADED_OUT.
        if (m_eState != EState.FADED_OUT)
        {
            m_eState = EState.FADE_OUT;
            OnFadeOutStart();
        }
    }

    public virtual void SetTargetObject(object _Object)
    {
        m_TargetObject = _Object;
    }

    protected virtual void OnUpdateAnim(float _fFadeValue)
    {   
    }

    protected virtual void OnFadeInStart()
    {   
    }

    protected virtual void OnFadeOutStart()
    {
    }

    protected virtual void OnFadeOutDone()
    {
    }

    public bool IsActive()
    {
        return (m_eState != EState.FADED_OUT);
    }

    public virtual void CleanUp()
    {
    }

    protected virtual void OnFadeInEnd()
    {
    }
}
