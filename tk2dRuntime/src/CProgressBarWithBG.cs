/*
 * Pairs a progress bar with a background element, either a CGuiImage or a tk2dBaseSprite. Each
 * Init overload stores the background and then hands the bar mesh or sprite to the base class
 * Init. Visible and Transform act on whichever background is set, checking the GUI image first.
 */
using UnityEngine;

public class CProgressBarWithBG : CProgressBar
{
    private CGuiImage m_BackgroundImage;
    private tk2dBaseSprite m_BackgroundSprite;

    public void Init(CGuiImage _Background, Mesh _BarMesh, bool _bInverse, EUVMode _eUVMode, EVertMode _eVertMode)
    {
        m_BackgroundImage = _Background;

        Init(_BarMesh, _bInverse, _eUVMode, _eVertMode);
    }

    public void Init(CGuiImage _Background, tk2dSprite _BarSprite, bool _bInverse, EUVMode _eUVMode, EVertMode _eVertMode)
    {
        m_BackgroundImage = _Background;

        Init(_BarSprite, _bInverse, _eUVMode, _eVertMode);
    }

    /// <summary>
    /// A sliced image is only reported through the error log; the call still goes on and passes its
    /// Sprite to the base Init.
    /// </summary>
    public void Init(CGuiImage _Background, CGuiImage _BarSprite, bool _bInverse, EUVMode _eUVMode, EVertMode _eVertMode)
    {
        if (_BarSprite as CGuiImageSliced != null)
            CDralaviaDebug.LogError("CProgressBarWithBG only works with guiimages not with guiimagesliced as progressbar-sprite!!!");

        m_BackgroundImage = _Background;

        Init(_BarSprite.Sprite, _bInverse, _eUVMode, _eVertMode);
    }

    /// <summary>
    /// Only this overload fills m_BackgroundSprite, so Visible and Transform use it only when no
    /// background image is set.
    /// </summary>
    public void Init(tk2dBaseSprite _Background, tk2dSprite _BarSprite, bool _bInverse, EUVMode _eUVMode, EVertMode _eVertMode)
    {
        m_BackgroundSprite = _Background;

        Init(_BarSprite, _bInverse, _eUVMode, _eVertMode);
    }

    public bool Visible
    {
        get
        {
            // With neither background set, the bar reports itself hidden.
            if (m_BackgroundImage)
                return m_BackgroundImage.RenderActive;
            else if (m_BackgroundSprite)
                return m_BackgroundSprite.renderer.enabled;
            else
                return false;
        }
        set
        {
            // For a GUI image, both RenderActive and Enabled follow the value and the bar is left
            // as it is; only the sprite branch also toggles the bar's renderer.
            if (m_BackgroundImage)
            {
                m_BackgroundImage.RenderActive = value;
                m_BackgroundImage.Enabled = value;
            }
            else if (m_BackgroundSprite)
            {
                m_BackgroundSprite.renderer.enabled = value;
                if (m_Bar != null)
                    m_Bar.renderer.enabled = value;
            }
        }
    }

    public Transform Transform
    {
        get
        {
            if (m_BackgroundImage != null)
                return m_BackgroundImage.transform;
            else if (m_BackgroundSprite)
                return m_BackgroundSprite.transform;
            else
                return null;
        }
    }

    public CGuiImage BackgroundImage
    {
        get
        {
            return m_BackgroundImage;
        }
        set
        {
            m_BackgroundImage = value;
        }
    }
}
