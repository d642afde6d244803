using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Windows.Forms;

/// <summary>
/// Holds the options dialog and reads and writes settings.ini. Ctrl+O opens the dialog.
/// </summary>
class CM3OptionManager : CDralaviaManagerBase {

	public static CM3OptionManager Instance {
		get {
			return CDralaviaMasterManager.Instance.Get<CM3OptionManager>();
		}
	}
	
	
	
	private bool openDialog;

	/// <summary>
	/// Keys and section names are upper-cased when read, so every lookup is case insensitive, and
	/// so are the stored values. Text after the first '=' is kept, and a line without '=' gets a
	/// null value.
	/// </summary>
	private class IniParser
	{
		private Hashtable keyPairs = new Hashtable();     //fair enough, but this won't be available in a Portable Class Library
		private String iniFilePath;

		private struct SectionPair
		{
			public String Section;
			public String Key;
		}

		/// <summary>
		/// Opens the INI file at the given path and enumerates the values in the IniParser.
		/// </summary>
		/// <param name="iniPath">Full path to INI file.</param>
		public IniParser(String iniPath)
		{
			TextReader iniFile = null;
			String strLine = null;
			String currentRoot = null;
			String[] keyPair = null;

			iniFilePath = iniPath;

			// A missing file is created empty, so the FileNotFoundException branch below is only
			// reached if the file vanishes in between.
			if (!File.Exists(iniPath)) {
				FileStream f = File.Create(iniPath);
				f.Close();
			}
			
			
			if (File.Exists(iniPath))
			{
				try
				{
					iniFile = new StreamReader(iniPath);

					strLine = iniFile.ReadLine();

					while (strLine != null)
					{
						strLine = strLine.Trim().ToUpper();

						if (strLine != "")
						{
							if (strLine.StartsWith("[") && strLine.EndsWith("]"))
								currentRoot = strLine.Substring(1, strLine.Length - 2);
							else
							{
								keyPair = strLine.Split(new char[] { '=' }, 2);

								SectionPair sectionPair;
								String value = null;

								// Key lines before any section header go under section "ROOT".
								if (currentRoot == null)
									currentRoot = "ROOT";

								sectionPair.Section = currentRoot;
								sectionPair.Key = keyPair[0];

								if (keyPair.Length > 1)
									value = keyPair[1];

								// Hashtable.Add throws on a key that appears twice in the same
								// section, and the whole parse fails.
								keyPairs.Add(sectionPair, value);
							}
						}

						strLine = iniFile.ReadLine();
					}
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					if (iniFile != null)
						iniFile.Close();
				}
			}
			else
				throw new FileNotFoundException("Unable to locate " + iniPath);

		}
		
		/// <summary>
		/// Returns the value for the given section, key pair.
		/// </summary>
		/// <param name="sectionName">Section name.</param>
		/// <param name="settingName">Key name.</param>
		public String GetSetting(String sectionName, String settingName)
		{
			SectionPair sectionPair;
			sectionPair.Section = sectionName.ToUpper();
			sectionPair.Key = settingName.ToUpper();
			
			return (String)keyPairs[sectionPair];
		}
		
		/// <summary>
		/// Enumerates all lines for given section.
		/// </summary>
		/// <param name="sectionName">Section to enum.</param>
		public String[] EnumSection(String sectionName)
		{
			ArrayList tmpArray = new ArrayList();

			foreach (SectionPair pair in keyPairs.Keys)
			{
				if (pair.Section == sectionName.ToUpper())
					tmpArray.Add(pair.Key);
			}

			return (String[])tmpArray.ToArray(typeof(String));
		}
		
		/// <summary>
		/// Adds or replaces a setting to the table to be saved.
		/// </summary>
		/// <param name="sectionName">Section to add under.</param>
		/// <param name="settingName">Key name to add.</param>
		/// <param name="settingValue">Value of key.</param>
		public void AddSetting(String sectionName, String settingName, String settingValue)
		{
			SectionPair sectionPair;
			sectionPair.Section = sectionName.ToUpper();
			sectionPair.Key = settingName.ToUpper();
			
			if (keyPairs.ContainsKey(sectionPair))
				keyPairs.Remove(sectionPair);
			
			keyPairs.Add(sectionPair, settingValue);
		}
		
		/// <summary>
		/// Adds or replaces a setting to the table to be saved with a null value.
		/// </summary>
		/// <param name="sectionName">Section to add under.</param>
		/// <param name="settingName">Key name to add.</param>
		public void AddSetting(String sectionName, String settingName)
		{
			AddSetting(sectionName, settingName, null);
		}
		
		/// <summary>
		/// Remove a setting.
		/// </summary>
		/// <param name="sectionName">Section to add under.</param>
		/// <param name="settingName">Key name to add.</param>
		public void DeleteSetting(String sectionName, String settingName)
		{
			SectionPair sectionPair;
			sectionPair.Section = sectionName.ToUpper();
			sectionPair.Key = settingName.ToUpper();
			
			if (keyPairs.ContainsKey(sectionPair))
				keyPairs.Remove(sectionPair);
		}
		
		/// <summary>
		/// Save settings to a new file.
		/// </summary>
		/// <param name="newFilePath">New file path.</param>
		public void SaveSettings(String newFilePath)
		{
			ArrayList sectionList = new ArrayList();
			String tmpValue = "";
			String strToSave = "";

			foreach (SectionPair sectionPair in keyPairs.Keys)
			{
				if (!sectionList.Contains(sectionPair.Section))
					sectionList.Add(sectionPair.Section);
			}

			foreach (String section in sectionList)
			{
				strToSave += ("[" + section + "]\r\n");

				// The full key list is rebuilt and sorted once per section, and only keys of the
				// current section are written. The sorter compares keys only.
				List<SectionPair> sectionPairList = new List<SectionPair>();
				foreach (SectionPair sectionPair in keyPairs.Keys)
				{
					sectionPairList.Add(sectionPair);
				}
				sectionPairList.Sort(new SectionPairSorter());

				foreach (SectionPair sectionPair in sectionPairList)
				{
					if (sectionPair.Section == section)
					{
						tmpValue = (string) keyPairs[sectionPair];

						// A null value is written as a bare key with no '='.
						if (tmpValue != null)
							tmpValue = "=" + tmpValue;

						strToSave += (sectionPair.Key + tmpValue + "\r\n");
					}
				}

				strToSave += "\r\n";
			}

			try
			{
				TextWriter tw = new StreamWriter(newFilePath);
				tw.Write(strToSave);
				tw.Close();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		
		/// <summary>
		/// Save settings back to ini file.
		/// </summary>
		public void SaveSettings()
		{
			SaveSettings(iniFilePath);
		}
		
		private class SectionPairSorter : IComparer<SectionPair>
		{
			public int Compare(SectionPair q, SectionPair r)
			{
				return q.Key.CompareTo(r.Key);	
			}
		}
	} //class inip	
			
		
	private IniParser inip;

	protected override void OnAddManager ()
	{
		base.OnAddManager ();
		
		// The path is relative, so the file lands in the process working directory.
		inip = new IniParser("settings.ini");
		ReadIni ();
		
		optionRoot = GameObject.Find ("ScenePrefab/TheBoard/GameObject/Options");
		optionRoot.SetActive(false);
		
		quitAccept = GameObject.Find ("QuitAccept");
		quitAccept.SetActive (false);
	}
	
	
	public void ToggleOptions() {
		optionRoot.SetActive(!optionRoot.activeSelf);
		// Closing the options restarts the game, while opening them stops the timer.
		if (optionRoot.activeSelf == false) {
			CM3GameController.Instance.ResetGame();
		} else {
			CM3GameProgressManager.Instance.StopTimer = true;
		}
	}

	
	public void SaveSoundSettings() {
		WriteIni();
	}
	
	
	public void Reset() {
		optionRoot.SetActive(false);
	}
	
	private GameObject optionRoot;

	
	public bool disposeDialog;
	private bool preFullscreen;
	protected override void OnUpdateManager (float aTimeElapsed)
	{
		base.OnUpdateManager (aTimeElapsed);

		// The form is shown and disposed from the update loop, one frame after it was requested.
		if (openDialog == true) {
			dialog.RefreshData();
			dialog.Show ();
			dialog.preFullscreen = preFullscreen;
			openDialog = false;
		} else if (disposeDialog && dialog != null && !dialog.IsDisposed) {
			try {
				disposeDialog = false;
				dialog.Dispose(); //this was a reference error
			} catch (NullReferenceException ex) {
				CDralaviaDebug.LogError(ex.StackTrace);						//this could have been a reason for a hung option menu
			} finally {
				dialog = null;
				try {
					WriteIni();
				} catch (Exception ex) {
					CDralaviaDebug.LogError ("Problem writing ini: " + ex);
				}
			} //try - finally
		} //if ... else
	
		// A new dialog can only open after the old one has been disposed and set to null.
		if (CtrlAndKc(KeyCode.O) && dialog == null) {
			OpenOptionDialog();
		}
	} //OnUpdate	
		

		
	public void OpenOptionDialog() {

		dialog = new CM3OptionForm ();
		
		openDialog = true;		
		
		// The fullscreen state is remembered and passed to the form, because the form can only
		// appear while the game is windowed.
		preFullscreen = UnityEngine.Screen.fullScreen;
		UnityEngine.Screen.fullScreen = false;
		dialog.setLogo (currentLogo);

	}
	
	private bool CtrlAndKc(KeyCode kc) {
		return (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl)) && Input.GetKeyDown (kc);
	}
		
	
	public void ReadIni() {
		CDralaviaDebug.Log ("Read ini");
		
		CurrentLogo = ReadLogoSafe ();
		
		// The ini stores values upper-cased, e.g. "TRUE"; bool.Parse ignores case, so they still
		// parse. A malformed value throws here.
		CAudioManager.Instance.SetCategoryMute(AudioCategory.Music,bool.Parse(GetSetting ("Musicmute", false)));
		CAudioManager.Instance.SetCategoryMute(AudioCategory.SoundEffects,bool.Parse(GetSetting ("Sfxmute", false)));
		CAudioManager.Instance.SetCategoryMute(AudioCategory.Speech,bool.Parse(GetSetting ("Speechmute", false)));

		// float.Parse follows the current culture, so a volume written as "0,5" only reads back
		// under a culture that uses a decimal comma.
		CAudioManager.Instance.SetCategoryVolume(AudioCategory.Music,float.Parse (GetSetting ("Musicvolume", 1.0f)));
		CAudioManager.Instance.SetCategoryVolume(AudioCategory.SoundEffects,float.Parse (GetSetting ("Sfxvolume",1.0f)));
		CAudioManager.Instance.SetCategoryVolume(AudioCategory.Speech,float.Parse (GetSetting ("Speechvolume", 1.0f)));
		CM3FinishManager.Instance.Background.ChangeBackground(GetSetting ("lastBackground", ""));
		
		// Round length in seconds, 120 when the setting is absent.
		CM3Globals.playTime = int.Parse (GetSetting("playtime",120));
	}
	
	public void WriteIni() {
		inip.AddSetting ("Settings", "Logo", ""+ currentLogo);
		
		inip.AddSetting ("Settings", "Musicmute", ""+ CAudioManager.Instance.GetCategoryMute(AudioCategory.Music));
		inip.AddSetting ("Settings", "Sfxmute", ""+ CAudioManager.Instance.GetCategoryMute(AudioCategory.SoundEffects));
		inip.AddSetting ("Settings", "Speechmute", ""+ CAudioManager.Instance.GetCategoryMute(AudioCategory.Speech));

		inip.AddSetting ("Settings", "Musicvolume", ""+CAudioManager.Instance.GetCategoryVolume(AudioCategory.Music));
		inip.AddSetting ("Settings", "Sfxvolume", ""+CAudioManager.Instance.GetCategoryVolume(AudioCategory.SoundEffects));
		inip.AddSetting ("Settings", "Speechvolume", ""+CAudioManager.Instance.GetCategoryVolume(AudioCategory.Speech));
		inip.AddSetting ("Settings", "playtime",""+CM3Globals.playTime);
		// Throws if no background has been set yet.
		inip.AddSetting ("Settings", "lastBackground", CM3FinishManager.Instance.Background.CurrentItem.name);

		inip.SaveSettings();
	}
	
	private CM3OptionForm dialog;

	private Logo currentLogo;
	private Logo CurrentLogo { 
		set { 
			currentLogo = value;
			var renderer = GameObject.Find("ScenePrefab/Background/Logo").GetComponent<SpriteRenderer>();
			switch (currentLogo) {
			case Logo.BG_MELVINIX :
				renderer.sprite = Resources.Load<Sprite>("Textures/Game/logo");
				break;
			case Logo.BG_GIS_CHEM:
				renderer.sprite = Resources.Load<Sprite>("Textures/Game/logo_01");
				break;
			default:
				break; 	//inconceivable
			}
		} 
	}
	
	private Logo ReadLogoSafe() {
		// The stored value is upper-cased, which matches the enum names. BG_ZENTEVIO maps to
		// BG_GIS_CHEM, and any other unknown value falls back to BG_MELVINIX.
		string logo = GetSetting ("Logo", Logo.BG_MELVINIX);
		//there was a typo in old version .:. GIS_CHEM would have been the concept being .:. what a hack this is
		if(logo.Equals("BG_ZENTEVIO") || logo.Equals("BG_GIS_CHEM")) {
			logo = "BG_GIS_CHEM";
		} else if (!logo.Equals("BG_MELVINIX")) {					//triggers if old version with Breifing coutnry was read
			logo = "BG_MELVINIX";
		} 
		return (Logo) Enum.Parse(typeof(Logo),logo);
	}
	
	/// <summary>
	/// The default value is used as its ToString() text when the key is missing.
	/// </summary>
	private string GetSetting(string settingName, object defaultValue) {
		string result = inip.GetSetting ("Settings", settingName);
		if (result == null) {
			return defaultValue.ToString ();
		}
		return result;
	}
	
	public GameObject QuitAccept {
		get { return quitAccept; }
	}
	
	private GameObject quitAccept;
}
