using UnityEngine;

/// <summary>
/// Serialized record linking a sprite collection and its data asset by GUID to their sprite names.
/// </summary>
[System.Serializable]
public class tk2dSpriteCollectionIndex {
	public string name;
	public string spriteCollectionGUID;	// tk2dSpriteCollection GUID
	public string spriteCollectionDataGUID; // tk2dSpriteCollectionData GUID
	public string[] spriteNames;
	public string[] spriteTextureGUIDs;	// texture GUID

	public int version = 0; // allows us to parse older versions
}
