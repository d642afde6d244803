using UnityEngine;
using CannonCracker.Core.Generals;

[ExecuteInEditMode]
public class CGuiBackButton : CGuiButton {
	
	// Use this for update
	public override void ScreenUpdate()
	{
		// On a hardware back release, a visible, enabled and unlocked back button claims the highest
		// priority and fires its event before the normal update runs.
		if(CInputManager.IsBackKeyReleased() && IsVisible() && Enabled && !m_bLocked)
		{
			// MaxValue ensures no other button can outrank it during this frame; the change an
			// earlier button asked for this frame is cancelled.
			if(null != HighestPriorityButton)
				HighestPriorityButton.NextState = CStateObjects.EState.STATE_EOL;
			HighestPriority = float.MaxValue;
			HighestPriorityButton = this;
			SetMouseOver(true);
			m_eState = CStateObjects.EState.STATE_PRESSED;
			OnGuiButtonEvent(this, CStateObjects.EState.STATE_NORMAL, EventIdentifier);
		}
		base.ScreenUpdate();
	}
}
