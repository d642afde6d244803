using UnityEngine;

/// <summary>
/// Random container: a prefab that lists the names of sound variants, e.g. container "Step" with
/// "Step_01" and "Step_02". It is loaded as an asset and never instantiated, so it plays nothing
/// itself: the chosen variant is played through CAudioManager by name. The variant names should
/// contain the container name, so that CAudioManager.StopVariant(container) stops them.
/// </summary>
[AddComponentMenu("DRALAVIAAudio/CRandomAudio")]
public class CRandomAudio : MonoBehaviour
{
    /// <summary>
    /// Names of the sound prefabs (under the settings' RuntimePrefabPath) to choose from.
    /// </summary>
    public string[] m_Variants = new string[0];

    private int m_LastIdx = -1;

    /// <summary>
    /// A negative index picks a variant at random, avoiding the one played last when there are
    /// several; any other index is wrapped into the list. The delay is handed on to the manager.
    /// </summary>
    public void Play(int _Idx, PlayType _PlayType, float _DelayInSeconds)
    {
        if (m_Variants == null || m_Variants.Length == 0)
        {
            CDralaviaDebug.LogWarning("CRandomAudio.Play(): no variants in " + name, CDralaviaLogType.AUDIO_MANAGER);
            return;
        }

        int idx = _Idx;
        if (idx < 0)
        {
            idx = Random.Range(0, m_Variants.Length);
            if (m_Variants.Length > 1 && idx == m_LastIdx)
                idx = (idx + 1) % m_Variants.Length;
        }
        else
            idx = idx % m_Variants.Length;

        m_LastIdx = idx;
        CAudioManager.Instance.Play(m_Variants[idx], _PlayType, _DelayInSeconds);
    }
}
