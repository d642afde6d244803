/*
 * Boots the host with Boot and Run, opens the options form with a right click or Ctrl+O, and sets
 * its controls directly to check what reaches the managers, the screen and settings.ini. The form
 * is found by reflection in the option manager's private dialog field, and controls are found by
 * name. Handlers that WinForms raises only on user input are called by hand. Some changes apply at
 * once; others apply only after accept is clicked and the host has stepped once. Dispose disposes
 * every open form, so no dialog lives on into the next test.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GemsMatch3Host;
using UnityEngine;
using Xunit;
using static Game.Tests.Start.Play;

namespace Game.Tests.Dialog
{
    /// <summary>The options dialog and settings.ini from the host's start.</summary>
    public class DialogTests : IDisposable
    {
        static CM3OptionForm Options
        {
            // The field holds the open form; it is null before the first opening and again after
            // accept closes the form.
            get { return (CM3OptionForm)typeof(CM3OptionManager).GetField("dialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CM3OptionManager.Instance); }
        }

        /// <summary>
        /// Controls are found by Name in the form's top-level collection, and a wrong name gives
        /// null.
        /// </summary>
        static T Ctl<T>(string name) where T : Control { return (T)Options.Controls[name]; }

        static void Handler(string name)
        {
            // Setting TrackBar.Value in code does not raise Scroll, so the handler is called by
            // hand with a null sender.
            typeof(CM3OptionForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Options, new object[] { null, EventArgs.Empty });
        }

        static CAudioManager Audio { get { return CAudioManager.Instance; } }

        /// <summary>A start with this settings.ini in the working directory.</summary>
        static void BootWithIni(string ini)
        {
            // The first boot creates settings.ini. Overwriting the file and booting again with
            // saves kept makes the start read these lines, and the seed makes the random choices
            // of that boot repeatable.
            Boot();
            File.WriteAllText("settings.ini", "[Settings]\r\n" + ini);
            UnityEngine.Random.seed = 7;
            Boot(keepSaves: true);
        }

        static string Sprite(string path) { return Obj(path).GetComponent<SpriteRenderer>().sprite.name; }

        public void Dispose()
        {
            // ToArray comes first because disposing a form removes it from OpenForms while the
            // loop runs.
            foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray()) f.Dispose();
        }

        [Fact]
        public void RightClickOrCtrlOShowsOneDialogWithTheValuesInForce()
        {
            // The start picks a random background before the ini is read: the same seed picks the
            // same one, so the ini names the other.
            UnityEngine.Random.seed = 7;
            Boot();
            // Picks whichever of the two backgrounds the seeded start did not pick, so a change of
            // background can only come from the ini.
            string other = CM3FinishManager.Instance.Background.CurrentItem.name == "Nachthimmel" ? "Sonnenaufgang" : "Nachthimmel";
            BootWithIni("Logo=BG_GIS_CHEM\r\nMusicmute=True\r\nSfxvolume=0.4\r\nplaytime=90\r\nlastBackground=" + other + "\r\n");
            Assert.Null(Options);
            // A right click opens the form; Ctrl+O afterwards keeps the same single form.
            Run("rclick -7 -5");
            CM3OptionForm form = Options;
            Assert.True(form.Visible);
            Assert.Same(form, System.Windows.Forms.Application.OpenForms.Cast<Form>().Single());
            Run("key ctrl+O");
            Assert.Same(form, Options);

            // The ini values show in the controls: Musicmute=True unchecks the music box,
            // Sfxvolume 0.4 puts the slider at 40, the music volume missing from the ini leaves
            // 100, and Logo=BG_GIS_CHEM shows the logo2 image, compared by one pixel.
            Assert.Equal(90, Ctl<ComboBox>("playTimeComboBox").SelectedItem);
            Assert.False(Ctl<CheckBox>("musicCheckBox").Checked);
            Assert.True(Ctl<CheckBox>("sfxCheckBox").Checked);
            Assert.Equal(40, Ctl<TrackBar>("sfxTrackbar").Value);
            Assert.Equal(100, Ctl<TrackBar>("mscTrackBar").Value);
            Assert.Equal(other, ((Texture2D)Ctl<ComboBox>("backgroundComboBox").SelectedItem).name);
            Assert.Equal(GemsMatch3.Properties.Resources.logo2.GetPixel(1, 1), ((Bitmap)Ctl<PictureBox>("logo").Image).GetPixel(1, 1));
        }

        [Fact]
        public void SlidersAndMuteBoxesApplyAtOnce()
        {
            Boot();
            Run("key ctrl+O");
            Ctl<TrackBar>("mscTrackBar").Value = 30;
            // Slider value 30 becomes category volume 0.3, and the playing music takes it at once.
            Handler("mscTrackBar_Scroll");
            Assert.Equal(0.3f, Audio.GetCategoryVolume(AudioCategory.Music));
            Assert.Equal(0.3f, Audio.GetCategorizedAudio("msc_m3_jeweled").AudioSource.volume, 4);

            // The Checked setter raises CheckedChanged by itself, so no handler call is needed;
            // unchecking the box mutes the category.
            Ctl<CheckBox>("musicCheckBox").Checked = false;
            Assert.True(Audio.GetCategoryMute(AudioCategory.Music));
            Assert.True(Audio.GetCategorizedAudio("msc_m3_jeweled").AudioSource.mute);
        }

        [Fact]
        public void ImportedPngsAppearInTheListAndDuplicateNamesAreSkipped()
        {
            Boot();
            Run("key ctrl+O");
            foreach (string name in new[] { "Wald", "Nachthimmel" })
                using (Bitmap b = new Bitmap(16, 8)) b.Save(name + ".png", System.Drawing.Imaging.ImageFormat.Png);

            // Nachthimmel already exists, so its PNG is skipped: the listed Nachthimmel is not the
            // 16-pixel import, while Wald is. RefreshData refills the combo box with the new list.
            CM3FinishManager.Instance.Background.LoadPNGsAsBackgrounds(new[] { Path.GetFullPath("Wald.png"), Path.GetFullPath("Nachthimmel.png") });
            Options.RefreshData();
            Texture2D[] items = Ctl<ComboBox>("backgroundComboBox").Items.Cast<Texture2D>().ToArray();
            Assert.Equal(new[] { "Nachthimmel", "Sonnenaufgang", "Wald" }, items.Select(t => t.name));
            Assert.Equal(16, items[2].width);
            Assert.NotEqual(16, items[0].width);
        }

        [Fact]
        public void AcceptAppliesRestartsClosesAndWritesTheIni()
        {
            Boot();
            Run("ui Close", "wait 2");
            UnityEngine.Screen.fullScreen = true;
            Run("key ctrl+O");
            // Opening the dialog leaves full screen, and accepting it restores full screen.
            Assert.False(UnityEngine.Screen.fullScreen);
            CM3OptionForm form = Options;
            ComboBox backgrounds = Ctl<ComboBox>("backgroundComboBox");
            backgrounds.SelectedItem = backgrounds.Items.Cast<Texture2D>().First(t => t != CM3FinishManager.Instance.Background.CurrentItem);
            Ctl<ComboBox>("playTimeComboBox").SelectedItem = 60;
            Ctl<CheckBox>("speechCheckBox").Checked = false;
            Ctl<TrackBar>("sfxTrackbar").Value = 53;

            Ctl<Button>("accept").PerformClick();
            // One host step lets the accept take effect: the form is disposed and the field is
            // cleared.
            Host.Step();
            Assert.True(form.IsDisposed);
            Assert.Null(Options);
            Assert.True(UnityEngine.Screen.fullScreen);
            Assert.Same(backgrounds.SelectedItem, CM3FinishManager.Instance.Background.CurrentItem);
            Assert.Equal(60, CM3GameProgressManager.Instance.TimeLeft);
            Assert.Equal(0.53f, Audio.GetCategoryVolume(AudioCategory.SoundEffects));
            string[] ini = File.ReadAllLines("settings.ini");
            // Keys are written in upper case. Subset checks that each expected line is among the
            // lines written, whatever else the file holds: slider 53 becomes 0.53, and the
            // unchanged logo is written as BG_MELVINIX.
            Assert.Subset(ini.ToHashSet(), new[] { "[SETTINGS]", "LOGO=BG_MELVINIX", "PLAYTIME=60", "SPEECHMUTE=True", "MUSICMUTE=False",
                "SFXVOLUME=0.53", "LASTBACKGROUND=" + ((Texture2D)backgrounds.SelectedItem).name }.ToHashSet());
            Run("key ctrl+O");
            Assert.Equal(53, Ctl<TrackBar>("sfxTrackbar").Value);
        }

        [Fact]
        public void QuitButtonQuitsTheProgram()
        {
            Boot();
            Run("key ctrl+O");
            Ctl<Button>("quitButton").PerformClick();
            // The quit request is made only at the next host step.
            Assert.False(EngineHost.QuitRequested);
            Host.Step();
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void IniIsCreatedAndReadAtStartWithTheOldLogoName()
        {
            Boot();
            Assert.True(File.Exists("settings.ini"));
            // A default start shows the logo sprite; Logo=BG_ZENTEVIO later selects logo_01
            // instead.
            Assert.Equal("logo", Sprite("ScenePrefab/Background/Logo"));
            Run("key ctrl+O");
            Ctl<ComboBox>("playTimeComboBox").SelectedItem = 150;
            Ctl<CheckBox>("sfxCheckBox").Checked = false;
            Ctl<TrackBar>("mscTrackBar").Value = 20;
            string background = CM3FinishManager.Instance.Background.CurrentItem.name;
            Ctl<Button>("accept").PerformClick();
            Host.Step();

            // Booting again with saves kept reads the ini that accept wrote: play time 150,
            // effects muted, music unmuted at 0.2, and the same background.
            Boot(keepSaves: true);
            Assert.Equal(150, CM3Globals.playTime);
            Assert.True(Audio.GetCategoryMute(AudioCategory.SoundEffects));
            Assert.False(Audio.GetCategoryMute(AudioCategory.Music));
            Assert.Equal(0.2f, Audio.GetCategoryVolume(AudioCategory.Music));
            Assert.Equal(background, CM3FinishManager.Instance.Background.CurrentItem.name);

            BootWithIni("Logo=BG_ZENTEVIO\r\n");
            Assert.Equal("logo_01", Sprite("ScenePrefab/Background/Logo"));
        }
    }
}
