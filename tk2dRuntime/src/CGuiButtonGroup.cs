using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Radio group: its group buttons (CGuiButton with IsGroupButton, below it in the hierarchy)
/// register in their Start, and selecting one deselects all the others. It is an element itself,
/// so the screen's update reaches the buttons below it.
/// </summary>
[AddComponentMenu("DRALAVIAGui/GuiButtonGroup")]
public class CGuiButtonGroup : CGuiElement
{
    /// <summary>
    /// How many levels below the group a button may sit; 0 means any depth.
    /// </summary>
    public int m_MaxDepth = 0;

    private List<CGuiButton> m_Buttons = new List<CGuiButton>();

    /// <summary>
    /// _Depth is how many levels up from the button the group was found (1 for the direct parent).
    /// Refused, with false, beyond m_MaxDepth or for a button already in the group.
    /// </summary>
    public bool AddButton(CGuiButton _Button, int _Depth)
    {
        if (_Button == null || m_Buttons.Contains(_Button))
            return false;
        if (m_MaxDepth > 0 && _Depth > m_MaxDepth)
            return false;
        m_Buttons.Add(_Button);
        return true;
    }

    /// <summary>
    /// The given button becomes selected and every other member deselected; each button's
    /// GroupCallback hears of it.
    /// </summary>
    public void Select(CGuiButton _Button)
    {
        foreach (CGuiButton Button in m_Buttons)
        {
            if (Button != null && Button != _Button)
                Button.Selected = false;
        }
        if (_Button != null)
            _Button.Selected = true;
    }
}
