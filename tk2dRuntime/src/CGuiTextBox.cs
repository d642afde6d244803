/*
 * Shows text through a tk2dTextMesh on the same object, with a CGuiTextComponent as the preferred
 * data source. Start finds or adds both components, sizes and anchors the mesh from the element's
 * layout, and copies the component's text into the mesh. The Text setter calls Start first, so it
 * works before Unity has started the object. Resize and vertex updates pass the element's size and
 * anchor on to the mesh, and FitToSize shrinks the text until it fits.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CGuiTextBox : CGuiElement 
{
    public tk2dTextMesh m_TextMesh;
    public CGuiTextComponent m_TextComponent;           // dynamically assigned data source

    private bool m_bStarted = false;

    // Properties

    public Vector3 Scale
    {
        get 
        {
            if(m_TextMesh!=null)
                return m_TextMesh.scale; 
            
            // Without a mesh, Scale reads as zero and Color as magenta.
            return Vector3.zero; 
        
        }
        
        set
        {
            if (m_TextMesh != null) 
            {
                m_TextMesh.scale = value;
                m_TextMesh.Commit();
            }
        }

    }

    public Color Color 
    {
        get
        {
            if(m_TextMesh!=null)
                return m_TextMesh.color;

            return Color.magenta;
        }

        set
        {
            if (m_TextMesh != null) 
            {
                m_TextMesh.color = value;
                m_TextMesh.Commit();
            }
        }

    }

    public string Text 
    {
        get 
        {
            if (m_TextComponent != null)
                return m_TextComponent.Text;
            else if (m_TextMesh != null)
                return m_TextMesh.text;
            return null;
        }
        set
        {
            // Start is guarded by m_bStarted, so components are created and wired only on first
            // use.
            Start();
            if (m_TextComponent != null)
                m_TextComponent.Text = value;
            else if (m_TextMesh != null)
            {
                m_TextMesh.text = value;
                m_TextMesh.Commit();
            }
        }
    }

    public int LocaId
    {
        get
        {
            // Uses Unity's object truth test, so a destroyed component counts as absent and LocaId
            // reads 0.
            if(m_TextComponent)
            {
                return m_TextComponent.LocaId;
            }
            return 0;
        }
        set
        {
            if (m_TextComponent)
            {
                m_TextComponent.LocaId = value;
            }
        }
    }


    // Methods

    override public void Start()
    {
        if (m_bStarted)
            return;

        // ExecuteInEditMode means this also runs in the editor.
        m_TextMesh = gameObject.GetComponent<tk2dTextMesh>();
        if (m_TextMesh == null)
            m_TextMesh = gameObject.AddComponent<tk2dTextMesh>();

        m_TextMesh.AnchorOffset = GetRelativeAnchor();
        m_TextMesh.TextArea = Size;
 
        //Set component for text
        m_TextComponent= gameObject.GetComponent<CGuiTextComponent>();
        if (m_TextComponent == null)
            m_TextComponent = gameObject.AddComponent<CGuiTextComponent>();

        m_TextComponent.TextBox = this;

        OnTextComponentChanged();

        base.Start();

        m_bStarted = true;
    }

    public void OnTextComponentChanged()
    {
        if (m_TextComponent != null)
        {
            m_TextMesh.text = m_TextComponent.Text;

            if (!m_TextMesh.charsLimited)
                m_TextMesh.maxChars = -1;

            m_TextMesh.Commit();
        }
	}

    override public void UpdateVertices()
    {
        if (m_TextMesh != null)
        {
            m_TextMesh.AnchorOffset = GetRelativeAnchor();
        }
    }

    override protected void OnResize()
    {
        if (m_TextMesh != null)
        {
            m_TextMesh.TextArea = Size;
        }
        base.OnResize();
    }

    public bool CheckDimensions()
    {
        // Measures the current text and fails if either absolute extent exceeds the element's size
        // m_vSize.
        if (m_TextMesh != null)
        {
            // Calculate the maximum dimensions
            Vector2 MaxSize = m_TextMesh.GetMeshDimensionsForString(m_TextMesh.text,true);

            // if text is too large
            if (Mathf.Abs(MaxSize.x) > m_vSize.x || Mathf.Abs(MaxSize.y) > m_vSize.y)
                return false;
        }
        return true;
    }


	public void FitToSize()
	{
        if (m_TextComponent != null)
        {
            // Shrinks by 5% per pass and re-measures each time, so scale 1 becomes 0.95, then
            // 0.9025, until the text fits; Commit runs once after the loop.
            while (!CheckDimensions())
            {
                m_TextMesh.scale = m_TextMesh.scale * 0.95f;
            }
            m_TextMesh.Commit();
        }
	}

    public void SetTextParameters(object[] _Parameters)
    {
        // Formats the string for the current LocaId with the parameters and assigns it through
        // Text, which passes it on to the component or the mesh.
        Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(LocaId, _Parameters);
    }

    public void SetTextParameters(int _LocaId, object[] _Parameters)
    {
        Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(_LocaId, _Parameters);
    }
}
