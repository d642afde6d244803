/*
 * Shows that a GUI screen with no GUI logic joins CScreenManager and is updated by it: a button at
 * the screen centre goes to the pressed state while the mouse is held and leaves it once released.
 * The logic, input and screen managers are set up by hand, and a finally block destroys them,
 * clears the registry and resets the engine, so later tests start clean.
 */
using UnityEngine;
using Xunit;

// A screen with no GUI logic joins CScreenManager, which updates and post-updates it.
public class ScreenManagerTests
{
    [Fact]
    public void ScreenManager_ScreenButtonChangesStateOnAClick()
    {
        CDralaviaMasterManager master = CDralaviaMasterManager.Instance;
        EngineHost.Reset();
        new GameObject("MasterManagerUpdater").AddComponent<CDralaviaMasterManagerUpdater>();
        master.AddManager<CLogicManager>("LogicManager"); // starts each frame's button priorities
        master.AddManager<CInputManager>("InputManager");
        master.AddManager<CScreenManager>("ScreenManager");
        try
        {
            // A screen built straight from CGuiCreator, not loaded by a logic, with one button
            // under GuiNull.
            CGuiCreator.CreateGuiButton(CUnityUtils.FindGameObject(CGuiCreator.CreateGuiScreen(null), "GuiNull"));
            CGuiButton button = GameObject.Find("GuiButton").GetComponent<CGuiButton>();
            EngineHost.Step();

            // Mouse (512, 384) maps to world origin, where the button sits.
            EngineHost.SetMousePosition(new Vector3(512f, 384f, 0f));
            EngineHost.SetMouseButton(0, true);
            EngineHost.Step();
            Assert.Equal(CStateObjects.EState.STATE_PRESSED, button.m_eState);
            EngineHost.SetMouseButton(0, false);
            EngineHost.Step();
            Assert.NotEqual(CStateObjects.EState.STATE_PRESSED, button.m_eState);
        }
        finally
        {
            // Destroys the managers, then also clears the registry and resets the engine.
            master.DestroyAllManagers();
            master.Managers.Clear();
            EngineHost.Reset();
        }
    }
}
