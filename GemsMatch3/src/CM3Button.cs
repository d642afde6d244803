using UnityEngine;
using UnityEngine.EventSystems;



enum ButtonBehavior
{
    Options,
    Quit,
    Restart,
    Highscore,
    Introduction,
    CloseIntroduction
}

class CM3Button : MonoBehaviour
{
	public ButtonBehavior behavior;

	void OnMouseDown()
    {	//Don't allow interactions on buttons if player zoom or multiple fingers.
        const int pointerId = -1;
        // A single pointer that is not over a UI element is the only input that triggers the
        // button. Pointer id -1 is the left mouse button.
        if (Input.touchCount < 2 && !EventSystem.current.IsPointerOverGameObject(pointerId))
        {
            switch (behavior)
            {
	            // The order matters here. Managers are reset before the tiles are reset and the
	            // board is cleared, and the options are toggled last, onto a stopped game.
	            case ButtonBehavior.Options:
	                CM3GameController.Instance.Reset();        // stops rendering
	                CM3GameProgressManager.Instance.Reset();   // resets timer and score
	                CM3FinishManager.Instance.Reset();         // resets goals
	                // The progress display is switched back on because the reset may have left it
	                // hidden.
	                CM3FinishManager.Instance.ProgressDisplayRoot.SetActive(true);
	                CM3EndscreenManager.Instance.Reset();      // resets the enscreen, if it was shown
	                CM3HighscoreManager.Instance.Reset();      // resets the highscore entering, if it was activated and canceled
	                CM3GameController.Instance.ResetTiles();   // reset tiles for possible different start
	                CM3GameController.Instance.ClearBoard();   // clears board
	                CM3OptionManager.Instance.ToggleOptions(); // shows options	               
	            	break;
	            	
	            case ButtonBehavior.Quit:
	                // Quit only opens the confirmation dialog. CM3CanvasButton does the actual
	                // quit.
	                CM3OptionManager.Instance.QuitAccept.SetActive(true);
	                break;
	            	
	            case ButtonBehavior.Restart:
	            	CM3GameController.Instance.ResetGame();  // reset game
	            	break;
	            	
	            // Goals and the endscreen are cleared first so the highscore view is not shown on
	            // top of them.
	            case ButtonBehavior.Highscore:
	            	CM3FinishManager.Instance.Reset();          // resets goals
	                CM3EndscreenManager.Instance.Reset();       // resets the enscreen, if it was shown
	                CM3HighscoreManager.Instance.ShowHighscore();
	                CM3GameController.Instance.ResetTiles();    // reset tiles for possible different start
	            	break;

				case ButtonBehavior.Introduction:
					CM3GameController.Instance.ShowIntroduction();
					// The timer stops and the controller is deactivated, so no play time runs
					// while the introduction is open.
					CM3GameProgressManager.Instance.StopTimer = true;
                    CM3GameController.Instance.SetActive(false);
					break;

				case ButtonBehavior.CloseIntroduction:
					CM3GameController.Instance.CloseIntroduction();
					break;

                default:
                    return;
            }
        }
	}
}
