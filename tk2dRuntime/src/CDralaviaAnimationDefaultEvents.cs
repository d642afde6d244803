/*
 * Forwards each call to the CAudioManager singleton and does nothing when no instance exists, so
 * these methods can fire before the audio manager is set up. The crossfade methods share
 * m_AudioCurrentCrossFade. When they get a new name, they fade out the sound tracked there and
 * fade in the new one. When they get the name already tracked, they do nothing.
 * m_AudioFadeDuration applies to every fade that starts after AudioManager_SetFadeDuration is
 * called, so that call has to come before the fades it should affect.
 */
using UnityEngine;

/// <summary>
/// <para>Provides animation event methods for playing sounds, using the sound manager.</para>
/// </summary>
[AddComponentMenu("DRALAVIA AnimationEvents/DefaultEvents (Sound)")]
public class CDralaviaAnimationDefaultEvents : MonoBehaviour
{
    /// <summary>
    /// Empty means no crossfade sound has started yet. Only the three crossfade methods write this
    /// field.
    /// </summary>
    private string m_AudioCurrentCrossFade = string.Empty;
    /// <summary>
    /// Used as the duration of every fade in and fade out this class starts.
    /// </summary>
    private float m_AudioFadeDuration = 1.0f;

    #region sound functions

    private void AudioManager_PlaySound(string _SoundName)
    {
        if (CAudioManager.Instance != null)
            CAudioManager.Instance.Play(_SoundName);
    }

    private void AudioManager_PlaySoundLooped(string _SoundName)
    {
        if (CAudioManager.Instance != null)
            CAudioManager.Instance.Play(_SoundName, PlayType.Loop);
    }

    private void AudioManager_StopSound(string _SoundName)
    {
        if (CAudioManager.Instance != null)
            CAudioManager.Instance.Stop(_SoundName);
    }

    private void AudioManager_PlayAndPrepareSoundForCrossFade(string _SoundName)
    {
        if (CAudioManager.Instance != null)
        {
            // Repeating the current name does nothing, so the same sound is not faded in again on
            // top of itself.
            if (m_AudioCurrentCrossFade != _SoundName)
            {
                // On the first crossfade nothing is tracked yet, so there is nothing to fade out.
                if (m_AudioCurrentCrossFade != string.Empty)
                {
                    CAudioManager.Instance.Fade(m_AudioCurrentCrossFade, m_AudioFadeDuration, FadeType.OUT);
                }

                CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Once, m_AudioFadeDuration);
                m_AudioCurrentCrossFade = _SoundName;
            }

        }
    }
    private void AudioManager_PlayLoopedAndPrepareSoundForCrossFade(string _SoundName)
    {
        if (CAudioManager.Instance != null)
        {
            if (m_AudioCurrentCrossFade != _SoundName)
            {
                if (m_AudioCurrentCrossFade != string.Empty)
                {
                    CAudioManager.Instance.Fade(m_AudioCurrentCrossFade, m_AudioFadeDuration, FadeType.OUT);
                }

                CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Loop, m_AudioFadeDuration);
                m_AudioCurrentCrossFade = _SoundName;
            }

        }
    }

    private void AudioManager_RePlayLoopedAndPrepareSoundForCrossFade(string _SoundName)
    {
        if (CAudioManager.Instance != null)
        {
            if (m_AudioCurrentCrossFade != _SoundName)
            {
                if (m_AudioCurrentCrossFade != string.Empty)
                {
                    CAudioManager.Instance.Fade(m_AudioCurrentCrossFade, m_AudioFadeDuration, FadeType.OUT);
                }

                // Unlike the plain looped crossfade, any running instance of the new sound is
                // stopped before it is faded in.
                CAudioManager.Instance.Stop(_SoundName);
                CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Loop, m_AudioFadeDuration);
                m_AudioCurrentCrossFade = _SoundName;
            }

        }
    }

    private void AudioManager_PlayAndFadeIn(string _SoundName)
    {
        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Once, m_AudioFadeDuration);
        }
    }
    private void AudioManager_PlayLoopedAndFadeIn(string _SoundName)
    {
        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Loop, m_AudioFadeDuration);
        }
    }

    private void AudioManager_FadeOut(string _SoundName)
    {
        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.Fade(_SoundName, m_AudioFadeDuration, FadeType.OUT);

        }
    }

    private void AudioManager_SetFadeDuration(float _FadeDuration)
    {
        // The value is stored without clamping, and fades that are already running keep the
        // duration they started with.
        m_AudioFadeDuration = _FadeDuration;
    }


    private void AudioManager_PlayRandomAudioContainer(string _ContainerName)
    {
        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.PlayVariant(_ContainerName, PlayType.Once, 0.0f);
        }
    }
    private void AudioManager_StopRandomAudioContainer(string _ContainerName)
    {
        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.StopVariant(_ContainerName);

        }
    }


    #endregion
}
