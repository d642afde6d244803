/*
 * Runs the end-of-round screen as a timed sequence. Start hides every row, computes the totals and
 * sets the first step. Each time the countdown in OnUpdateManager runs out, one more row appears:
 * the 5-combo row first, then the 4-combo and 3-combo rows, the time bonus and the sum. After the
 * sum it either collects a highscore name from keyboard input or updates the list, then shows the
 * continue prompt. Reset hides the screen and returns to Idle, which is also the state after
 * OnAddManager.
 */
using UnityEngine;
using System;

class CM3EndscreenManager : CDralaviaManagerBase {
	
	/// <summary>
	/// The d specifier only accepts integers: seconds and points for the time row, and the total
	/// for the sum row.
	/// </summary>
	private string timeTextFormat = "{0:d} Sek. = {1:d} Punkte";	
	private string sumTextFormat = "{0:d} Punkte";					
	
	private GameObject endscreenRoot;
	private TextMesh sumText;
	private TextMesh timeText;
	private GameObject[] combos;
	private float currentTime;
	/// <summary>
	/// Names the step the next expiry performs; Idle and WaitForClick perform none.
	/// </summary>
	private ESState state;
	private int pointSum;
	private GameObject continueGO;
	private CM3GameProgressManager.CM3ComboStatistics[] comboStatistics;
	
	enum ESState {
		Idle,
		Combo3,
		Combo4,
		Combo5,
		Time,
		Sum,
		WaitForClick,
		EnterHighScore,
		HighScore,
		Finished
	}
	
	
	#region access
	
	
	public static CM3EndscreenManager Instance {
		get {
			return CDralaviaMasterManager.Instance.Get<CM3EndscreenManager>(); 
		}
	}
	
	public bool IsRunning {
		get { return state != ESState.Idle; }
	}
	
	#endregion
	
	protected override void OnAddManager () {
		base.OnAddManager ();
		
		endscreenRoot	= GameObject.Find("ScenePrefab/TheBoard/GameObject/Endscreen");
		
		sumText			= endscreenRoot.transform.FindChild("SumText").GetComponent<TextMesh>();
		timeText		= endscreenRoot.transform.FindChild("Time").GetComponent<TextMesh>();
		
		
		combos			= new GameObject[3];
		for (int i=0; i<3; i++) {
			// The names come out as 3Combo, 4Combo and 5Combo, so combos[0] is the 3-combo row and
			// combos[2] is the 5-combo row.
			combos[i] = endscreenRoot.transform.FindChild(string.Concat(i+3, "Combo")).gameObject;
		}

		comboStatistics		= new CM3GameProgressManager.CM3ComboStatistics[3];
		// The first constructor arguments, 5, 4 and 1, are the numbers of items for combos 3, 4
		// and 5. Index 0 is the 3-combo row, matching combos[0].
		comboStatistics[0]	= new CM3GameProgressManager.CM3ComboStatistics(5,GameObject.Find ("ScenePrefab/TheBoard/GameObject/Endscreen/3Combo").transform);
		comboStatistics[1]	= new CM3GameProgressManager.CM3ComboStatistics(4,GameObject.Find ("ScenePrefab/TheBoard/GameObject/Endscreen/4Combo").transform);		
		comboStatistics[2]	= new CM3GameProgressManager.CM3ComboStatistics(1,GameObject.Find ("ScenePrefab/TheBoard/GameObject/Endscreen/5Combo").transform);				
		
		continueGO = endscreenRoot.transform.FindChild ("Continue").gameObject;
		m_EnterName = CUnityUtils.FindScript<TextMesh>(endscreenRoot, "EnterHighScore");
		m_EnterNameRoot = CUnityUtils.FindGameObject(endscreenRoot, "HighScore");
		m_EnterNameRoot.SetActive(false);
		Reset ();
	}
	
	/// <summary>
	/// Cursor blink phase for name entry: it counts down from 1 and starts again at 1 once it drops
	/// below 0, and the bar is drawn while it is above 0.5.
	/// </summary>
	private float cursorTime = 1.0f;
	protected override void OnUpdateManager (float aTimeElapsed) {
		base.OnUpdateManager (aTimeElapsed);
		
		currentTime -= aTimeElapsed;
		
		if (Input.GetMouseButtonDown(0)) {
			// A click ends the wait at once, so the next step runs in this same frame.
			currentTime = -1f;
		}
				
		if (currentTime <= 0) {
			// Refilled before the switch, so any case that must run every frame sets it back to 0
			// afterwards.
			currentTime = CM3Globals.endscreenTimeBetweenPointsAppear;
			
			switch (state) {
			case ESState.WaitForClick:
				break;
			case ESState.Combo3: combos[0].SetActive(true);
				state = ESState.Time;
				break;
			case ESState.Combo4: combos[1].SetActive(true);
				state = ESState.Combo3;
				break;
			case ESState.Combo5: combos[2].SetActive(true);
				state = ESState.Combo4;
				break;
			case ESState.Sum:
				sumText.gameObject.SetActive(true);
				if (CM3HighscoreManager.Instance.IsHighscore(CM3Globals.playTime, pointSum)) {
					m_EnterNameRoot.SetActive(true);
					state=ESState.EnterHighScore;
					CInputManager.Instance.StartTextFieldModification("Name");
					// Zero makes the next frame's countdown negative, so name entry runs on every
					// frame.
					currentTime = 0;
				} else {
					CM3HighscoreManager.Instance.UpdateHighscoreList(CM3Globals.playTime);
					state = ESState.Finished;
				}
				break;
			case ESState.EnterHighScore:
				// Return only changes the state; this frame still refreshes the name, and
				// HighScore stores it on the next frame.
				if (Input.GetKeyDown(KeyCode.Return)) {
					state = ESState.HighScore;
				}
				string name = CInputManager.Instance.KeyboardText;
				// Cuts the input to highscoreNameLength and writes it back so the keyboard buffer
				// stays within the limit; with a limit of 3, typing ABCD leaves ABC.
				name = name.Substring(0, name.Length > CM3Globals.highscoreNameLength ? CM3Globals.highscoreNameLength : name.Length);
				CInputManager.Instance.KeyboardText = name;
				m_EnterName.text = name + ((name.Length == CM3Globals.highscoreNameLength || cursorTime <= 0.5) ? "" : "|");
				currentTime = 0;
				cursorTime -= aTimeElapsed;
				if (cursorTime < 0) {
					cursorTime = 1;
				}
				break;
			case ESState.HighScore:
				m_EnterNameRoot.SetActive(false);
				string nameText = m_EnterName.text;
				// The name is taken from the display, which may end with the cursor bar.
				if (nameText.EndsWith("|")) {
					nameText = nameText.Substring(0, nameText.Length - 1);
				}
				CM3HighscoreManager.Instance.AddHighscore(CM3Globals.playTime, new CM3Highscore(nameText, pointSum));
				CM3HighscoreManager.Instance.LogRanking();
				state = ESState.Finished;
				break;
			case ESState.Time: timeText.gameObject.SetActive(true);
				state = ESState.Sum;
				break;
			case ESState.Finished:
				continueGO.SetActive(true);
				// WaitForClick performs nothing, so the prompt stays until Reset.
				state=ESState.WaitForClick;
				break;
			default:
				break;
			}//switch
		}//if
	}
	
	private TextMesh m_EnterName;
	private GameObject m_EnterNameRoot;
	
	public void Start() {		
		endscreenRoot.SetActive(true);
		state = ESState.Combo5;
		
		foreach (GameObject obj in combos) {
			obj.SetActive(false);
		}
		
		timeText.gameObject.SetActive(false);
		sumText.gameObject.SetActive(false);
		continueGO.SetActive(false);
		
		// Texts are filled while every row is still hidden, so each row already shows its final
		// values when it appears.
		RetrieveInformations();
		
		currentTime = CM3Globals.endscreenTimeBetweenPointsAppear;
	}
	
	private void RetrieveInformations () {
		pointSum = 0;
		
		int secsLeft = CM3GameProgressManager.Instance.TimeLeft;
		// With 30 seconds left and 10 points per second, for example, this adds 300.
		int points = secsLeft * CM3Globals.pointsPerSecond;
		timeText.text = String.Format(timeTextFormat, secsLeft, points);
		pointSum += points;
			
		for (int i=0; i<3; i++) {
			RetrieveComboInformation(i);
		}
		
		sumText.text = String.Format(sumTextFormat, pointSum);
	}
	
	private void RetrieveComboInformation (int comboNumber) {
		var ccs = CM3GameProgressManager.Instance.ComboStatistics[comboNumber];
		// The loop is bounded by the source array, so the local array must be at least as long.
		for (int i=0; i<ccs.comboEquipment.Length; i++) {
			comboStatistics[comboNumber].comboEquipment[i] = ccs.comboEquipment[i];
		}
		comboStatistics[comboNumber].Points = ccs.Points;
		comboStatistics[comboNumber].RefreshEquipmentTexts();
		
		// The total grows here, so RetrieveInformations zeroes pointSum before its loop and
		// formats the sum only after it.
		pointSum += comboStatistics[comboNumber].Points;
	}
	
	public void Reset() {
		endscreenRoot.SetActive(false);
		state = ESState.Idle;
	}
}
