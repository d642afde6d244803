// Stands in for the 2D Toolkit (tk2d) plug-in, in the project's customised version: the settings
// of one tile-map layer (data only).
namespace tk2dRuntime.TileMap
{
    [System.Serializable]
    public class LayerInfo
    {
        public bool useColor;
        public bool generateCollider;
        /// <summary>
        /// Outside edit mode no mesh is built for the layer (customised tk2d).
        /// </summary>
        public bool skipMeshGeneration;
        /// <summary>
        /// Render queue given to the layer's materials (customised tk2d).
        /// </summary>
        public int m_RenderQueue;
    }
}
