/*
 * Shows a value as a partly filled quad by rewriting a mesh's UVs and vertices from copies taken
 * at setup. Init takes either a mesh, or a tk2dSprite whose MeshFilter mesh is used. PostInit then
 * snapshots the original UVs and vertices, resolves an autodetected UV direction and measures the
 * quad. SetValue maps a raw value through SetBorders into 0..1, and the SetValueNormalized
 * overloads map that through SetNormalizedBorders before moving one edge, or both edges for a
 * segment. Border changes take effect on the next value call.
 */
using UnityEngine;


public class CProgressBar
{
	/// <summary>
	/// Snapshots from PostInit; every value call builds from these, so repeated calls never
	/// accumulate.
	/// </summary>
	protected	Vector2[]	m_OrigUVs = null;
	protected	Vector3[]	m_OrigVerts = null;
	/// <summary>
	/// Quad extents measured in PostInit, used as the full-length step when the fill amount is 1.
	/// </summary>
	protected	Vector2		m_UVSize = Vector2.zero;
	protected	Vector2		m_VertSize = Vector2.zero;

	protected	bool 		m_bInverse = false;
	protected	EUVMode 	m_eUVMode = EUVMode.GROW_LEFT_TO_RIGHT;
	protected	EVertMode	m_eVertMode = EVertMode.GROW_LEFT_TO_RIGHT;
	
	protected	float		m_fMinNormalized = 0f;
	protected	float		m_fMaxNormalized = 1f;
	protected	float		m_fDifNormalized = 1f;
	
	protected	float		m_fMin = 0f;
	protected	float		m_fMax = 100f;
	protected	float		m_fDif = 100f;

	protected	Mesh		m_Mesh = null;
	protected	tk2dSprite	m_Bar = null;

	public void Init(Mesh _Mesh, bool _bInverse, EUVMode _eUVMode, EVertMode _eVertMode)
	{
		m_bInverse 		= _bInverse;
		m_eVertMode		= _eVertMode;
		m_eUVMode 		= _eUVMode;
		m_Mesh			= _Mesh;
		
		PostInit();
	}
	
	public void Init(tk2dSprite _Sprite, bool _bInverse, EUVMode _eUVMode, EVertMode _eVertMode)
	{
		m_bInverse = _bInverse;
		m_eVertMode = _eVertMode;
		m_Bar = _Sprite;
		m_eUVMode = _eUVMode;
		
		PostInit();
	}
	
	private void PostInit()
	{
		// For a sprite, the mesh comes from its MeshFilter; without one, setup stops after logging
		// the error and nothing is snapshotted.
		if (m_OrigUVs == null && m_Mesh == null && m_Bar != null)
		{
			if (m_OrigUVs == null)
			{
				MeshFilter meshFilter = m_Bar.gameObject.GetComponent<MeshFilter>();
				if (meshFilter != null)
					m_Bar.Mesh = meshFilter.mesh;
				else
				{
					CDralaviaDebug.LogError("CCCLifeBar.PostInit failed for object: " + m_Bar.name);
					return;
				}
			}
		}
		
		if (m_Mesh == null)
			m_Mesh = m_Bar.Mesh;
		
		m_OrigUVs = new Vector2[m_Mesh.uv.Length];
		m_Mesh.uv.CopyTo(m_OrigUVs, 0);
		
		// When the first two UVs share x, horizontal bars get UV mode TOP_TO_BOTTOM and vertical
		// bars LEFT_TO_RIGHT. Otherwise the UV mode matches the bar's own axis.
		if (m_eUVMode == EUVMode.GROW_AUTODETECT)
		{
			if (m_OrigUVs.Length > 2)
			{
				if (m_eVertMode == EVertMode.GROW_LEFT_TO_RIGHT || m_eVertMode == EVertMode.GROW_RIGHT_TO_LEFT)
				{
					if (Mathf.Approximately(m_OrigUVs[0].x, m_OrigUVs[1].x))
						m_eUVMode = EUVMode.GROW_TOP_TO_BOTTOM;
					else
						m_eUVMode = EUVMode.GROW_LEFT_TO_RIGHT;
				}
				else
				{
					if (Mathf.Approximately(m_OrigUVs[0].x, m_OrigUVs[1].x))
						m_eUVMode = EUVMode.GROW_LEFT_TO_RIGHT;
					else
						m_eUVMode = EUVMode.GROW_TOP_TO_BOTTOM;
				}
			}
		}
		
		// For UVs (0,0), (1,0), (0,1), (1,1) the first try gives 0 for both sizes, so the fallback
		// gives x = 1 and y = 1.
		m_UVSize.x = m_OrigUVs[2].x - m_OrigUVs[0].x;
		m_UVSize.y = m_OrigUVs[1].y - m_OrigUVs[0].y;
		if (m_UVSize.x == 0 || m_UVSize.y == 0)
		{
			m_UVSize.x = m_OrigUVs[1].x - m_OrigUVs[0].x;
			m_UVSize.y = m_OrigUVs[2].y - m_OrigUVs[0].y;
		}
		
		m_OrigVerts = new Vector3[m_Mesh.vertices.Length];
		m_Mesh.vertices.CopyTo(m_OrigVerts, 0);
		
		// Height is vertex 0's y minus vertex 2's y; the vertical modes subtract it from vertex 0
		// or add it to vertex 2.
		m_VertSize.x = m_OrigVerts[1].x - m_OrigVerts[0].x;
		m_VertSize.y = m_OrigVerts[0].y - m_OrigVerts[2].y;
	}

	/// <summary>
	/// Maps the value between the borders from SetBorders. With the defaults 0..100, a value of 50 becomes 0.5.
	/// </summary>
	public void SetValue(float _fValue)
	{
		float val = _fValue - m_fMin;
		val = val / (m_fMax - m_fMin);
		
		SetValueNormalized(val);
	}
	
	public void SetValueNormalized(float _fValue)
	{
		// With normalized borders 0.1 to 0.9, an input of 0.5 gives 0.5 and an input of 0 gives
		// 0.1.
		float val = m_fMinNormalized + m_fDifNormalized * _fValue;
		
		// Inverse flips the fill amount, so 0.3 draws as 0.7.
		if (m_bInverse)
			val = 1f - val;
		
		//UV
		Vector2[] UV = new Vector2[4];
		switch(m_eUVMode)
		{
		   case EUVMode.GROW_TOP_TO_BOTTOM:
			   // When UVs 0 and 2 share y, the moving pair is 1 and 3; otherwise 0 and 1 stay and
			   // 2 and 3 move.
			   if (m_OrigUVs[0].y == m_OrigUVs[2].y)
			   {
				    UV[0] = m_OrigUVs[0];
					UV[1] = new Vector2(m_OrigUVs[0].x + 0f * m_UVSize.x, m_OrigUVs[0].y + val * m_UVSize.y);
					UV[2] = m_OrigUVs[2];
					UV[3] = new Vector2(m_OrigUVs[2].x + 0f * m_UVSize.x, m_OrigUVs[2].y + val * m_UVSize.y);
			   }
			   else
			   {
					UV[0] = m_OrigUVs[0];
					UV[1] = m_OrigUVs[1];
					UV[2] = new Vector2(m_OrigUVs[0].x + 0f * m_UVSize.x, m_OrigUVs[0].y + val * m_UVSize.y);
					UV[3] = new Vector2(m_OrigUVs[1].x + 0f * m_UVSize.x, m_OrigUVs[1].y + val * m_UVSize.y);
			   }
			   
			   break;
			   
		   case EUVMode.GROW_LEFT_TO_RIGHT:
			   // Same layout test along x: if UVs 0 and 1 share x, 2 and 3 move; otherwise 1 and 3
			   // move.
			   if (m_OrigUVs[0].x == m_OrigUVs[1].x)
			   {
				    UV[0] = m_OrigUVs[0];
					UV[1] = m_OrigUVs[1];
					UV[2] = new Vector2(m_OrigUVs[0].x + val * m_UVSize.x, m_OrigUVs[0].y + 0f * m_UVSize.y);
					UV[3] = new Vector2(m_OrigUVs[1].x + val * m_UVSize.x, m_OrigUVs[1].y + 0f * m_UVSize.y);
			   }
			   else
			   {
					UV[0] = m_OrigUVs[0];
					UV[1] = new Vector2(m_OrigUVs[0].x + val * m_UVSize.x, m_OrigUVs[0].y + 0f * m_UVSize.y);
					UV[2] = m_OrigUVs[2];
					UV[3] = new Vector2(m_OrigUVs[2].x + val * m_UVSize.x, m_OrigUVs[2].y + 0f * m_UVSize.y);
			   }
			   
			   break;
		}
		
		m_Mesh.uv = UV;
		
		
		//Vert
		Vector3[] Verts = new Vector3[4];
		switch(m_eVertMode)
		{
			case EVertMode.GROW_LEFT_TO_RIGHT:
				Verts[0] = m_OrigVerts[0];
				// Vertices 0 and 2 anchor the left edge; with width 4 starting at x = -2 and a
				// fill of 0.25, vertices 1 and 3 move to x = -1.
				Verts[1] = new Vector2(m_OrigVerts[0].x + val * m_VertSize.x, m_OrigVerts[0].y);
				Verts[2] = m_OrigVerts[2];
				Verts[3] = new Vector2(m_OrigVerts[2].x + val * m_VertSize.x, m_OrigVerts[2].y);
				break;
			
			case EVertMode.GROW_BOTTOM_TO_TOP:
				Verts[0] = m_OrigVerts[0];
				Verts[1] = m_OrigVerts[1];
				// Subtracts because height is measured downward from vertex 0; a fill of 1 puts
				// vertices 2 and 3 at vertex 2's original y.
				Verts[2] = new Vector2(m_OrigVerts[0].x + 0f * m_VertSize.x, m_OrigVerts[0].y - val * m_VertSize.y);
				Verts[3] = new Vector2(m_OrigVerts[1].x + 0f * m_VertSize.x, m_OrigVerts[1].y - val * m_VertSize.y);
				break;
			
			case EVertMode.GROW_RIGHT_TO_LEFT:
				// Anchors the right edge on vertices 1 and 3 and pulls 0 and 2 leftward from it.
				Verts[0] = new Vector2(m_OrigVerts[1].x - val * m_VertSize.x, m_OrigVerts[1].y);
				Verts[1] = m_OrigVerts[1];
				Verts[2] = new Vector2(m_OrigVerts[3].x - val * m_VertSize.x, m_OrigVerts[3].y);
				Verts[3] = m_OrigVerts[3];
				break;
			
			case EVertMode.GROW_TOP_TO_BOTTOM:
				// Anchors vertices 2 and 3 and raises 0 and 1 from them; a fill of 1 restores
				// vertex 0's original y.
				Verts[0] = new Vector2(m_OrigVerts[2].x + 0f * m_VertSize.x, m_OrigVerts[2].y + val * m_VertSize.y);
				Verts[1] = new Vector2(m_OrigVerts[3].x + 0f * m_VertSize.x, m_OrigVerts[3].y + val * m_VertSize.y);
				Verts[2] = m_OrigVerts[2];
				Verts[3] = m_OrigVerts[3];
				break;
		}
	
		m_Mesh.vertices = Verts;
	}
	
	/// <summary>
	/// Draws only the segment between two fill amounts, placing both edges from the snapshot
	/// instead of one.
	/// </summary>
	public void SetValueNormalized(float _fValueMin, float _fValueMax)
	{
		float valMax = m_fMinNormalized + m_fDifNormalized * _fValueMax;
		float valMin = m_fMinNormalized + m_fDifNormalized * _fValueMin;
		
		// Inverting both ends turns the segment around, so the ends swap to keep min below max.
		if (m_bInverse)
		{
			// With min 0.2 and max 0.5, the inverted ends are 0.5 and 0.8.
			float valInverseMax = 1f - valMin;
			valMin = 1f - valMax;
			valMax = valInverseMax;
		}
		
		//UV
		Vector2[] UV = new Vector2[4];
		switch(m_eUVMode)
		{
			case EUVMode.GROW_TOP_TO_BOTTOM:
				// Uses UVs 0 and 2 as the column bases with no layout test, unlike the
				// single-value version.
				UV[0] = new Vector2(m_OrigUVs[0].x + 0f * m_UVSize.x, m_OrigUVs[0].y + valMin * m_UVSize.y);
				UV[1] = new Vector2(m_OrigUVs[0].x + 0f * m_UVSize.x, m_OrigUVs[0].y + valMax * m_UVSize.y);
				UV[2] = new Vector2(m_OrigUVs[2].x + 0f * m_UVSize.x, m_OrigUVs[2].y + valMin * m_UVSize.y);
				UV[3] = new Vector2(m_OrigUVs[2].x + 0f * m_UVSize.x, m_OrigUVs[2].y + valMax * m_UVSize.y);
				break;
				
			case EUVMode.GROW_LEFT_TO_RIGHT:
				if (m_OrigUVs[0].x == m_OrigUVs[1].x)
				{
					UV[0] = new Vector2(m_OrigUVs[0].x + valMin * m_UVSize.x, m_OrigUVs[0].y);
					UV[1] = new Vector2(m_OrigUVs[1].x + valMin * m_UVSize.x, m_OrigUVs[1].y);
					UV[2] = new Vector2(m_OrigUVs[0].x + valMax * m_UVSize.x, m_OrigUVs[0].y);
					UV[3] = new Vector2(m_OrigUVs[1].x + valMax * m_UVSize.x, m_OrigUVs[1].y);
				}
				else
				{
					UV[0] = new Vector2(m_OrigUVs[0].x + valMin * m_UVSize.x, m_OrigUVs[0].y);
					UV[1] = new Vector2(m_OrigUVs[0].x + valMax * m_UVSize.x, m_OrigUVs[0].y);
					UV[2] = new Vector2(m_OrigUVs[2].x + valMin * m_UVSize.x, m_OrigUVs[2].y);
					UV[3] = new Vector2(m_OrigUVs[2].x + valMax * m_UVSize.x, m_OrigUVs[2].y);
				}
				
				break;
		}
		
		m_Mesh.uv = UV;
		
		
		//Vert
		Vector3[] Verts = new Vector3[4];
		switch(m_eVertMode)
		{
			case EVertMode.GROW_LEFT_TO_RIGHT:
				// Both edges are placed from the x of vertices 0 and 2; min 0.25 and max 0.75 over
				// width 4 from x = -2 give edges at -1 and 1.
				Verts[0] = new Vector2(m_OrigVerts[0].x + valMin * m_VertSize.x, m_OrigVerts[0].y);
				Verts[1] = new Vector2(m_OrigVerts[0].x + valMax * m_VertSize.x, m_OrigVerts[0].y);
				Verts[2] = new Vector2(m_OrigVerts[2].x + valMin * m_VertSize.x, m_OrigVerts[2].y);
				Verts[3] = new Vector2(m_OrigVerts[2].x + valMax * m_VertSize.x, m_OrigVerts[2].y);
				break;
				
			case EVertMode.GROW_BOTTOM_TO_TOP:
				Verts[0] = new Vector2(m_OrigVerts[0].x + 0f * m_VertSize.x, m_OrigVerts[0].y - valMin * m_VertSize.y);
				Verts[1] = new Vector2(m_OrigVerts[1].x + 0f * m_VertSize.x, m_OrigVerts[1].y - valMin * m_VertSize.y);
				Verts[2] = new Vector2(m_OrigVerts[0].x + 0f * m_VertSize.x, m_OrigVerts[0].y - valMax * m_VertSize.y);
				Verts[3] = new Vector2(m_OrigVerts[1].x + 0f * m_VertSize.x, m_OrigVerts[1].y - valMax * m_VertSize.y);
				break;
				
			case EVertMode.GROW_RIGHT_TO_LEFT:
				// Measured leftward from the right edge, so the larger fraction gives the leftmost
				// edge.
				Verts[0] = new Vector2(m_OrigVerts[1].x - valMax * m_VertSize.x, m_OrigVerts[1].y);
				Verts[1] = new Vector2(m_OrigVerts[1].x - valMin * m_VertSize.x, m_OrigVerts[1].y);
				Verts[2] = new Vector2(m_OrigVerts[3].x - valMax * m_VertSize.x, m_OrigVerts[3].y);
				Verts[3] = new Vector2(m_OrigVerts[3].x - valMin * m_VertSize.x, m_OrigVerts[3].y);
				break;
				
			case EVertMode.GROW_TOP_TO_BOTTOM:
				Verts[0] = new Vector2(m_OrigVerts[2].x + 0f * m_VertSize.x, m_OrigVerts[2].y + valMax * m_VertSize.y);
				Verts[1] = new Vector2(m_OrigVerts[3].x + 0f * m_VertSize.x, m_OrigVerts[3].y + valMax * m_VertSize.y);
				Verts[2] = new Vector2(m_OrigVerts[2].x + 0f * m_VertSize.x, m_OrigVerts[2].y + valMin * m_VertSize.y);
				Verts[3] = new Vector2(m_OrigVerts[3].x + 0f * m_VertSize.x, m_OrigVerts[3].y + valMin * m_VertSize.y);
				break;
		}
	
		m_Mesh.vertices = Verts;
	}
	
	/// <summary>
	/// Restricts the drawn range: borders 0.1 and 0.9 make inputs 0..1 fill from 10% to 90%.
	/// </summary>
	public void SetNormalizedBorders(float _fMin, float _fMax)
	{
		m_fMinNormalized = _fMin;
		m_fMaxNormalized = _fMax;
		m_fDifNormalized = m_fMaxNormalized - m_fMinNormalized;
	}
	
	/// <summary>
	/// Raw-value range used by SetValue; the default 0..100 applies until this is called.
	/// </summary>
	public void SetBorders(float _fMin, float _fMax)
	{
		m_fMin = _fMin;
		m_fMax = _fMax;
		m_fDif = m_fMax - m_fMin;
	}
}
