// Stands in for the 2D Toolkit (tk2d) plug-in, in the project's customised version: the tile map
// that RenderMeshBuilder and ColliderBuilder build chunks for (data only).
using UnityEngine;
using tk2dRuntime.TileMap;

public class tk2dTileMap : MonoBehaviour
{
    public tk2dTileMapData data;
    public tk2dSpriteCollectionData spriteCollection;
    public Layer[] Layers = new Layer[0];
    public ColorChannel ColorChannel = new ColorChannel();
    public int partitionSizeX;
    public int partitionSizeY;
    public bool serializeRenderData;
    /// <summary>
    /// Maps a tile's sprite id to the sprite definition to draw.
    /// </summary>
    public int[] SpriteDefinitionRemapping = new int[0];
    /// <summary>
    /// Scales the tile origins (customised tk2d).
    /// </summary>
    public float m_SpacingFactor = 1.0f;
    /// <summary>
    /// Distance under which collider vertices are welded (customised tk2d).
    /// </summary>
    public float m_ColliderWeldTolerance;

    public Mesh GetOrCreateMesh()
    {
        return new Mesh();
    }

    /// <summary>
    /// Marks a rebuilt mesh as changed for the editor; there is none here.
    /// </summary>
    public void TouchMesh(Mesh mesh)
    {
    }
}
