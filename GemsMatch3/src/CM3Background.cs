/*
 * Keeps the set of background textures and shows one of them on the board's background renderer,
 * picked at random, by texture or by name. The set starts with every texture under the Resources
 * folder, and PNG files from disk can be added later.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;


class CM3Background {


	/// <summary>
	/// Names act as identity: SafeAddTex2D refuses a second entry with an equal name, and
	/// ChangeBackground(string) finds entries by name.
	/// </summary>
	List<Texture2D> texList;
	private Material materialOfBackground;
	private MeshRenderer renderer;
	private Texture2D current;

	public CM3Background() {
		texList = new List<Texture2D>();
		texList.AddRange(Resources.LoadAll<Texture2D>("Textures/Backgrounds"));
		
		renderer = GameObject.Find ("ScenePrefab/TheBoard/GameObject/Background").GetComponent<MeshRenderer>();
		materialOfBackground = renderer.material;
		// Runs last because it writes into the material fetched just above.
		ChangeBackground();					//fetch some random background
	}
	
	/// <summary>
	/// Returns null for a path that does not exist, and SafeAddTex2D then skips it.
	/// </summary>
	private Texture2D LoadPNG(string filePath) {
		Texture2D result = null;					//no result by default
		if (File.Exists (filePath)) {
			byte[] fileData = File.ReadAllBytes (filePath);
			
			result = new Texture2D (8, 8);
			result.LoadImage (fileData);				//..this will auto-resize the texture dimensions
			result.name = Path.GetFileNameWithoutExtension (filePath);		//.. texturs name
		}
		
		return result;
	}
	
	public void LoadPNGsAsBackgrounds(string[] files) {
		foreach(string file in files) {
			SafeAddTex2D (LoadPNG (file));
		}
	}
	
	private void SafeAddTex2D(Texture2D tex) {
		if (tex == null) {
			return;
		}
		foreach (Texture2D internalTex in texList) {
			// This check is case-sensitive while lookup by name ignores case, so "Sky" and "sky"
			// are both added but a name lookup always finds the first one.
			if (internalTex.name.Equals(tex.name)) {
				return;
			}
		}
		texList.Add (tex);
	}
	
	public void ChangeBackground() {
		// The int overload of Random.Range excludes the upper bound, so the index runs 0 to
		// Count-1; with an empty list it is 0 and the indexer throws.
		ChangeBackground ( texList[ UnityEngine.Random.Range(0,texList.Count) ] );
	}
	
	public void ChangeBackground(Texture2D tex) {
		current = tex;
		materialOfBackground.mainTexture = tex;
	}

	public void ChangeBackground(string name) {
		if (name == null) {
			return;
		}
		//find texture with that name (case insensitive)
		foreach (Texture2D tex in texList) {
			if (name.Equals (tex.name,StringComparison.OrdinalIgnoreCase)) {
				ChangeBackground(tex);
				return;
			}
		}
		// The background stays as it was.
		CDralaviaDebug.LogWarning ("Did not find background with name \"" + name + "\"");

	}

	public void SetVisible(bool b) {
		renderer.enabled = b;
	}
	
	public List<Texture2D> Items {
		get { return texList; }
	}
	
	public Texture2D CurrentItem {
		get { return current; }
	}
}
