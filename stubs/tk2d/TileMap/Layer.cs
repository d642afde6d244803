// Stands in for the 2D Toolkit (tk2d) plug-in: one layer of a tile map, split into chunks of
// divX x divY tiles laid out in numColumns x numRows (data only).
namespace tk2dRuntime.TileMap
{
    [System.Serializable]
    public class Layer
    {
        public int divX;
        public int divY;
        public int numColumns;
        public int numRows;
        public SpriteChannel spriteChannel = new SpriteChannel();

        public SpriteChunk GetChunk(int x, int y)
        {
            return spriteChannel.chunks[y * numColumns + x];
        }

        /// <summary>
        /// True when no chunk holds a tile.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                foreach (SpriteChunk chunk in spriteChannel.chunks)
                    if (!chunk.IsEmpty)
                        return false;
                return true;
            }
        }
    }
}
