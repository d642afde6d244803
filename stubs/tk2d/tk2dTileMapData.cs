// Stands in for the 2D Toolkit (tk2d) plug-in: the settings of a tile map (data only).
using UnityEngine;
using tk2dRuntime.TileMap;

public class tk2dTileMapData
{
    /// <summary>
    /// The corner whose tile is visited first when a chunk is built.
    /// </summary>
    public enum SortMethod
    {
        BottomLeft,
        TopLeft,
        BottomRight,
        TopRight
    }

    public enum TileType
    {
        Rectangular,
        Isometric
    }

    public Vector3 tileSize = Vector3.one;
    public TileType tileType = TileType.Rectangular;
    public SortMethod sortMethod = SortMethod.BottomLeft;
    public GameObject[] tilePrefabs = new GameObject[0];
    public LayerInfo[] Layers = new LayerInfo[0];

    public int NumLayers
    {
        get { return Layers.Length; }
    }

    /// <summary>
    /// The shift, in tiles, of every odd row: half a tile on x for isometric maps, none otherwise.
    /// </summary>
    public void GetTileOffset(out float x, out float y)
    {
        x = (tileType == TileType.Isometric) ? 0.5f : 0.0f;
        y = 0.0f;
    }
}
