/*
 * Checks the two tile-map builders on a hand-made map. TwoTileMap resets the engine host, turns
 * editor mode on and builds one layer whose single chunk holds two copies of a one-quad sprite,
 * with the second tile taking the orientation passed in. One test runs RenderMeshBuilder.Build and
 * reads the chunk's render mesh back. The other runs ColliderBuilder.Build and reads the chunk's
 * collider mesh. Each test builds its own map after the reset, so no test sees another test's
 * objects.
 */
using UnityEngine;
using tk2dRuntime.TileMap;
using Xunit;

// The tile-map builders on a tk2dTileMap of the stand-in: one layer, one chunk of two tiles side
// by side. The builders work in the editor only (CDralaviaAppInfo.IsInEditor): editor mode is on.
public class TileMapBuilderTests
{
    static readonly Vector2[] s_Uvs = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };

    static tk2dTileMap TwoTileMap(int secondOrientation)
    {
        EngineHost.Reset();
        EngineHost.IsEditor = true;
        tk2dSpriteDefinition quad = new tk2dSpriteDefinition();
        // The quad spans -0.5 to 0.5 around the tile centre and is split into triangles 0,1,2 and
        // 2,1,3; the render test expects both tiles' triangles in this order.
        quad.positions = new Vector3[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) };
        quad.uvs = s_Uvs;
        quad.indices = new int[] { 0, 1, 2, 2, 1, 3 };
        quad.untrimmedBoundsData = new Vector3[] { Vector3.zero, new Vector3(1, 1, 0) };
        quad.colliderType = tk2dSpriteDefinition.ColliderType.Box;
        // For the Box collider type these two entries give the box centre and half size, so each
        // tile gets a one-unit box of 8 corners, which is what the collider test counts.
        quad.colliderVertices = new Vector3[] { Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f) };

        tk2dTileMap map = new GameObject("TileMap").AddComponent<tk2dTileMap>();
        map.spriteCollection = new GameObject("Sprites").AddComponent<tk2dSpriteCollectionData>();
        map.spriteCollection.spriteDefinitions = new tk2dSpriteDefinition[] { quad };
        map.spriteCollection.materials = new Material[] { new Material("Tiles") };
        map.SpriteDefinitionRemapping = new int[] { 0 };
        map.data = new tk2dTileMapData();
        map.data.tileSize = new Vector3(1, 1, 0);
        map.data.tilePrefabs = new GameObject[1];
        LayerInfo info = new LayerInfo();
        info.generateCollider = true;
        info.m_RenderQueue = 3000;
        map.data.Layers = new LayerInfo[] { info };
        // The 2 by 1 partition matches the layer's divX and divY, so both tiles fall in the one
        // chunk that GetChunk(0, 0) returns.
        map.partitionSizeX = 2;
        map.partitionSizeY = 1;

        SpriteChunk chunk = new SpriteChunk();
        chunk.gameObject = new GameObject("Chunk");
        chunk.gameObject.AddComponent<MeshFilter>();
        chunk.gameObject.AddComponent<MeshRenderer>();
        chunk.spriteIds = new int[] { 0, 0 };
        chunk.spriteOrientations = new int[] { 0, secondOrientation };
        Layer layer = new Layer();
        layer.divX = 2;
        layer.divY = 1;
        layer.numColumns = 1;
        layer.numRows = 1;
        layer.spriteChannel.chunks = new SpriteChunk[] { chunk };
        map.Layers = new Layer[] { layer };
        return map;
    }

    [Fact]
    public void RenderMeshBuilder_BuildsTheChunkMeshWithUvsPerOrientation()
    {
        // The second tile is flipped horizontally (bit 1) and turned by 90 degrees (bit 4).
        tk2dTileMap map = TwoTileMap(1 | 4);
        RenderMeshBuilder.Build(map, false, true);

        SpriteChunk chunk = map.Layers[0].GetChunk(0, 0);
        Mesh mesh = chunk.gameObject.GetComponent<MeshFilter>().sharedMesh;
        Assert.Same(chunk.mesh, mesh);
        // The first tile keeps UV order 0,1,2,3, while the flipped second tile swaps each
        // left/right pair to 1,0,3,2.
        Assert.Equal(new Vector2[] { s_Uvs[0], s_Uvs[1], s_Uvs[2], s_Uvs[3], s_Uvs[1], s_Uvs[0], s_Uvs[3], s_Uvs[2] }, mesh.uv);
        Vector3[] v = mesh.vertices;
        Assert.Equal(8, v.Length);
        // (-0.5, -0.5) turned by 90 degrees is (0.5, -0.5), at the second tile's origin (1, 0).
        Assert.True(Vector3.Distance(new Vector3(1.5f, -0.5f, 0), v[4]) < 0.0001f);
        // The second quad's indices are the first quad's indices plus its vertex offset of 4.
        Assert.Equal(new int[] { 0, 1, 2, 2, 1, 3, 4, 5, 6, 6, 5, 7 }, mesh.GetTriangles(0));
        Assert.Equal(3000, chunk.gameObject.renderer.sharedMaterials[0].renderQueue);
    }

    [Fact]
    public void ColliderBuilder_WeldsSharedCornersAndDropsTheSharedFaces()
    {
        tk2dTileMap map = TwoTileMap(0);
        ColliderBuilder.Build(map);

        SpriteChunk chunk = map.Layers[0].GetChunk(0, 0);
        // Two boxes of 8 corners share 4; of their 16 triangles, the 2 + 2 on the touching side go.
        Assert.Equal(12, chunk.colliderMesh.vertices.Length);
        // 16 - 4 = 12 triangles remain, so 12 × 3 = 36 indices.
        Assert.Equal(36, chunk.colliderMesh.triangles.Length);
        Assert.Same(chunk.colliderMesh, chunk.gameObject.GetComponent<MeshCollider>().sharedMesh);
        // Every index being below 12 shows that each triangle was remapped onto the welded vertex
        // list.
        foreach (int i in chunk.colliderMesh.triangles)
            Assert.InRange(i, 0, 11);
    }
}
