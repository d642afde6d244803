/*
 * Lets the player pick a play time: a click copies this button's playtime into CM3Globals.playTime
 * and restyles the sibling options. Start dims options that differ from the current value, and
 * OnMouseDown dims every option under the root before brightening this one.
 */
using UnityEngine;


class CM3PlaytimeOptionButton : MonoBehaviour
{
	public int playtime;

	private TextMesh textMesh;
	public GameObject playtimeOptionenRoot;


	private CM3PlaytimeOptionButton()
	{
	}


	void Start()
	{
		textMesh = GetComponent<TextMesh>();
		// The option matching the current play time keeps the look it has in the scene.
		if (CM3Globals.playTime != playtime)
        {
            textMesh.fontStyle = FontStyle.Normal;
            Color color = textMesh.color;
			color.a = 90f / 255f;
			textMesh.color = color;
			textMesh.transform.GetChild(0).gameObject.SetActive(false);
		}
	}


	void OnMouseDown()
    {
		// This loop variable hides the field, so this button is dimmed here too and only
		// brightened after the loop.
		foreach (TextMesh textMesh in playtimeOptionenRoot.GetComponentsInChildren<TextMesh>())
        {
			textMesh.fontStyle = FontStyle.Normal;
			Color color = textMesh.color;
			color.a = 90f / 255f;
			textMesh.color = color;   // make unselected options appear darker
            textMesh.transform.GetChild(0).gameObject.SetActive(false);   // remove all selection marks
        }
		CM3Globals.playTime = playtime;		
		textMesh.fontStyle = FontStyle.Bold;
		{
			Color color = textMesh.color;
			color.a = 1f;                              // make selected options appear normal bright	
			textMesh.color = color;	            
            textMesh.transform.GetChild(0).gameObject.SetActive(true);   // add a selection mark to the chosen option
        }
    }
}
