using System;

namespace tk2dRuntime.TileMap
{
	// Store per generated layer information
	[Serializable]
	public class LayerSprites
	{
		// Sprite identifiers per cell in a layer
		public int[] spriteIds;
		
		/// <summary>
		/// Starts empty rather than null, so the array can be read before any ids are stored.
		/// </summary>
		public LayerSprites() { spriteIds = new int[0]; }
	}
}
