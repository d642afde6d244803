using UnityEngine;

/// <summary>
/// Text source of a CGuiTextBox. The box only shows the text: every change of Text is handed to
/// the box, which commits it to its mesh. Setting LocaId loads the localised text.
/// </summary>
[AddComponentMenu("DRALAVIAGui/GuiTextComponent")]
public class CGuiTextComponent : MonoBehaviour
{
    [SerializeField]
    private string m_Text = null;
    [SerializeField]
    private int m_LocaId = 0;

    private CGuiTextBox m_TextBox = null;

    public string Text
    {
        get { return m_Text; }
        set
        {
            m_Text = value;
            if (m_TextBox != null)
                m_TextBox.OnTextComponentChanged();
        }
    }

    public int LocaId
    {
        get { return m_LocaId; }
        set
        {
            m_LocaId = value;
            Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(m_LocaId);
        }
    }

    /// <summary>
    /// A component that has no text of its own yet takes over the text its box's mesh shows.
    /// </summary>
    public CGuiTextBox TextBox
    {
        set
        {
            m_TextBox = value;
            if (m_Text == null && m_TextBox != null && m_TextBox.m_TextMesh != null)
                m_Text = m_TextBox.m_TextMesh.text;
        }
    }
}
