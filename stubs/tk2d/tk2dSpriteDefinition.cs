// Stands in for the 2D Toolkit (tk2d) plug-in: the geometry of one sprite of a collection, as the
// tile-map builders and CGuiImage read it (data only).
using UnityEngine;

[System.Serializable]
public class tk2dSpriteDefinition
{
    public enum ColliderType
    {
        None,
        Box,
        Mesh
    }

    public Vector3[] positions = new Vector3[0];
    public Vector2[] uvs = new Vector2[0];
    public int[] indices = new int[0];
    public int materialId = 0;
    /// <summary>
    /// [0] is the centre of the untrimmed bounds, [1] their size.
    /// </summary>
    public Vector3[] untrimmedBoundsData = new Vector3[0];

    public ColliderType colliderType = ColliderType.None;
    /// <summary>
    /// For a Box collider [0] is the centre and [1] the half size; for a Mesh collider the vertices.
    /// </summary>
    public Vector3[] colliderVertices = new Vector3[0];
    public int[] colliderIndicesFwd = new int[0];
}
