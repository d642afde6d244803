/*
 * Exercises three runtime services through their public entry points. Each test first calls
 * FreshEngine, so it starts with no managers, no cached static data and a reset engine host. The
 * static-data test writes a temporary XML file with duplicate ids and names, then reads it under a
 * comma-decimal culture with console output captured. It restores the console, the culture and the
 * file afterwards. The audio and input tests add their manager to the master manager and remove it
 * in finally, so a failed assertion leaves no manager behind for the next test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// Jobs of tk2dRuntime through the framework's own entry points: static data, the audio
// manager, the input manager.
public class RuntimeJobTests
{
    // A clean engine with one manager updater, as CDralaviaMasterManager makes it in the game.
    static void FreshEngine()
    {
        CDralaviaMasterManager master = CDralaviaMasterManager.Instance;
        master.DestroyAllManagers();
        // The static data manager caches its instance for the whole run, as a game makes it once.
        typeof(CStaticDataManager).GetField("m_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        EngineHost.Reset();
        // The updater is made after the reset, so it lives in the fresh scene that the test then
        // uses.
        new GameObject("MasterManagerUpdater").AddComponent<CDralaviaMasterManagerUpdater>();
    }

    [Fact]
    public void StaticData_ReadsByIdAndName_SkipsDuplicates()
    {
        // A GUID in the name keeps this file apart from the file of any other run.
        string path = Path.Combine(Path.GetTempPath(), "rt_globals_" + Guid.NewGuid().ToString("N") + ".xml");
        // Entry four repeats id 1 and entry five repeats the name speed, so two entries must be
        // refused.
        File.WriteAllText(path,
            "<globals>\n" +
            "  <globalvalue id=\"1\" name=\"playTime\" type=\"int\" value=\"120\"/>\n" +
            "  <globalvalue id=\"2\" name=\"speed\" type=\"float\" value=\"2.5\"/>\n" +
            "  <globalvalue id=\"3\" name=\"title\" type=\"string\" value=\"Gems\"/>\n" +
            "  <globalvalue id=\"1\" name=\"other\" type=\"int\" value=\"7\"/>\n" +
            "  <globalvalue id=\"4\" name=\"speed\" type=\"float\" value=\"9\"/>\n" +
            "</globals>\n");
        FreshEngine();
        StringWriter log = new StringWriter();
        TextWriter oldOut = Console.Out, oldError = Console.Error;
        // Both streams go to one writer, so the duplicate warnings are counted wherever they are
        // logged.
        Console.SetOut(log);
        Console.SetError(log);
        // A device whose locale writes a comma for the decimal point reads the same file.
        CultureInfo oldCulture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            CStaticDataManager.Init(new List<string> { path });
            CStaticDataManager data = CStaticDataManager.Instance;
            Assert.Equal(120, data.GetInt("playTime"));
            // Reading 2.5 back exactly under the comma-decimal culture shows the value is parsed
            // without the current culture.
            Assert.Equal(2.5f, data.GetFloat(2));
            Assert.Equal(2, data.GetInt("speed"));
            Assert.Equal("Gems", data.GetString(3));
            // The duplicates are skipped: id 1 keeps its first value, name "speed" its first id.
            Assert.Equal(120, data.GetInt(1));
            // The name other came only with the refused id 1 entry, and id 4 came only with the
            // repeated name, so neither is stored.
            Assert.Throws<KeyNotFoundException>(() => data.GetInt("other"));
            Assert.Throws<KeyNotFoundException>(() => data.GetInt(4));
            // One warning is expected for each refused entry.
            Assert.Equal(2, CountOf(log.ToString(), "already exists"));
        }
        finally
        {
            Console.SetOut(oldOut);
            Console.SetError(oldError);
            CultureInfo.CurrentCulture = oldCulture;
            CGeneralDataManager.Remove();
            File.Delete(path);
        }
    }

    /// <summary>
    /// Counts every start position of part, overlapping ones included, because each search resumes
    /// one character past the last hit.
    /// </summary>
    static int CountOf(string text, string part)
    {
        int n = 0;
        for (int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + 1))
            n++;
        return n;
    }

    [Fact]
    public void AudioManager_PlaysStopsAndKeepsCategories()
    {
        FreshEngine();
        GameObject settings = EngineHost.CreatePrefab("AudioPrefab");
        settings.AddComponent<CAudioManagerSettings>();
        // The settings keep RuntimePrefabPath at Sounds/, so the sound Beep below is looked up at
        // Sounds/Beep.
        EngineHost.RegisterResource("Sounds/AudioPrefab", settings);
        GameObject sound = EngineHost.CreatePrefab("Beep");
        AudioSource source = sound.AddComponent<AudioSource>();
        // A two-second mono clip of 88200 samples at 44100 Hz.
        source.clip = AudioClip.Create("Beep", 44100 * 2, 1, 44100, false, false);
        source.volume = 0.8f;
        sound.AddComponent<CCategorizedAudio>().m_AudioCategory = AudioCategory.SoundEffects;
        EngineHost.RegisterResource("Sounds/Beep", sound);
        new GameObject("AudioListenerGameObject").AddComponent<AudioListener>();

        CAudioManager audio = CDralaviaMasterManager.Instance.AddManager<CAudioManager>("AudioManager");
        try
        {
            // The scene's global listener stays the only one, so switching it off silences the game.
            audio.DeactivateGlobalAudioListener();
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType(typeof(AudioListener)), l => ((Behaviour)l).enabled);

            Assert.True(audio.Play("Beep"));
            Assert.True(audio.IsPlaying("Beep"));
            AudioSource playing = audio.GetCategorizedAudio("Beep").AudioSource;

            audio.SetCategoryVolume(AudioCategory.SoundEffects, 0.5f);
            audio.SetCategoryMute(AudioCategory.SoundEffects, true);
            // The source's own 0.8 times the category's 0.5 gives 0.4.
            Assert.Equal(0.4f, playing.volume, 4);
            Assert.True(playing.mute);
            Assert.False(audio.GetCategoryMute(AudioCategory.Music));

            audio.Stop("Beep");
            Assert.False(audio.IsPlaying("Beep"));
            Assert.False(playing.isPlaying);

            // Serialize then DeSerialize must bring back the 0.5 volume and the mute set before
            // it, overwriting the later changes. Music must stay at 1, and exactly the bytes
            // written must be read back.
            MemoryStream ms = new MemoryStream();
            audio.Serialize(ms);
            audio.SetCategoryVolume(AudioCategory.SoundEffects, 1f);
            audio.SetCategoryMute(AudioCategory.SoundEffects, false);
            ms.Position = 0;
            audio.DeSerialize(ms);
            Assert.Equal(0.5f, audio.GetCategoryVolume(AudioCategory.SoundEffects));
            Assert.True(audio.GetCategoryMute(AudioCategory.SoundEffects));
            Assert.Equal(1f, audio.GetCategoryVolume(AudioCategory.Music));
            Assert.Equal(ms.Length, ms.Position);

            // An unknown sound name returns false rather than throwing.
            Assert.False(audio.Play("NoSuchSound"));
        }
        finally
        {
            CDralaviaMasterManager.Instance.RemoveManager("AudioManager");
        }
    }

    [Fact]
    public void InputManager_Fire1FlagsAndTypedText()
    {
        FreshEngine();
        CInputManager input = CDralaviaMasterManager.Instance.AddManager<CInputManager>("InputManager");
        try
        {
            // On the first step with the button down, the input is pressed this frame and held,
            // but not released.
            EngineHost.SetMouseButton(0, true);
            EngineHost.Step();
            Assert.True(input.InputClickDown);
            Assert.True(input.InputClick);
            Assert.False(input.InputClickUp);

            // A second held step clears the press flag but keeps the hold.
            EngineHost.Step();
            Assert.False(input.InputClickDown);
            Assert.True(input.InputClick);

            EngineHost.SetMouseButton(0, false);
            EngineHost.Step();
            Assert.True(input.InputClickUp);
            Assert.False(input.InputClick);

            // Two backspaces cut Name to Na, xy is appended and the line break adds nothing,
            // giving Naxy.
            input.StartTextFieldModification("Name");
            EngineHost.TypeText("\b\bxy\r\n");
            EngineHost.Step();
            Assert.Equal("Naxy", input.KeyboardText);
        }
        finally
        {
            CDralaviaMasterManager.Instance.RemoveManager("InputManager");
        }
    }
}
