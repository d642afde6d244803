// Stands in for the 2D Toolkit (tk2d) plug-in: the tile loop order of the mesh builder.
namespace tk2dRuntime.TileMap
{
    public static class BuilderUtil
    {
        /// <summary>
        /// Loop bounds over a w x h chunk starting at the sort method's corner (y = 0 is the bottom
        /// row): x runs from x0 by dx until it equals x1, y likewise.
        /// </summary>
        public static void GetLoopOrder(tk2dTileMapData.SortMethod sortMethod, int w, int h, out int x0, out int y0, out int dx, out int dy, out int x1, out int y1)
        {
            bool fromRight = sortMethod == tk2dTileMapData.SortMethod.BottomRight || sortMethod == tk2dTileMapData.SortMethod.TopRight;
            bool fromTop = sortMethod == tk2dTileMapData.SortMethod.TopLeft || sortMethod == tk2dTileMapData.SortMethod.TopRight;

            if (fromRight) { x0 = w - 1; dx = -1; x1 = -1; }
            else { x0 = 0; dx = 1; x1 = w; }

            if (fromTop) { y0 = h - 1; dy = -1; y1 = -1; }
            else { y0 = 0; dy = 1; y1 = h; }
        }
    }
}
