/*
 * Image element backed by a sliced sprite instead of a plain sprite. It finds or adds that sprite
 * at start and places it from the element's anchor, like the base class does.
 */
using UnityEngine;
using CannonCracker.Core.Generals;

public class CGuiImageSliced : CGuiImage
{
	public tk2dSlicedSprite SlicedSprite
	{
		get {
			if(m_Sprite == null)
				m_Sprite = gameObject.GetComponent<tk2dSlicedSprite>();
			// Because the cast uses as, this returns null when the cached sprite is not a sliced
			// sprite.
			return m_Sprite as tk2dSlicedSprite;
		}
		set {
			m_Sprite = value;
		}
	}

	protected override void CheckAndAddComponent ()
	{
		m_Sprite = gameObject.GetComponent<tk2dSlicedSprite>();
		if(m_Sprite == null)
			m_Sprite = gameObject.AddComponent<tk2dSlicedSprite>();
	}
	
	public override void UpdateVertices ()
    {
		if(m_Sprite != null)
		{
			// The anchor is divided by the sprite's scale, so an anchor x of 10 at scale 2 becomes
			// an offset of 5.
			m_Sprite.AnchorOffset = GetRelativeAnchor();
			//correct according to scale
			m_Sprite.AnchorOffset = new Vector3(	m_Sprite.AnchorOffset.x / m_Sprite.scale.x,
													m_Sprite.AnchorOffset.y / m_Sprite.scale.y,
													m_Sprite.AnchorOffset.z / m_Sprite.scale.z);

			m_Sprite.UpdateVertices();
		}
    }
}
