using UnityEngine;


enum CanvasButtonBehaviour {
    QuitAccept,
    QuitDeny,
    CloseIntroduction
}


/// <summary>
/// This button is meant to be wired to a UI event and calls execute from it. Sprite buttons handle
/// their input in CM3Button.OnMouseDown instead.
/// </summary>
class CM3CanvasButton : MonoBehaviour
{	
	public CanvasButtonBehaviour behaviour;

	//the Unity event system cannot access the menu button on runtime, they only be accessed in the CM3Button class
	public void execute()
    {
		switch (behaviour) {
		case CanvasButtonBehaviour.QuitAccept:
			Application.Quit ();
                // The flag is set after Application.Quit because that call does not return control
                // at once. It has no effect in the editor.
                CM3OptionManager.Instance.disposeDialog = true;
                    break;
		case CanvasButtonBehaviour.QuitDeny:
			CM3OptionManager.Instance.QuitAccept.SetActive (false);
			break;
		case CanvasButtonBehaviour.CloseIntroduction:
			CM3GameController.Instance.CloseIntroduction();
			break;
		default:
            return;
		}
	}
}
