/*
 * Drives CAudioManager through whole audio jobs and checks the results step by step. The
 * constructor resets the engine, adds the updater that ticks the managers, and registers the
 * settings prefab and three sound prefabs as resources before it adds the manager. Dispose removes
 * the manager again. Each test moves time forward with Steps, where 16 steps make 0.25 s, and
 * reads a sound's live instance through Source. Most volumes checked below are the prefab volume
 * 0.8 scaled by a fade fraction, a ducking factor or a category setting.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The audio framework's jobs through CAudioManager's public calls, on sound prefabs set up
// as the game has them (Resources "Sounds/<name>", Sounds/AudioPrefab with the settings). The clock
// runs at 64 frames per second, so that 1/64 s steps add up exactly.
public class AudioJobTests : IDisposable
{
    /// <summary>
    /// The manager under test; xUnit builds a new test object for each test, so the constructor
    /// adds it again each time.
    /// </summary>
    readonly CAudioManager audio;

    public AudioJobTests()
    {
        CDralaviaMasterManager master = CDralaviaMasterManager.Instance;
        EngineHost.Reset();
        new GameObject("MasterManagerUpdater").AddComponent<CDralaviaMasterManagerUpdater>();
        Application.targetFrameRate = 64;
        EngineHost.Step();  // the managers' timer (CUtils.UpdateTimer) meets the reset clock
        // The settings give the manager its resource paths: "Sounds/" for sound prefabs and
        // "Sounds/Random/" for random containers, the paths used by Sound and by the variant test.
        GameObject settings = EngineHost.CreatePrefab("AudioPrefab");
        CAudioManagerSettings s = settings.AddComponent<CAudioManagerSettings>();
        s.RuntimePrefabPath = "Sounds/";
        s.RuntimeRandomContainerPath = "Sounds/Random/";
        EngineHost.RegisterResource("Sounds/AudioPrefab", settings);
        // One sound per category, so the mute and clear tests can tell them apart: Music 2 s, Beep
        // 0.5 s, Shout 1 s.
        Sound("Music", AudioCategory.Music, 2f, "music");
        Sound("Beep", AudioCategory.SoundEffects, 0.5f, "beep");
        Sound("Shout", AudioCategory.Speech, 1f, "shout");
        audio = master.AddManager<CAudioManager>("AudioManager");
    }

    public void Dispose()
    {
        // Undoes the constructor's AddManager, so the next test's constructor can add the manager
        // again.
        CDralaviaMasterManager.Instance.RemoveManager("AudioManager");
    }

    // A sound prefab: AudioSource at volume 0.8 on a clip of the given length, CCategorizedAudio.
    static void Sound(string name, AudioCategory category, float seconds, string clip)
    {
        GameObject prefab = EngineHost.CreatePrefab(name);
        AudioSource source = prefab.AddComponent<AudioSource>();
        // At 1000 samples per second the sample count sets the length: 0.5 s becomes 500 samples
        // and 2 s becomes 2000.
        source.clip = AudioClip.Create(clip, (int)(seconds * 1000), 1, 1000, false, false);
        source.volume = 0.8f;
        prefab.AddComponent<CCategorizedAudio>().m_AudioCategory = category;
        EngineHost.RegisterResource("Sounds/" + name, prefab);
    }

    static void Steps(int n)
    {
        // Each step is one frame of 1/64 s, so n = 32 makes half a second.
        for (int i = 0; i < n; i++) EngineHost.Step();
    }

    AudioSource Source(string name)
    {
        // Looks the instance up at the time of the call, so a reference held from earlier and a
        // new lookup can differ once an instance has been destroyed.
        return audio.GetCategorizedAudio(name).AudioSource;
    }

    // Unity's animation events call these private methods by name, as this does.
    static void Event(MonoBehaviour target, string method, object arg)
    {
        // GetMethod returns null for a misspelt name, and Invoke then throws a
        // NullReferenceException; the one argument goes in as the event's only parameter.
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { arg });
    }

    [Fact]
    public void Fades_RunOnUnscaledTime_AndFadeOutAndDestroyDropsInstanceOrPrefab()
    {
        // At time scale 0.5 a fade on scaled time would read 0.1 after 16 steps. The check for 0.2
        // shows unscaled time: 0.25 s of a 1 s fade is a quarter of 0.8.
        Time.timeScale = 0.5f;
        Assert.True(audio.PlayAndFadeIn("Music", PlayType.Loop, 1f));
        Steps(16);
        Assert.Equal(0.2f, Source("Music").volume, 4);
        // The 64 steps in all make the full second, so the volume reaches the prefab's 0.8 and the
        // fade is over.
        Steps(48);
        Assert.Equal(0.8f, Source("Music").volume, 4);
        Assert.False(audio.GetCategorizedAudio("Music").IsFading());
        audio.Fade("Music", 0.5f, FadeType.OUT);
        // Half of the 0.5 s fade-out leaves 0.4; the next 16 steps end it and the sound stops.
        Steps(16);
        Assert.Equal(0.4f, Source("Music").volume, 4);
        Steps(16);
        Assert.False(audio.IsPlaying("Music"));

        // The instance goes once silent; the cached prefab stays (a newly registered one is not
        // loaded) and the instance made again from it is set up like the first one.
        audio.SetCategoryVolume(AudioCategory.Music, 0.5f);
        // Category volume 0.5 times the prefab's 0.8 gives the 0.4 checked on the remade instance,
        // which also keeps the mute.
        audio.SetCategoryMute(AudioCategory.Music, true);
        audio.Play("Music", PlayType.Loop);
        GameObject first = audio.GetCategorizedAudio("Music").gameObject;
        // Registers a second Music prefab with the clip music2 under the same resource path, to
        // show which calls load from resources again.
        Sound("Music", AudioCategory.Music, 2f, "music2");
        audio.FadeOutAndDestroyGameObject("Music", 0.25f);
        // The 16 steps are the 0.25 s fade. Comparing with null uses Unity's overloaded operator,
        // which reports a destroyed object as null.
        Steps(16);
        Assert.True(first == null);
        AudioSource again = Source("Music");
        Assert.Equal("music", again.clip.name);
        Assert.False(again.playOnAwake);
        Assert.Equal(0.4f, again.volume, 4);
        Assert.True(again.mute);

        audio.Play("Music", PlayType.Loop);
        // This call also drops the cached prefab, so the next lookup loads the newly registered
        // music2.
        audio.FadeOutAndDestroyGameObjectAndPrefab("Music", 0.25f);
        Steps(16);
        Assert.True(again == null);
        Assert.Equal("music2", Source("Music").clip.name);
    }

    [Fact]
    public void DelayedPlay_StartsWhenTheDelayRunsOut()
    {
        // The call returns true at once although nothing sounds yet; the 0.5 s delay is 32 steps
        // of 1/64 s.
        Assert.True(audio.Play("Beep", PlayType.Once, 0.5f));
        Steps(31);
        Assert.False(audio.IsPlaying("Beep"));
        Steps(1);  // 32 steps of 1/64 s: the delay lands on exactly 0
        Assert.True(audio.IsPlaying("Beep"));
    }

    [Fact]
    public void Ducking_LowersMusicWhileTheSoundPlays_AndPlayWithActionCallsBackOnce()
    {
        audio.Play("Music", PlayType.Loop);
        Assert.True(audio.Play("Beep", PlayType.Once, true));
        Steps(16);
        // While the ducking Beep plays, the music drops to 0.4 of its 0.8, which is 0.32; the Beep
        // itself stays at 0.8.
        Assert.Equal(0.8f * 0.4f, Source("Music").volume, 4);
        Assert.Equal(0.8f, Source("Beep").volume, 4);
        Steps(56);  // the Beep ends at 0.5 s, the music is back 0.5 s later
        Assert.Equal(0.8f, Source("Music").volume, 4);

        int calls = 0;
        object[] args = { "done" }, got = null;
        // The callback must receive the very array that was passed in, as Assert.Same checks.
        Assert.True(audio.PlayWithAction("Beep", delegate(object[] p) { calls++; got = p; }, args));
        // The Beep lasts 0.5 s, or 32 steps: after 31 steps nothing has been called, and by step
        // 41 exactly one call has come.
        Steps(31);
        Assert.Equal(0, calls);
        Steps(10);
        Assert.Equal(1, calls);
        Assert.Same(args, got);
    }

    [Fact]
    public void PlayVariant_PlaysOneVariantWithTypeAndDelay_StopVariantStopsIt()
    {
        Sound("Step_01", AudioCategory.SoundEffects, 0.5f, "step1");
        Sound("Step_02", AudioCategory.SoundEffects, 0.5f, "step2");
        GameObject container = EngineHost.CreatePrefab("Step");
        container.AddComponent<CRandomAudio>().m_Variants = new string[] { "Step_01", "Step_02" };
        // The container is registered under the random-container path from the settings; its
        // variants are ordinary sound prefabs.
        EngineHost.RegisterResource("Sounds/Random/Step", container);

        // Looped with a 0.25 s delay: nothing plays after 15 steps, and one variant plays after
        // 16.
        Assert.True(audio.PlayVariant("Step", PlayType.Loop, 0.25f));
        Steps(15);
        Assert.False(audio.IsPlaying("Step_01") || audio.IsPlaying("Step_02"));
        Steps(1);
        // XOR, so exactly one of the two variants was chosen.
        Assert.True(audio.IsPlaying("Step_01") ^ audio.IsPlaying("Step_02"));
        string played = audio.IsPlaying("Step_01") ? "Step_01" : "Step_02";
        // 56 steps make 0.875 s, which is 0.625 s after the start and past the 0.5 s clip, so only
        // the loop keeps it playing.
        Steps(40);
        Assert.True(audio.IsPlaying(played));  // looped past its 0.5 s clip
        audio.StopVariant("Step");
        Assert.False(audio.IsPlaying(played));

        // variants not kept leave the list while StopVariant runs over it; a pattern finds the loaded ones
        audio.Play("Beep", PlayType.Once);
        foreach (string variant in new[] { "Step_01", "Step_02" })
        {
            audio.Play(variant, PlayType.Loop);
            audio.GetCategorizedAudio(variant).m_KeepGameObject = false;
        }
        // The pattern matches both variant instances but not Beep; sorting by clip name (step1,
        // step2) keeps the list order out of the comparison.
        Assert.Equal(new[] { audio.GetCategorizedAudio("Step_01"), audio.GetCategorizedAudio("Step_02") },
            audio.GetByMatchingNameRegularExpression("^Step_0[0-9]$").OrderBy(a => a.AudioSource.clip.name));
        audio.StopVariant("Step");
        Assert.False(audio.IsPlaying("Step_01") || audio.IsPlaying("Step_02"));
    }

    [Fact]
    public void Filters_SweepAndRampOnTheSound_ThroughTheManager()
    {
        audio.Play("Music", PlayType.Loop);
        GameObject go = audio.GetCategorizedAudio("Music").gameObject;
        CAudioLowPassFilter low = audio.AddFilter<CAudioLowPassFilter>("Music");
        // AddFilter leaves the Unity filter component disabled until StartFilter is called.
        Assert.False(go.GetComponent<AudioLowPassFilter>().enabled);
        low.InitFilter(1500f);
        low.InitBouncingFrequency(1000f, 2000f, 1000f);
        low.Duration = 0.5f;
        low.FrequencyAfterBouncing = 5000f;
        low.DisableFilterAtEnd = true;
        low.StartFilter();
        CAudioHighPassFilter high = audio.AddFilter<CAudioHighPassFilter>("Music");
        high.InitFilter(1500f);
        high.InitBouncingFrequency(1000f, 2000f, 1000f);
        high.Duration = 0.25f;
        high.SoftEnd = true;
        high.FrequencyAfterBouncing = 1200f;
        high.DisableFilterAtEnd = true;
        high.StartFilter();
        CAudioEchoFilter echo = audio.AddFilter<CAudioEchoFilter>("Music");
        echo.InitFilter(0.8f, 0.5f, 0.25f);
        echo.DisableFilterAtEnd = true;
        echo.StartFilter();
        CAudioDistortionFilter distortion = audio.AddFilter<CAudioDistortionFilter>("Music");
        distortion.InitFilter(0.8f, 0.5f);
        distortion.DisableFilterAtEnd = true;
        distortion.StartFilter();

        // After 0.25 s both cutoffs read 1250, and the echo wet mix and the distortion level have
        // fallen from 0.8 to 0.4.
        Steps(16);
        Assert.Equal(1250f, go.GetComponent<AudioLowPassFilter>().cutoffFrequency, 2);
        Assert.Equal(1250f, go.GetComponent<AudioHighPassFilter>().cutoffFrequency, 2);
        Assert.Equal(0.4f, go.GetComponent<AudioEchoFilter>().wetMix, 4);
        Assert.Equal(0.4f, go.GetComponent<AudioDistortionFilter>().distortionLevel, 4);
        Steps(16);  // 0.5 s: the low-pass and the distortion end, the high-pass has glided to 1200
        Assert.Equal(5000f, low.CurrentCutoffFrequency);
        Assert.False(go.GetComponent<AudioLowPassFilter>().enabled);
        Assert.Equal(1200f, high.CurrentCutoffFrequency);
        Assert.False(go.GetComponent<AudioHighPassFilter>().enabled);
        Assert.Equal(0f, distortion.DistortionLevel);
        Assert.False(go.GetComponent<AudioDistortionFilter>().enabled);
        // The echo is still on at 0.5 s and has ended by 0.75 s.
        Assert.True(go.GetComponent<AudioEchoFilter>().enabled);
        Steps(16);
        Assert.Equal(0f, echo.WetMix);
        Assert.False(go.GetComponent<AudioEchoFilter>().enabled);

        // GetFilter returns the component that AddFilter created, and SetFilterEnabled turns the
        // Unity filter back on after its end switched it off.
        Assert.Same(echo, audio.GetFilter<CAudioEchoFilter>("Music"));
        audio.SetFilterEnabled<CAudioEchoFilter>("Music", true);
        Assert.True(go.GetComponent<AudioEchoFilter>().enabled);
        audio.RemoveFilter<CAudioLowPassFilter>("Music");
        // One step lets the removal take effect before the component is checked.
        Steps(1);
        Assert.Null(audio.GetFilter<CAudioLowPassFilter>("Music"));
        Assert.True(go.GetComponent<AudioLowPassFilter>() == null);
    }

    [Fact]
    public void AnimationEventsAndAudioControl_PlayStopFadeAndCrossFade()
    {
        GameObject actor = new GameObject("Actor");
        CDralaviaAnimationDefaultEvents events = actor.AddComponent<CDralaviaAnimationDefaultEvents>();
        // Sets the fade to 0.25 s, or 16 steps, so after 8 steps a fade is halfway, at 0.4 of 0.8.
        Event(events, "AudioManager_SetFadeDuration", 0.25f);
        Event(events, "AudioManager_PlayLoopedAndPrepareSoundForCrossFade", "Music");
        Steps(8);
        Assert.Equal(0.4f, Source("Music").volume, 4);
        Steps(8);
        // Cross fade: Shout fades in while Music fades out, both at 0.4 halfway; after the full 16
        // steps Music has stopped and Shout is at 0.8.
        Event(events, "AudioManager_PlayAndPrepareSoundForCrossFade", "Shout");
        Steps(8);
        Assert.Equal(0.4f, Source("Music").volume, 4);
        Assert.Equal(0.4f, Source("Shout").volume, 4);
        Steps(8);
        Assert.False(audio.IsPlaying("Music"));
        Assert.Equal(0.8f, Source("Shout").volume, 4);
        Event(events, "AudioManager_FadeOut", "Shout");
        Steps(16);
        Assert.False(audio.IsPlaying("Shout"));
        Event(events, "AudioManager_PlaySound", "Beep");
        Assert.True(audio.IsPlaying("Beep"));
        Event(events, "AudioManager_StopSound", "Beep");
        Assert.False(audio.IsPlaying("Beep"));

        CAudioControl control = actor.AddComponent<CAudioControl>();
        // CAudioControl plays through the same manager: the loop call makes the source loop and
        // the once call does not.
        control.PlayAudioLoop("Beep");
        Assert.True(Source("Beep").isPlaying && Source("Beep").loop);
        control.StopAudio("Beep", PlayType.Loop);
        Assert.False(audio.IsPlaying("Beep"));
        control.PlayAudioOnce("Beep");
        Assert.True(Source("Beep").isPlaying && !Source("Beep").loop);
    }

    [Fact]
    public void StopAllClearAndMute_ActOnCategories()
    {
        audio.Play("Music", PlayType.Loop);
        audio.Play("Beep");
        audio.Play("Shout");
        // Toggling mutes only the Music category; muting all and then unmuting all clears every
        // mute, the toggled one included.
        audio.ToggleCategoryMute(AudioCategory.Music);
        Assert.True(Source("Music").mute);
        Assert.False(Source("Beep").mute);
        audio.SetMuteAllCategories(true);
        Assert.True(Source("Beep").mute && Source("Shout").mute);
        audio.SetMuteAllCategories(false);
        Assert.False(Source("Music").mute || Source("Beep").mute || Source("Shout").mute);

        CCategorizedAudio music = audio.GetCategorizedAudio("Music");
        // StopAll stops every sound but keeps the instances, so the same CCategorizedAudio comes
        // back afterwards.
        audio.StopAll();
        Steps(1);
        Assert.False(audio.IsPlaying("Music") || audio.IsPlaying("Beep") || audio.IsPlaying("Shout"));
        Assert.Same(music, audio.GetCategorizedAudio("Music"));

        audio.Play("Music", PlayType.Loop);
        audio.Play("Beep");
        GameObject beep = audio.GetCategorizedAudio("Beep").gameObject;
        // Clearing a category destroys only its own instances, here the Beep, and Music keeps
        // playing; StopAndClearAll then destroys the held Music instance too.
        audio.StopAndClearCategory(AudioCategory.SoundEffects);
        Steps(1);
        Assert.True(beep == null);
        Assert.True(audio.IsPlaying("Music"));
        audio.StopAndClearAll();
        Steps(1);
        Assert.True(music == null);
    }
}
