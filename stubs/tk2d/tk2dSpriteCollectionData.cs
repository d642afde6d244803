// Stands in for the 2D Toolkit (tk2d) plug-in: a built sprite collection (data only).
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
    public Material[] materials = new Material[0];
}
