// Stands in for the 2D Toolkit (tk2d) plug-in: the vertex colours of a tile map, in ColorChunks
// laid out like the layer's chunks (data only).
using UnityEngine;

namespace tk2dRuntime.TileMap
{
    [System.Serializable]
    public class ColorChannel
    {
        public Color clearColor = Color.white;
        public int numColumns = 0;
        public ColorChunk[] chunks = new ColorChunk[0];

        /// <summary>
        /// Null outside the channel's chunks.
        /// </summary>
        public ColorChunk GetChunk(int x, int y)
        {
            int idx = y * numColumns + x;
            if (idx < 0 || idx >= chunks.Length)
                return null;
            return chunks[idx];
        }

        /// <summary>
        /// True when no chunk holds colours.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                foreach (ColorChunk chunk in chunks)
                    if (!chunk.Empty)
                        return false;
                return true;
            }
        }
    }
}
