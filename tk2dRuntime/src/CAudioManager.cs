using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// General audio manager for non-dialog audio. I.e. for music, voice-fx, ambience 
/// and so on. Dialogs (voice and subtitles) should be managed by the DialogManager
/// class.
/// </summary>
public class CAudioManager : CDralaviaManagerBase {
    #region LOGGING SETTINGS
    private const CDralaviaLogType LOGTYPE = CDralaviaLogType.AUDIO_MANAGER;
    #endregion

    #region instance
    private static CAudioManager s_Instance = null;
    public static CAudioManager Instance { get { return s_Instance; } }
    #endregion

    #region attributes
    /// <summary>
    /// amount of different audio categories
    /// </summary>
    private int m_NumberOfAudioTypes = 0;
    private float[] m_CategoryVolumes = null;
    private bool[] m_CategoryMutes = null;

    #region ducking
    /// <summary>
    /// The factor by which other audio is multiplied if ducking is active
    /// </summary>
    private float m_DuckingVolume = 0.4f;
    
    /// <summary>
    /// Time until the other sound have reached their lower volume setting if ducking is actually triggered
    /// </summary>
    private float m_DuckingFadeOutTime = 0.2f;
    
    /// <summary>
    /// Time until the other sounds have returned to their normal volume if ducking has ended and there are no other ducking triggers
    /// </summary>
    private float m_DuckingFadeInTime = 0.5f;
    
    /// <summary>
    /// Audio categroies affected by ducking. Sould usually contain only Music, Ambience, FX Music and FX Ambience
    /// </summary>
    private AudioCategory[] m_DuckingCategories = new AudioCategory[1];
    
    /// <summary>
    /// the time of the last ducking fade-out start; used to calculate actual volume multiplier of ducking affected sounds
    /// </summary>
    private float m_DuckingFadeOutStartTime = float.MinValue;

    /// <summary>
    /// the time of the last ducking fade-in start; used to calculate actual volume multiplier of ducking affected sounds
    /// </summary>
    private float m_DuckingFadeInStartTime = float.MinValue;

    /// <summary>
    /// the actual ducking volume multiplier applied to affected volumes
    /// </summary>
    private float m_DuckingCurrentMultiplier = 1f;

    /// <summary>
    /// list of sounds triggered with ducking is enabled. If this list has any sounds in it, volume of affected sounds is reduced.
    /// As soon as all ducking triggered sounds are removed from this list, the affected sounds volumes will be increased again.
    /// </summary>
    private List<CCategorizedAudio> m_DuckingPrimaryAudios;
    #endregion

    private AudioListener m_AudioListener = null;

    /// <summary>
    /// This dictionary will only contain prefabs. 
    /// FROM Resources/Sounds again
    /// They are our "templates/master" for all instantiations.
    /// </summary>
    private Dictionary<string, GameObject> m_AudioPrefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// This dictionary will only contain GameObjects. 
    /// FROM Resources/Sounds again
    /// They are instantiations of the prefabs and 
    /// have all components attached.
    /// </summary>
    private Dictionary<string, CCategorizedAudio> m_CategorizedAudios = new Dictionary<string,CCategorizedAudio>();

    /// <summary>
    /// dictionary with names of random sounds mapped to their instances
    /// </summary>
    private Dictionary<string, CRandomAudio> m_RandomAudios = new Dictionary<string, CRandomAudio>();

    private GameObject m_AudioPrefabGameObject = null;
    private GameObject m_AudioPrefabsContainer = null;

    private CAudioManagerSettings m_Settings;

    #endregion

    #region Manager-Functions

    protected override void OnAddManager() {
        s_Instance = this;

        // The category arrays are sized by the enum's name count and indexed by casting the enum,
        // so AudioCategory values must run from 0 to count-1 without gaps. Every category starts
        // at full volume and unmuted.
        m_NumberOfAudioTypes = Enum.GetNames(typeof(AudioCategory)).Length;
        m_CategoryVolumes = new float[m_NumberOfAudioTypes];
        m_CategoryMutes = new bool[m_NumberOfAudioTypes];
        for (int i = 0; i < m_NumberOfAudioTypes; ++i)
        {
            m_CategoryVolumes[i] = 1.0f;
            m_CategoryMutes[i] = false;
        }

        GameObject globalAudioListenerContainer = GameObject.Find("AudioListenerGameObject");
        if (globalAudioListenerContainer != null)
            m_AudioListener = globalAudioListenerContainer.GetComponent<AudioListener>();

        // Load all audio prefabs, which are "templates" for all currently used audio objects.
        // We do not instantiate them, which would make this a certain drag on the heap space.
        GameObject audioPrefab = (GameObject)Resources.Load("Sounds/AudioPrefab");
        // If neither resource path yields a prefab, the GetComponent call below throws, so one of
        // them must exist.
        if (audioPrefab == null)
            // Fallback to the old resource path
            audioPrefab = (GameObject)Resources.Load("Audio/AudioPrefab");

        m_Settings = audioPrefab.GetComponent<CAudioManagerSettings>();
        m_AudioPrefabsContainer = new GameObject("AudioPrefabsContainer");
        // Every audio instance created later is parented under this container.
        m_AudioPrefabsContainer.AddComponent<CDontDestroyOnLoad>();
        // A listener of its own only where the scene has none (global or on a camera).
        if (GameObject.FindObjectOfType(typeof(AudioListener)) == null)
            m_AudioPrefabsContainer.AddComponent<AudioListener>();

        m_DuckingPrimaryAudios = new List<CCategorizedAudio>();
    }

    /// <summary>
    /// Layout: the category count as int, then volume (float) and mute (bool) per category in enum
    /// order. DeSerialize reads exactly this order.
    /// </summary>
    public void Serialize(MemoryStream _ms)
    {
        _ms.WriteToStream(m_NumberOfAudioTypes);
        for (int i = 0; i < m_NumberOfAudioTypes; ++i)
        {
            _ms.WriteToStream(m_CategoryVolumes[i]);
            _ms.WriteToStream(m_CategoryMutes[i]);
        }
    }

    public void DeSerialize(MemoryStream _ms)
    {
        // The stored count must not exceed the current number of categories, because each index is
        // used on the per-category arrays. Values pass through the setters, so volumes are clamped
        // again and loaded audios update at once.
        int count = _ms.ReadFromStreamInt();
        for (int i = 0; i < count; ++i)
        {
            SetCategoryVolume((AudioCategory)i, _ms.ReadFromStreamFloat());
            SetCategoryMute((AudioCategory)i, _ms.ReadFromStreamBool());
        }
    }

    /// <summary>
    /// Instance returns null after removal, so callers must check it.
    /// </summary>
    protected override void OnRemoveManager() {
        s_Instance = null;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Disables the global audio listener.
    /// </summary>
    public void DeactivateGlobalAudioListener()
    {
        if (m_AudioListener != null)
        {
            m_AudioListener.enabled = false;
        }
    }

    /// <summary>
    /// Enables the global audio listener.
    /// </summary>
    public void ActivateGlobalAudioListener() {
        if (m_AudioListener != null)
        {
            m_AudioListener.enabled = true;
        }
    }
    #endregion

    public List<CCategorizedAudio> GetByMatchingNameRegularExpression(string regularExpression) {
        List<CCategorizedAudio> audioList = new List<CCategorizedAudio>();
        foreach (KeyValuePair<string, CCategorizedAudio> pair in m_CategorizedAudios) {
            if (Regex.IsMatch(pair.Key, regularExpression))
                audioList.Add(pair.Value);
        }
        return audioList;
    }

    /// <summary>
    /// Plays the audio with the given name from the beginning and fades it in over the given duration.
    /// This thing does not do any state management, it just restarts the audio.
    /// Handling audios directly can lead to unwanted behaviour, for example if the same audio is playing
    /// (like ambience and music often are) and phases overlap.
    /// </summary>
    public bool PlayAndFadeIn(string _Name, PlayType _PlayType, float _FadeDuration) {
        // Play must run before Fade, because Fade does nothing on an AudioSource that is not
        // playing.
        GameObject gameObject = GetGameObject(_Name);

        if (gameObject != null) {
            CCategorizedAudio audio = gameObject.GetComponent<CCategorizedAudio>();
            Play(audio, _PlayType, false);
            //Reset values to fade from beginning
            audio.FadeValue = 0f;
            Fade(audio, _FadeDuration, FadeType.IN);
            return true;
        }
        else {
            CDralaviaDebug.LogWarning("PlayAndFadeIn(...) no such sound: " + _Name, LOGTYPE);
            return false;
        }
    }

    public bool IsPlaying(string _Name) {
        // Looks only at instances already created and never loads, so a name that was never loaded
        // reports false.
        GameObject gameObject = SearchExistingGameObjects(_Name);
        if (gameObject != null) {
            CCategorizedAudio audio = gameObject.GetComponent<CCategorizedAudio>();
            if (audio != null && audio.IsPlaying())
                return true;
        }
        return false;
    }

    public bool TryPlay(string _Name) {
        return TryPlay(_Name, PlayType.Once);
    }

    public bool TryPlay(string _Name, PlayType _PlayType) {
        // Returns false only when the instance exists and is playing. Otherwise it returns the
        // result of Play, which loads the sound if needed.
        GameObject gameObject = SearchExistingGameObjects(_Name);
        if (gameObject != null) {
            CCategorizedAudio audio = gameObject.GetComponent<CCategorizedAudio>();
            if (audio == null || !audio.IsPlaying())
                return Play(_Name, _PlayType);
        }
        else
            return Play(_Name, _PlayType);

        return false;
    }

    /// <summary>
    /// Plays a CCategorizedAudio object with the given name and binds a callback action 
    /// and its parameters to the object, that is performed as soon as the CCategorizedAudio
    /// has played its entire length.
    /// </summary>
    public bool PlayWithAction(string _Name, Action<object[]> _Action, object[] _Params) {
        // Bypasses ducking and forces PlayType.Once. The name is resolved, and loaded if needed,
        // through GetCategorizedAudio.
        CCategorizedAudio categorizedAudio = GetCategorizedAudio(_Name);
        if (categorizedAudio != null) {
            categorizedAudio.Action = _Action;
            categorizedAudio.ActionParams = _Params;
            categorizedAudio.PlayType = PlayType.Once;
            categorizedAudio.Play();
            return true;
        }
        else
            CDralaviaDebug.LogWarning("PlayWithAction(): No such sound-prefab: " + _Name, LOGTYPE);
        return false;
    }

    public bool Play(string _Name) {
        return Play(_Name, PlayType.Once, false);
    }

    public bool Play(string _Name, PlayType _PlayType) {
        return Play(_Name, _PlayType, false);
    }

    public bool Play(string _Name, PlayType _PlayType, bool _Ducking) {
        GameObject gameObject = GetGameObject(_Name);

        if (gameObject != null) {
            CCategorizedAudio categorizedAudio = gameObject.GetComponent<CCategorizedAudio>();
            if (categorizedAudio != null) {
                return Play(categorizedAudio, _PlayType, _Ducking);
            }
        }
        CDralaviaDebug.LogWarning("No such sound-prefab: " + _Name, LOGTYPE);
        return false;
    }

    /// <summary>
    /// With a positive delay nothing starts here. Only the delay and play type are stored on the
    /// instance, and ducking is never requested. A delay of zero or less plays at once.
    /// </summary>
    public bool Play(string _Name, PlayType _PlayType, float _DelayInSeconds) {
        GameObject gameObject = GetGameObject(_Name);

        if (gameObject != null) {
            CCategorizedAudio categorizedAudio = gameObject.GetComponent<CCategorizedAudio>();
            if (categorizedAudio != null) {
                if ((_DelayInSeconds > 0.0f)) {
                    categorizedAudio.DelayTimeDuration = _DelayInSeconds;
                    categorizedAudio.PlayType = _PlayType;
                    return true;
                }
                return Play(_Name, _PlayType);
            }
        }
        CDralaviaDebug.LogWarning("No such sound-prefab: " + _Name, LOGTYPE);
        return false;
    }

    /// <summary>
    /// Shared by the name-based overloads and PlayAndFadeIn, and always returns true. With _Ducking
    /// the audio becomes a ducking trigger until it stops playing.
    /// </summary>
    private bool Play(CCategorizedAudio ca, PlayType _PlayType, bool _Ducking) {
        ca.PlayType = _PlayType;
        ca.Play();

        if (_Ducking) {
            m_DuckingPrimaryAudios.Add(ca);
            // Only the first trigger stamps the fade-out start. Triggers added while ducking is
            // already active keep it going without restarting the curve.
            if (m_DuckingPrimaryAudios.Count == 1) {
                m_DuckingFadeOutStartTime = Time.time;
            }
        }

        return true;
    }

    // Intention: either get something already existing (after this method had been called before)(not for prefabs, because there is only one prefab of 
    // 	one audio and possibly multiple audios of the same name and multiple instantiations in the scene) or create it. 
    //  Prefer reusing the same several times. Since we always got ONE specific instance of an audio, we do not bother
    //  an audio type etc. The name will have to be unique.
    private GameObject SearchExistingGameObjects(string _Name) {
        // Searches existing instances only. Names are the unique keys, so one name maps to exactly
        // one instance.
        CCategorizedAudio ca;
        m_CategorizedAudios.TryGetValue(_Name, out ca);
        if (ca != null)
            return ca.gameObject;
        return null;
    }

    /// <summary>
    /// Reached when an instance was destroyed but its prefab is still cached. A fresh instance is
    /// made from the cached template and registered under the same name.
    /// </summary>
    private GameObject SearchExistingPrefabs(string _Name) {
        GameObject prefab = null;
        if (m_AudioPrefabs.TryGetValue(_Name, out prefab)) {
            GameObject audio = (GameObject)GameObject.Instantiate(prefab);
            audio.name = _Name;
            audio.transform.parent = m_AudioPrefabsContainer.transform;
            audio.GetComponent<CCategorizedAudio>().Init();
            m_CategorizedAudios.Add(_Name, audio.GetComponent<CCategorizedAudio>());
            return audio;
        }
        return null;
    }

    private GameObject LoadAudioPrefabAndCreateGameObject(string _Name) {
        // The name is appended to the settings prefix as is, so any path separator has to be part
        // of the prefix.
        GameObject audioPrefab = (GameObject)Resources.Load(m_Settings.RuntimePrefabPath + _Name);
        if (audioPrefab != null) {
            audioPrefab.name = _Name;
            // Add throws on a duplicate key. GetGameObject only gets here after both caches missed
            // this name.
            m_AudioPrefabs.Add(_Name, audioPrefab);
            GameObject audio = (GameObject)GameObject.Instantiate(audioPrefab);
            audio.transform.parent = m_AudioPrefabsContainer.transform;
            CCategorizedAudio categorizedAudio = audio.GetComponent<CCategorizedAudio>();
            categorizedAudio.Init();
            audio.name = _Name;
            m_CategorizedAudios.Add(_Name, categorizedAudio);
            return audio;
        }
        else {
            CDralaviaDebug.LogError("CAudioManager.LoadAudioPrefabAndCreateGameObject(...): Could not find CCategorizedAudio prefab with name: " + _Name, LOGTYPE);
            return null;
        }
    }

    /// <summary>
    /// Random containers are cached by name on first use and are not instantiated. A failed load is
    /// not cached, so every call retries and logs again.
    /// </summary>
    private CRandomAudio GetRandomAudio(string _Name) {
        CRandomAudio result = null;
        if (!m_RandomAudios.TryGetValue(_Name, out result)) {
            result = LoadRandomAudioPrefab(_Name);
        }

        return result;
    }

    private CRandomAudio LoadRandomAudioPrefab(string _Name) {
        GameObject audioPrefab = (GameObject)Resources.Load(m_Settings.RuntimeRandomContainerPath + _Name);
        if (audioPrefab != null) {
            CRandomAudio randomAudio = audioPrefab.GetComponent<CRandomAudio>();
            randomAudio.name = _Name;
            m_RandomAudios.Add(_Name, randomAudio);

            return randomAudio;
        }
        else {
            CDralaviaDebug.LogError("CAudioManager.LoadRandomAudioPrefab(...): Could not find CRandomAudio prefab with name: " + _Name, LOGTYPE);
            return null;
        }
    }

    /// <summary>
    /// Resolution order: the live instance, then a new instance from a cached prefab, then a
    /// Resources load. Any public method that goes through here can therefore load a sound just by
    /// naming it.
    /// </summary>
    private GameObject GetGameObject(string _Name) {
        GameObject gameObject = SearchExistingGameObjects(_Name);
        if (gameObject == null) {
            // Check if Prefab has been instanciated
            // If so, reuse existing gameobject
            gameObject = SearchExistingPrefabs(_Name);
            if (gameObject == null) {
                // Nothing was instanciated, so search for
                // prefab and create new gameobject
                gameObject = LoadAudioPrefabAndCreateGameObject(_Name);
            }
        }
        return gameObject;
    }

    public bool PlayVariant(string _Name, PlayType _PlayType, float _Delay)
    {
        return PlayVariant(_Name, _PlayType, _Delay, -1);
    }

    public bool PlayVariant(string _Name, PlayType _PlayType, float _Delay, int _Idx)
    {
        CRandomAudio randomAudioPrefab = GetRandomAudio(_Name);
        if (randomAudioPrefab != null)
        {
            randomAudioPrefab.Play(_Idx, _PlayType, _Delay);
            return true;
        }
        else
            return false;
    }
    
    public void Stop(string _Name)
    {
        Stop(_Name, true, false);
    }
    
    public void StopAndCancelCallback(string _Name)
    {
        Stop(_Name, true, true);
    }

    public void Stop(string _Name, bool _DoWarn, bool _bCancelCallback)
    {
        // This lookup loads the sound if it is not yet loaded, so the warning appears only when no
        // resource with that name exists.
        CCategorizedAudio ca = GetCategorizedAudio(_Name);
        if (ca != null)
        {
            if (_bCancelCallback)
            {
                ca.Action = null;
                ca.ActionParams = null;
            }
            ca.Stop();
        }
        else if (_DoWarn == true) CDralaviaDebug.LogWarning("CAudioManager.Stop(...): Did not find sound with name: " + _Name, LOGTYPE);
    }

    /// <summary>
    /// Matches by case-sensitive substring: StopVariant("Step") also stops "FootStep_02". Only
    /// loaded instances are touched.
    /// </summary>
    public void StopVariant(string _Name) {
        foreach (KeyValuePair<string, CCategorizedAudio> pair in new List<KeyValuePair<string, CCategorizedAudio>>(m_CategorizedAudios)) {
            if (pair.Key.Contains(_Name)) {
                if (pair.Value != null)
                    pair.Value.Stop();
            }
        }
    }

    /// <summary>
    /// Stops all sounds.
    /// </summary>
    public void StopAll() {
        foreach (var audio in m_CategorizedAudios.Values) {
            // Stops the Unity AudioSource directly instead of calling CCategorizedAudio.Stop, so
            // the callbacks and keep flags on each instance are left as they are.
            audio.AudioSource.Stop();
        }
    }

    public void StopAndClearCategory(AudioCategory audioCategory) {
        foreach (var audio in new List<CCategorizedAudio>(m_CategorizedAudios.Values)) {
            if (audio.m_AudioCategory == audioCategory) {
                // The flags are cleared before Stop, so Stop already sees the instance as not to
                // be kept.
                audio.m_KeepGameObject = false;
                audio.m_KeepPrefab = false;
                audio.NotYetPlayed = false;
                audio.Stop();
            }
        }
    }

    public void StopAndClearAll() {
        foreach (var audio in new List<CCategorizedAudio>(m_CategorizedAudios.Values)) {
            audio.m_KeepGameObject = false;
            audio.m_KeepPrefab = false;
            audio.NotYetPlayed = false;
            audio.Stop();
        }
    }

    public float GetCategoryVolume(AudioCategory audioCategory) {
        float multiplyDucking = 1f;
        // Only categories listed in m_DuckingCategories take the ducking multiplier; all others
        // return their stored volume unchanged. Example: volume 0.8 with multiplier 0.4 gives
        // 0.32.
        foreach (AudioCategory ac in m_DuckingCategories) {
            if (ac == audioCategory)
                multiplyDucking = m_DuckingCurrentMultiplier;
        }
        return m_CategoryVolumes[(int)audioCategory] * multiplyDucking;
    }

    public void SetCategoryVolume(AudioCategory audioCategory, float categoryVolume) {
        // Values below 0.01 snap to 0 and values above 1 snap to 1: 0.005 and negatives become 0,
        // and 1.3 becomes 1. Loaded audios of the category then refresh their volume.
        if (categoryVolume < 0.01f) {
            categoryVolume = 0f;
        }
        else if (categoryVolume > 1f) {
            categoryVolume = 1f;
        }
        m_CategoryVolumes[(int)audioCategory] = categoryVolume;
        foreach (CCategorizedAudio categorizedAudio in m_CategorizedAudios.Values) {
            if (categorizedAudio.m_AudioCategory == audioCategory) {
                categorizedAudio.UpdateVolume();
            }
        }
    }

    public bool GetCategoryMute(AudioCategory audioCategory) {
        return m_CategoryMutes[(int)audioCategory];
    }

    public void SetCategoryMute(AudioCategory _AudioCategory, bool _Mute) {
        m_CategoryMutes[(int)_AudioCategory] = _Mute;
        foreach (CCategorizedAudio categorizedAudio in m_CategorizedAudios.Values) {
            if (categorizedAudio.m_AudioCategory == _AudioCategory) {
                categorizedAudio.UpdateMute();
            }
        }
    }

    public void ToggleCategoryMute(AudioCategory audioCategory) {
        SetCategoryMute(audioCategory, !m_CategoryMutes[(int)audioCategory]);
    }

    public void SetMuteAllCategories(bool _Mute) {
        for (int i = 0; i < m_CategoryMutes.Length; ++i) {
            m_CategoryMutes[i] = _Mute;
        }
        foreach (var categorizedAudio in m_CategorizedAudios.Values) {
            categorizedAudio.UpdateMute();
        }
    }

    /// <summary>
    /// If the audio is not playing, Fade only logs a warning, but the keep flag is still cleared.
    /// </summary>
    public void FadeOutAndDestroyGameObject(string _Name, float _FadeDuration) {
        CCategorizedAudio categorizedAudio = GetCategorizedAudio(_Name);
        if (categorizedAudio != null) {
            Fade(categorizedAudio, _FadeDuration, FadeType.OUT);
            if (categorizedAudio != null)
                categorizedAudio.m_KeepGameObject = false;
        }
    }

    public void FadeOutAndDestroyGameObjectAndPrefab(string _Name, float _FadeDuration) {
        CCategorizedAudio categorizedAudio = GetCategorizedAudio(_Name);
        if (categorizedAudio != null) {
            Fade(categorizedAudio, _FadeDuration, FadeType.OUT);
            if (categorizedAudio != null) {
                categorizedAudio.m_KeepGameObject = false;
                categorizedAudio.m_KeepPrefab = false;
            }
        }
    }

    public CCategorizedAudio GetCategorizedAudio(string _Name) {
        GameObject go = GetGameObject(_Name);
        if (go != null) {
            return go.GetComponent<CCategorizedAudio>();
        }
        return null;
    }

    /// <summary>
    /// Fading needs a playing AudioSource; otherwise only a warning is logged. The fade value
    /// restarts at 0 for IN and 1 for OUT, so this replaces any fade already running. Example: 2 s
    /// gives 0.5 per second. A duration of 0 gives an infinite float speed rather than an
    /// exception.
    /// </summary>
    public void Fade(CCategorizedAudio _CategorizedAudio, float _FadeDuration, FadeType _FadeType) {
        if (_CategorizedAudio == null) {
            return;
        }
        if (!_CategorizedAudio.AudioSource.isPlaying) {
            CDralaviaDebug.LogWarning("CAudioManager.Fade: Cannot fade AudioSource with name: " 
                + _CategorizedAudio.name + "Cause: AudioSource is not playing, muted or volume is 0.",
                LOGTYPE);
            return;
        }
        _CategorizedAudio.FadingType = _FadeType;
        if (_FadeType == FadeType.IN) {
            _CategorizedAudio.FadeValue = 0f;
            _CategorizedAudio.FadeSpeedPerSecond = 1f / _FadeDuration;
        }
        else if (_FadeType == FadeType.OUT) {
            _CategorizedAudio.FadeValue = 1f;
            _CategorizedAudio.FadeSpeedPerSecond = -1f / _FadeDuration;
        }
    }

    public void Fade(string _Name, float _FadeDuration, FadeType _FadeType) {
        GameObject gameObject = GetGameObject(_Name);
        if (gameObject != null) {
            CCategorizedAudio audio = gameObject.GetComponent<CCategorizedAudio>();
            if (audio != null) {
                Fade(audio, _FadeDuration, _FadeType);
                return;
            }
        }
        CDralaviaDebug.LogWarning("Fade(...) no such sound: " + _Name, LOGTYPE);
    }

    /// <summary>
    /// Destroys the instantiated game object of the audio with the given name.
    /// </summary>
    /// <param name="_Name">_ name.</param>
    public void DestroyGameObject(string _Name) {
        // Only the instance is removed. A cached prefab stays, and the next use of the name
        // instantiates from it.
        CCategorizedAudio ca = null;
        if (m_CategorizedAudios.TryGetValue(_Name, out ca)) {
            GameObject.Destroy(ca.gameObject);
            m_CategorizedAudios.Remove(_Name);
        }
        else
            CDralaviaDebug.LogWarning("CAudioManager.DestroyGameObject(...) no gameobject with given name: " + _Name, LOGTYPE);
    }

    /// <summary>
    /// Removes the cached prefab of the audio with the given name.
    /// </summary>
    /// <param name="_Name">_ name.</param>
    public void DestroyPrefab(string _Name) {
        GameObject prefab = null;
        if (m_AudioPrefabs.TryGetValue(_Name, out prefab)) {
            // Resources.UnloadAsset() does not work on instantiated prefabs, so the
            // reference is just dropped and the GC does the rest when loading the new scene.
            m_AudioPrefabs.Remove(_Name);
        }
        else
            CDralaviaDebug.LogWarning("CAudioManager.DestroyPrefab(...) no prefab-gameobject with given name: " + _Name, LOGTYPE);
    }

    /// <summary>
    /// Runs every frame. First each audio runs its own update, then the ducking multiplier moves in
    /// a straight line between m_DuckingVolume and 1. With the defaults (0.4, fade-out 0.2 s,
    /// fade-in 0.5 s), the multiplier is 0.7 after 0.1 s of ducking and 0.4 after 0.2 s. After
    /// release it is 0.7 at 0.25 s and 1 at 0.5 s. Min and Max keep it in that range. Both start
    /// times begin at float.MinValue, so before any ducking the elapsed time is huge, the
    /// multiplier stays at 1 and no volume update runs.
    /// </summary>
    protected override void OnUpdateManager(float aTimeElapsed) {
        base.OnUpdateManager(aTimeElapsed);

        // Iterating a copy keeps the loop valid if an UpdateAudio call adds to or removes from
        // m_CategorizedAudios.
        CCategorizedAudio[] audios = new CCategorizedAudio[m_CategorizedAudios.Count];
        m_CategorizedAudios.Values.CopyTo(audios, 0);
        foreach (CCategorizedAudio ca in audios) {
            ca.UpdateAudio(aTimeElapsed);
        }

        //update ducking volume multiplier
        List<CCategorizedAudio> toRemove = new List<CCategorizedAudio>();
        // A ducking trigger is finished once its AudioSource is gone or no longer playing.
        // Finished entries are gathered first and removed afterwards, because removing from a List
        // inside its own foreach throws.
        foreach (CCategorizedAudio ca in m_DuckingPrimaryAudios) {
            //if the audio is not playing anymore, remove it from the list of primary ducking creators
            if (ca.AudioSource == null || !ca.AudioSource.isPlaying) {
                toRemove.Add(ca);
                if (ca.AudioSource == null)
                    CDralaviaDebug.LogWarning("Update Ducking: AudioSource null", LOGTYPE);
            }
            else
                continue;
        }

        // The fade-in start is stamped only in the frame the last trigger is removed, so the
        // multiplier climbs back from that moment.
        foreach (CCategorizedAudio ca in toRemove) {
            m_DuckingPrimaryAudios.Remove(ca);
        }
        //if there was one or more sounds removed, ducking fade out has ended, again.
        if (toRemove.Count > 0 && m_DuckingPrimaryAudios.Count == 0)
            m_DuckingFadeInStartTime = Time.time;

        //if there is no primary sound playing
        if (m_DuckingPrimaryAudios.Count == 0) {
            //calculate time until there should be no ducking at all (in seconds)
            float timeFadeInPassed = Time.time - m_DuckingFadeInStartTime;
            //if there is some ducking in effect
            //(second condition is because of float-rounding issues)
            if (timeFadeInPassed <= m_DuckingFadeInTime || m_DuckingCurrentMultiplier != 1f) {
                //calculate new ducking volume multiplier
                m_DuckingCurrentMultiplier = Mathf.Min(1f, m_DuckingVolume + ((1f - m_DuckingVolume) / m_DuckingFadeInTime) * timeFadeInPassed);

                //and update volume of all categorized audios
                foreach (var audio in m_CategorizedAudios.Values) {
                    // Every audio refreshes its volume regardless of category. The multiplier
                    // itself only applies to categories listed in m_DuckingCategories, see
                    // GetCategoryVolume.
                    audio.UpdateVolume();
                }
            }
        }
        else {
            //calculate time until there have to be lesser sound ducking (in seconds)
            float timeFadeOutPassed = Time.time - m_DuckingFadeOutStartTime;
            //if there these peasant sounds are not as quiet as they should be
            if (timeFadeOutPassed <= m_DuckingFadeOutTime || m_DuckingCurrentMultiplier != m_DuckingVolume) {
                //calculate new ducking volume multiplier
                m_DuckingCurrentMultiplier = Mathf.Max(m_DuckingVolume, 1f - ((1f - m_DuckingVolume) / m_DuckingFadeOutTime) * timeFadeOutPassed);

                //and update volume of all categorized audios
                foreach (var audio in m_CategorizedAudios.Values) {
                    audio.UpdateVolume();
                }
            }
        }
    }

    public T AddFilter<T>(string _name) where T : CAudioFilter, new() {
        return AddFilter<T>(_name, null);
    }

    public T AddFilter<T>(string _name, T _instance) where T : CAudioFilter, new() {
        CCategorizedAudio audio = GetCategorizedAudio(_name);
        if (audio != null) {
            return audio.AddFilter<T>(_instance);
        }
        return null;
    }

    public T GetFilter<T>(string _name) where T : CAudioFilter, new() {
        CCategorizedAudio audio = GetCategorizedAudio(_name);
        if (audio != null) {
            return audio.GetFilter<T>();
        }
        return null;
    }

    public void RemoveFilter<T>(string _name) where T : CAudioFilter, new() {
        CCategorizedAudio audio = GetCategorizedAudio(_name);
        if (audio != null)
            audio.RemoveFilter<T>();
    }

    public void SetFilterEnabled<T>(string _name, bool _enabled) where T : CAudioFilter, new() {
        CCategorizedAudio audio = GetCategorizedAudio(_name);
        if (audio != null)
            audio.SetFilterEnabled<T>(_enabled);
    }

    public void SetFilterEnabledAll(string _name, bool _enabled) {
        CCategorizedAudio audio = GetCategorizedAudio(_name);
        if (audio != null)
            audio.SetFilterEnabledAll(_enabled);
    }
}
