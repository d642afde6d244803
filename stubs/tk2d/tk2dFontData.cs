// Stands in for the 2D Toolkit (tk2d) plug-in: a built font (data only, no glyphs).
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
    public Material material;
    /// <summary>
    /// Height of one text line in font units.
    /// </summary>
    public float lineHeight = 1.0f;
}
