/*
 * Hands the closing of the introduction to the game controller singleton.
 */
using UnityEngine;

public class CloseIntroduction : MonoBehaviour {

	public CloseIntroduction(){}


	/// <summary>
	/// Needs CM3GameController.Instance to be set before this is called.
	/// </summary>
	public void execute(){
		//Close introduction
		CM3GameController.Instance.CloseIntroduction();
	}
}
