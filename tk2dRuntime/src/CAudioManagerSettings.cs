using UnityEngine;

/// <summary>
/// Settings of the audio manager, kept on the prefab Resources/Sounds/AudioPrefab (or the older
/// Resources/Audio/AudioPrefab). CAudioManager appends a sound's name to these prefixes as is.
/// </summary>
[AddComponentMenu("DRALAVIAAudio/CAudioManagerSettings")]
public class CAudioManagerSettings : MonoBehaviour
{
    /// <summary>
    /// Resources path prefix of the single sound prefabs; any path separator is part of it.
    /// </summary>
    public string RuntimePrefabPath = "Sounds/";

    /// <summary>
    /// Resources path prefix of the random containers (CRandomAudio prefabs).
    /// </summary>
    public string RuntimeRandomContainerPath = "Sounds/Random/";
}
