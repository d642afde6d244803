/*
 * Serializable array of SpriteChunk objects, which starts as an empty array rather than null.
 */
using System;
using UnityEngine;

namespace tk2dRuntime.TileMap
{
	[Serializable]
	public class SpriteChannel 
	{
		public SpriteChunk[] chunks;
		public SpriteChannel() { chunks = new SpriteChunk[0]; }
	}
}
