using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GemsMatch3.Properties;

partial class CM3OptionForm
{
    private IContainer components = null;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.backgroundComboBox = new System.Windows.Forms.ComboBox();
        this.label1 = new System.Windows.Forms.Label();
        this.accept = new System.Windows.Forms.Button();
        this.playTimeComboBox = new System.Windows.Forms.ComboBox();
        this.label2 = new System.Windows.Forms.Label();
        this.musicCheckBox = new System.Windows.Forms.CheckBox();
        this.label3 = new System.Windows.Forms.Label();
        this.label4 = new System.Windows.Forms.Label();
        this.sfxCheckBox = new System.Windows.Forms.CheckBox();
        this.speechCheckBox = new System.Windows.Forms.CheckBox();
        this.label5 = new System.Windows.Forms.Label();
        this.searchBackgrounds = new System.Windows.Forms.Button();
        this.quitButton = new System.Windows.Forms.Button();
        this.mscTrackBar = new System.Windows.Forms.TrackBar();
        this.sfxTrackbar = new System.Windows.Forms.TrackBar();
        this.speechTrackBar = new System.Windows.Forms.TrackBar();
        this.logo = new System.Windows.Forms.PictureBox();
        ((System.ComponentModel.ISupportInitialize)(this.mscTrackBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.sfxTrackbar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.speechTrackBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.logo)).BeginInit();
        this.SuspendLayout();
        // 
        // backgroundComboBox
        // 
        this.backgroundComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.backgroundComboBox.FormattingEnabled = true;
        this.backgroundComboBox.Location = new System.Drawing.Point(143, 92);
        this.backgroundComboBox.Name = "backgroundComboBox";
        this.backgroundComboBox.Size = new System.Drawing.Size(219, 21);
        this.backgroundComboBox.Sorted = true;
        this.backgroundComboBox.TabIndex = 1;
        // 
        // label1
        // 
        this.label1.Location = new System.Drawing.Point(12, 92);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(109, 21);
        this.label1.TabIndex = 2;
        this.label1.Text = "Hintergrundbild:";
        this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // accept
        // 
        this.accept.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.accept.Location = new System.Drawing.Point(284, 253);
        this.accept.Name = "accept";
        this.accept.Size = new System.Drawing.Size(78, 23);
        this.accept.TabIndex = 0;
        this.accept.Text = "Übernehmen";
        this.accept.UseVisualStyleBackColor = true;
        this.accept.Click += new System.EventHandler(this.accept_Click);
        // 
        // playTimeComboBox
        // 
        this.playTimeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.playTimeComboBox.FormattingEnabled = true;
        this.playTimeComboBox.Location = new System.Drawing.Point(143, 148);
        this.playTimeComboBox.Name = "playTimeComboBox";
        this.playTimeComboBox.Size = new System.Drawing.Size(219, 21);
        this.playTimeComboBox.TabIndex = 3;
        // 
        // label2
        // 
        this.label2.Location = new System.Drawing.Point(12, 148);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(105, 21);
        this.label2.TabIndex = 4;
        this.label2.Text = "Spielzeit";
        this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // musicCheckBox
        // 
        this.musicCheckBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.musicCheckBox.Checked = true;
        this.musicCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
        this.musicCheckBox.Location = new System.Drawing.Point(143, 178);
        this.musicCheckBox.Name = "musicCheckBox";
        this.musicCheckBox.Size = new System.Drawing.Size(219, 19);
        this.musicCheckBox.TabIndex = 5;
        this.musicCheckBox.UseVisualStyleBackColor = true;
        this.musicCheckBox.CheckedChanged += new System.EventHandler(this.musicCheckBox_CheckedChanged);
        // 
        // label3
        // 
        this.label3.Location = new System.Drawing.Point(12, 178);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(105, 19);
        this.label3.TabIndex = 6;
        this.label3.Text = "Musik";
        this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // label4
        // 
        this.label4.Location = new System.Drawing.Point(12, 203);
        this.label4.Name = "label4";
        this.label4.Size = new System.Drawing.Size(106, 19);
        this.label4.TabIndex = 7;
        this.label4.Text = "Soundeffekte";
        this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // sfxCheckBox
        // 
        this.sfxCheckBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.sfxCheckBox.Checked = true;
        this.sfxCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
        this.sfxCheckBox.Location = new System.Drawing.Point(143, 203);
        this.sfxCheckBox.Name = "sfxCheckBox";
        this.sfxCheckBox.Size = new System.Drawing.Size(219, 19);
        this.sfxCheckBox.TabIndex = 8;
        this.sfxCheckBox.UseVisualStyleBackColor = true;
        this.sfxCheckBox.CheckedChanged += new System.EventHandler(this.sfxCheckBox_CheckedChanged);
        // 
        // speechCheckBox
        // 
        this.speechCheckBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.speechCheckBox.Checked = true;
        this.speechCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
        this.speechCheckBox.Location = new System.Drawing.Point(143, 228);
        this.speechCheckBox.Name = "speechCheckBox";
        this.speechCheckBox.Size = new System.Drawing.Size(219, 19);
        this.speechCheckBox.TabIndex = 9;
        this.speechCheckBox.UseVisualStyleBackColor = true;
        this.speechCheckBox.CheckedChanged += new System.EventHandler(this.speechCheckBox_CheckedChanged);
        // 
        // label5
        // 
        this.label5.Location = new System.Drawing.Point(12, 228);
        this.label5.Name = "label5";
        this.label5.Size = new System.Drawing.Size(106, 19);
        this.label5.TabIndex = 10;
        this.label5.Text = "Sprachausgabe";
        // 
        // searchBackgrounds
        // 
        this.searchBackgrounds.Location = new System.Drawing.Point(12, 119);
        this.searchBackgrounds.Name = "searchBackgrounds";
        this.searchBackgrounds.Size = new System.Drawing.Size(350, 23);
        this.searchBackgrounds.TabIndex = 11;
        this.searchBackgrounds.Text = "Hintergrundbilder suchen";
        this.searchBackgrounds.UseVisualStyleBackColor = true;
        this.searchBackgrounds.Click += new System.EventHandler(this.searchBackgrounds_Click);
        // 
        // quitButton
        // 
        this.quitButton.AutoSize = true;
        this.quitButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.quitButton.Location = new System.Drawing.Point(12, 323);
        this.quitButton.Name = "quitButton";
        this.quitButton.Size = new System.Drawing.Size(85, 23);
        this.quitButton.TabIndex = 13;
        this.quitButton.Text = "Spiel beenden";
        this.quitButton.UseVisualStyleBackColor = true;
        this.quitButton.Click += new System.EventHandler(this.quitButton_Click);
        // 
        // mscTrackBar
        // 
        this.mscTrackBar.AutoSize = false;
        this.mscTrackBar.LargeChange = 10;
        this.mscTrackBar.Location = new System.Drawing.Point(143, 178);
        this.mscTrackBar.Maximum = 100;
        this.mscTrackBar.Name = "mscTrackBar";
        this.mscTrackBar.Size = new System.Drawing.Size(186, 19);
        this.mscTrackBar.TabIndex = 14;
        this.mscTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
        this.mscTrackBar.Scroll += new System.EventHandler(this.mscTrackBar_Scroll);
        // 
        // sfxTrackbar
        // 
        this.sfxTrackbar.AutoSize = false;
        this.sfxTrackbar.LargeChange = 10;
        this.sfxTrackbar.Location = new System.Drawing.Point(143, 203);
        this.sfxTrackbar.Maximum = 100;
        this.sfxTrackbar.Name = "sfxTrackbar";
        this.sfxTrackbar.Size = new System.Drawing.Size(186, 19);
        this.sfxTrackbar.TabIndex = 15;
        this.sfxTrackbar.TickStyle = System.Windows.Forms.TickStyle.None;
        this.sfxTrackbar.Scroll += new System.EventHandler(this.sfxTrackbar_Scroll);
        // 
        // speechTrackBar
        // 
        this.speechTrackBar.AutoSize = false;
        this.speechTrackBar.LargeChange = 10;
        this.speechTrackBar.Location = new System.Drawing.Point(143, 228);
        this.speechTrackBar.Maximum = 100;
        this.speechTrackBar.Name = "speechTrackBar";
        this.speechTrackBar.Size = new System.Drawing.Size(186, 19);
        this.speechTrackBar.TabIndex = 16;
        this.speechTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
        this.speechTrackBar.Scroll += new System.EventHandler(this.speechTrackBar_Scroll);
        // 
        // logo
        // 
        this.logo.BackColor = System.Drawing.SystemColors.Control;
        this.logo.Image = Resources.logo1;
        this.logo.Location = new System.Drawing.Point(42, 12);
        this.logo.Name = "logo";
        this.logo.Size = new System.Drawing.Size(287, 69);
        this.logo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        this.logo.TabIndex = 12;
        this.logo.TabStop = false;
        // 
        // CM3OptionForm
        // 
        this.AcceptButton = this.accept;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoSize = true;
        this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.ClientSize = new System.Drawing.Size(369, 358);
        this.ControlBox = false;
        this.Controls.Add(this.speechTrackBar);
        this.Controls.Add(this.sfxTrackbar);
        this.Controls.Add(this.mscTrackBar);
        this.Controls.Add(this.quitButton);
        this.Controls.Add(this.logo);
        this.Controls.Add(this.searchBackgrounds);
        this.Controls.Add(this.label5);
        this.Controls.Add(this.speechCheckBox);
        this.Controls.Add(this.sfxCheckBox);
        this.Controls.Add(this.label4);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.musicCheckBox);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.playTimeComboBox);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.backgroundComboBox);
        this.Controls.Add(this.accept);
        this.Cursor = System.Windows.Forms.Cursors.Default;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "CM3OptionForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.Text = "Optionen";
        ((System.ComponentModel.ISupportInitialize)(this.mscTrackBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.sfxTrackbar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.speechTrackBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.logo)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #region Windows Form Designer generated code

    private Button accept;
    private CheckBox musicCheckBox;
    private ComboBox playTimeComboBox;
    private Button quitButton;
    private CheckBox sfxCheckBox;
    private CheckBox speechCheckBox;
    private ComboBox backgroundComboBox;
    private PictureBox logo;
    private Label label1;
    private Button searchBackgrounds;
    private TrackBar mscTrackBar;
    private TrackBar sfxTrackbar;
    private TrackBar speechTrackBar;
    private Label label2;
    private Label label3;
    private Label label4;
    private Label label5;

    #endregion
}
