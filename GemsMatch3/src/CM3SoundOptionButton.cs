using UnityEngine;


/// <summary>
/// This toggles the mute for one audio category and shows the state through the text's
/// transparency, its italic style and its first child mark.
/// </summary>
class CM3SoundOptionButton : MonoBehaviour
{
	public AudioCategory category;

	public bool muted;
	private TextMesh textMesh;


	// Use this for initialization
	void Start ()
	{
		textMesh = GetComponent<TextMesh > ();

		muted = CAudioManager.Instance.GetCategoryMute(category);
		Color color = textMesh.color;
		// Muted entries are drawn at about 35% opacity (90 out of 255).
		color.a = muted ? 90f / 255f : 1f;
		textMesh.color = color;
		textMesh.fontStyle = muted ? FontStyle.Italic : FontStyle.Normal;
		// The stored mute state is written back so that the audio manager and the label start out
		// in agreement.
		CAudioManager.Instance.SetCategoryMute(category, muted);

        // activates or deactivates the mute or unmute sign to the choice
		textMesh.transform.GetChild (0).gameObject.SetActive (!muted);
	}


	void OnMouseDown()
    {
		muted = !muted;

		Color color = textMesh.color;
		color.a = muted ? 90f / 255f : 1f;
		textMesh.color = color;
		textMesh.fontStyle = muted ? FontStyle.Italic : FontStyle.Normal;
		CAudioManager.Instance.SetCategoryMute(category, muted);

        // activates or deactivates the mute or unmute sign to the choice
        textMesh.transform.GetChild (0).gameObject.SetActive (!muted);

		// The choice is saved on every toggle, so it lasts between sessions.
		CM3OptionManager.Instance.SaveSoundSettings();
	}
}
