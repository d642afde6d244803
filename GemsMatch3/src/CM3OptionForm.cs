/*
 * Options dialog that reads game settings into its controls and writes them back. The constructor
 * loads play time and each audio category's mute and volume, while the background list stays empty
 * until RefreshData copies the finish manager's background textures into it. The checkbox and
 * trackbar handlers apply audio changes at once, while the dialog is still open. Accept writes
 * every setting again, applies preFullscreen to the screen, resets the game and sets the option
 * manager's disposeDialog flag.
 */
using System.Windows.Forms;
using UnityEngine;

// ReSharper disable once CheckNamespace
public partial class CM3OptionForm : Form
{
    /// <summary>
    /// Applied to the Unity screen on accept; nothing in this class assigns it, so the caller sets
    /// it before that.
    /// </summary>
    public bool preFullscreen;

    public CM3OptionForm()
    {
        InitializeComponent();
        this.playTimeComboBox.Items.Clear();
        // SelectedItem matches by Equals against these boxed ints, so a playTime not in this list
        // leaves nothing selected, and accept then keeps the old value.
        this.playTimeComboBox.Items.AddRange(new object[] { 30, 60, 90, 120, 150, 180 });
        this.playTimeComboBox.SelectedItem = CM3Globals.playTime;
        // A checkbox shows the inverse of the mute flag. Setting Checked away from the designer
        // default fires CheckedChanged, which writes the same mute state back.
        this.musicCheckBox.Checked = !CAudioManager.Instance.GetCategoryMute(AudioCategory.Music);
        this.sfxCheckBox.Checked = !CAudioManager.Instance.GetCategoryMute(AudioCategory.SoundEffects);
        this.speechCheckBox.Checked = !CAudioManager.Instance.GetCategoryMute(AudioCategory.Speech);
        // Category volumes run from 0 to 1 and the trackbars from 0 to 100. Rounding keeps a volume
        // that a trackbar set, such as 0.53, at 53. A stored volume outside 0 to 1 makes the Value
        // setter throw.
        this.sfxTrackbar.Value = Mathf.RoundToInt(CAudioManager.Instance.GetCategoryVolume(AudioCategory.SoundEffects) * 100);
        this.mscTrackBar.Value = Mathf.RoundToInt(CAudioManager.Instance.GetCategoryVolume(AudioCategory.Music) * 100);
        this.speechTrackBar.Value = Mathf.RoundToInt(CAudioManager.Instance.GetCategoryVolume(AudioCategory.Speech) * 100);
    }

    public void RefreshData()
    {
        var img = CM3FinishManager.Instance.Background.Items;
        this.backgroundComboBox.Items.Clear();
        this.backgroundComboBox.Items.AddRange(img.ToArray());
        // The current texture is found by object equality. DisplayMember "name" shows each
        // texture's name.
        this.backgroundComboBox.SelectedItem = CM3FinishManager.Instance.Background.CurrentItem;
        this.backgroundComboBox.DisplayMember = "name";
    }

    private void accept_Click(object sender, System.EventArgs e)
    {
        // The list holds only textures from RefreshData, so the cast holds; with no selection the
        // background stays as it is.
        if (this.backgroundComboBox.SelectedItem != null)
            CM3FinishManager.Instance.Background.ChangeBackground((Texture2D)this.backgroundComboBox.SelectedItem);

        if (this.playTimeComboBox.SelectedItem != null)
            CM3Globals.playTime = (int)this.playTimeComboBox.SelectedItem;

        // This repeats what the live handlers already applied, so accept stores the final state of
        // every control before the game is reset.
        CAudioManager.Instance.SetCategoryMute(AudioCategory.Music, !musicCheckBox.Checked);
        CAudioManager.Instance.SetCategoryMute(AudioCategory.SoundEffects, !sfxCheckBox.Checked);
        CAudioManager.Instance.SetCategoryMute(AudioCategory.Speech, !speechCheckBox.Checked);
        CAudioManager.Instance.SetCategoryVolume(AudioCategory.Music, mscTrackBar.Value / 100f);
        CAudioManager.Instance.SetCategoryVolume(AudioCategory.SoundEffects, sfxTrackbar.Value / 100f);
        CAudioManager.Instance.SetCategoryVolume(AudioCategory.Speech, speechTrackBar.Value / 100f);
        UnityEngine.Screen.fullScreen = this.preFullscreen;
        CM3GameController.Instance.ResetGame();
        CM3OptionManager.Instance.disposeDialog = true;
    }

    private void searchBackgrounds_Click(object sender, System.EventArgs e)
    {
        OpenFileDialog ofd = new OpenFileDialog();
        ofd.Filter = "Image Files (*.png) | *.png";
        ofd.Multiselect = true;
        ofd.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
        // Cancel changes nothing. On OK, each chosen PNG is loaded and the list is rebuilt, with
        // the current background selected again.
        if (ofd.ShowDialog(this).Equals(DialogResult.OK))
        {
            CM3FinishManager.Instance.Background.LoadPNGsAsBackgrounds(ofd.FileNames);
            this.RefreshData();
        }
        ofd.Dispose();
    }

    private void quitButton_Click(object sender, System.EventArgs e)
    {
        UnityEngine.Application.Quit();
        // Sets the same flag as accept, but no settings are written.
        CM3OptionManager.Instance.disposeDialog = true;
    }

    public void setLogo(Logo l)
    {
        // Any other Logo value leaves the current image, which the designer sets to logo1.
        switch (l)
        {
            case Logo.BG_MELVINIX:
                this.logo.Image = GemsMatch3.Properties.Resources.logo1;
                break;
            case Logo.BG_GIS_CHEM:
                this.logo.Image = GemsMatch3.Properties.Resources.logo2;
                break;
        }
    }

    private void mscTrackBar_Scroll(object sender, System.EventArgs e)
    {
        // Maps 0 to 100 onto a volume of 0 to 1, for example 53 gives 0.53. Scroll fires only when
        // the user moves the trackbar, not when the constructor sets Value.
        CAudioManager.Instance.SetCategoryVolume(AudioCategory.Music, mscTrackBar.Value / 100f);
    }

    private void sfxTrackbar_Scroll(object sender, System.EventArgs e)
    {
        CAudioManager.Instance.SetCategoryVolume(AudioCategory.SoundEffects, sfxTrackbar.Value / 100f);
    }

    private void speechTrackBar_Scroll(object sender, System.EventArgs e)
    {
        CAudioManager.Instance.SetCategoryVolume(AudioCategory.Speech, speechTrackBar.Value / 100f);
    }

    private void musicCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
        // Also fires when the constructor sets Checked.
        CAudioManager.Instance.SetCategoryMute(AudioCategory.Music, !musicCheckBox.Checked);
    }

    private void sfxCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
        CAudioManager.Instance.SetCategoryMute(AudioCategory.SoundEffects, !sfxCheckBox.Checked);
    }

    private void speechCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
        CAudioManager.Instance.SetCategoryMute(AudioCategory.Speech, !speechCheckBox.Checked);
    }
}
