/*
 * Serializable array of Color32 values with a dirty flag; a chunk counts as empty while the array
 * has no entries.
 */
using System;
using UnityEngine;

namespace tk2dRuntime.TileMap
{
	[Serializable]
	public class ColorChunk 
	{
		public Color32[] colors;
		
		private bool m_dirty = false;
		public bool Dirty { get { return m_dirty; } set { m_dirty = value; } }
		
		public ColorChunk() { colors = new Color32[0]; }
		public bool Empty { get { return colors.Length == 0; } }
	}
}
