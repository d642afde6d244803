using UnityEngine;
using CannonCracker.Core.Generals;

/// <summary>
/// CGuiImage is a UnityGui (Sprite) that represents a single image. This class is to be inherited if a class requires
/// defined behaviour. In order to use this class please derive from it rather than from UnityGui itself.
/// </summary>
[ExecuteInEditMode]
public class CGuiImage : CGuiElement
{
	protected tk2dBaseSprite m_Sprite = null;
	public tk2dSprite Sprite
	{
		get {
			if(m_Sprite == null)
				m_Sprite = gameObject.GetComponent<tk2dSprite>();
			// Returns null when m_Sprite holds a different tk2d sprite type, such as a sliced
			// sprite.
			return m_Sprite as tk2dSprite;
		}
		set {
			m_Sprite = value;
		}
	}
	// workaround
	public void RecalculateSize()
	{
		// Requires m_Sprite to be set already, either by Start or by the Sprite getter. Width
		// comes from positions 1-0 and height from 2-1, times the sprite scale.
		if(m_Sprite != null)
		{
			tk2dSpriteDefinition spriteDefinition = m_Sprite.collection.spriteDefinitions[m_Sprite.spriteId];
			if(spriteDefinition != null && spriteDefinition.positions.Length >= 4)
			{
				Vector3 _vec = new Vector3();
				_vec.x = (spriteDefinition.positions[1].x - spriteDefinition.positions[0].x) * m_Sprite.scale.x;
				_vec.y = (spriteDefinition.positions[2].y - spriteDefinition.positions[1].y) * m_Sprite.scale.y;
				_vec.z = 0.0f;
				Size = _vec;
			}
		}
	}

	// Instantiate mesh!
	public void InstantiateMesh()
	{
		// Gives this object its own copy of the mesh, so later vertex edits leave the shared mesh
		// untouched.
		GetComponent<MeshFilter>().mesh = Object.Instantiate( GetComponent<MeshFilter>().sharedMesh ) as Mesh;
	}

	public override void Start()
	{
		// check if the sprite is there, else add it
		CheckAndAddComponent();
		base.Start();
	}
	
	protected virtual void CheckAndAddComponent()
	{
		m_Sprite = gameObject.GetComponent<tk2dSprite>();
		if(m_Sprite == null)
			m_Sprite = gameObject.AddComponent<tk2dSprite>();
	}
	
	public void ScaleToHSize( float _fSizeH)
	{
		// Uniform scaling, so both axes change. For example, size 100 with a target of 50 gives a
		// factor of 0.5. m_vSize.x must be nonzero.
		float fFactor = _fSizeH / m_vSize.x;
		m_Sprite.scale = m_Sprite.scale * fFactor;
	}
	
	public void ScaleToVSize( float _fSizeV)
	{
		float fFactor = _fSizeV / m_vSize.y;
		m_Sprite.scale = m_Sprite.scale * fFactor;
	}

	public override void UpdateVertices ()
    {
		if(m_Sprite != null)
		{
			m_Sprite.AnchorOffset = GetRelativeAnchor();
			//correct according to scale
			m_Sprite.AnchorOffset = new Vector3(	m_Sprite.AnchorOffset.x / m_Sprite.scale.x,
													m_Sprite.AnchorOffset.y / m_Sprite.scale.y,
													m_Sprite.AnchorOffset.z / m_Sprite.scale.z);

			m_Sprite.UpdateVertices();
		}
    }
}
