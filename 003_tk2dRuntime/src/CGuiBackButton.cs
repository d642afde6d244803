using UnityEngine;
using CannonCracker.Core.Generals;

[ExecuteInEditMode]
public class CGuiBackButton : CGuiButton {
	
	// Use this for update
	public override void ScreenUpdate()
	{
		// On a hardware back release, this button claims the highest priority and fires its event
		// before the normal update runs.
		if(CInputManager.IsBackKeyReleased())
		{
			// MaxValue ensures no other button can outrank it during this frame.
			HighestPriority = float.MaxValue;
			HighestPriorityButton = this;
			SetMouseOver(true);
			m_eState = CStateObjects.EState.STATE_PRESSED;
			OnGuiButtonEvent(this, CStateObjects.EState.STATE_NORMAL, EventIdentifier);
		}
		base.ScreenUpdate();
	}
}
