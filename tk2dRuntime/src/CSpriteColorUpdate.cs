/*
 * Watches the tk2dSprite on this object every frame, in the editor as well, and calls UpdateColors
 * or UpdateVertices only when its color or scale differs from the last value seen.
 */
using UnityEngine;

 
[AddComponentMenu("2D Toolkit/dralavia/tk2dSpriteUpdater")]
[System.Serializable]
[ExecuteInEditMode]
public class CSpriteColorUpdate : MonoBehaviour 
{
    
    private tk2dSprite m_Sprite = null;
    /// <summary>
    /// A starting value the sprite rarely has, so the first check usually refreshes colors.
    /// </summary>
    private Color m_Color = new Color(1, 0, 1, 0);	// invalid color
    private Vector3 m_Scale = new Vector3(1, 1, 1);

	void Update()
	{
        if (m_Sprite==null)
		{
            m_Sprite = gameObject.GetComponent<tk2dSprite>();
            if (m_Sprite != null)
                m_Scale = m_Sprite.scale;
		}

        if (m_Sprite !=null) 
        { 
		if (m_Sprite.color != m_Color)
		{
			m_Sprite.UpdateColors();
			m_Color = m_Sprite.color;
		}
		
		if (m_Sprite.scale != m_Scale)
		{
			m_Sprite.UpdateVertices();
			m_Scale = m_Sprite.scale;
		}
        }
    }
}
