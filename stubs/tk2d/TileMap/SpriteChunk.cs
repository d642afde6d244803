// Stands in for the 2D Toolkit (tk2d) plug-in, in the project's customised version: one chunk of a
// tile-map layer, with its tiles, its object and its meshes (data only).
using UnityEngine;

namespace tk2dRuntime.TileMap
{
    [System.Serializable]
    public class SpriteChunk
    {
        public GameObject gameObject;
        public Mesh mesh;
        public Mesh colliderMesh;
        public MeshCollider meshCollider;
        /// <summary>
        /// Sprite id per tile, row by row; negative for no tile.
        /// </summary>
        public int[] spriteIds = new int[0];
        /// <summary>
        /// Flip and rotation bits per tile (customised tk2d).
        /// </summary>
        public int[] spriteOrientations = new int[0];

        private bool m_Dirty = false;

        public bool Dirty
        {
            get { return m_Dirty; }
            set { m_Dirty = value; }
        }

        /// <summary>
        /// True when no tile of the chunk holds a sprite.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                foreach (int id in spriteIds)
                    if (id >= 0)
                        return false;
                return true;
            }
        }

        /// <summary>
        /// Drops the collider mesh and the mesh collider of the chunk.
        /// </summary>
        public void DestroyColliderData(tk2dTileMap tileMap)
        {
            if (colliderMesh != null)
                Object.DestroyImmediate(colliderMesh);
            colliderMesh = null;
            if (meshCollider != null)
                Object.DestroyImmediate(meshCollider);
            meshCollider = null;
        }
    }
}
