using UnityEngine;

/// <summary>
/// Holds the scene's single instance and forwards per-frame updates to a screen container, which is
/// created on the first AddScreen call. Updates do nothing until then.
/// </summary>
public class CScreenManager : CDralaviaManagerBase 
{
	/// <summary>
	/// Set when the manager is added and cleared when it is removed; null outside that span.
	/// </summary>
	private static CScreenManager m_Instance = null;
    /// <summary>
    /// Instance
    /// </summary>
    public static CScreenManager Instance    
    {
		get{return m_Instance;}
	}
    /// <summary>
    /// Gui Container
    /// </summary>
    private CLogicGui m_GuiContainer = null;	
    /// <summary>
    /// On Added to scene
    /// </summary>
    protected override void OnAddManager() 
    {	
        // Reset gui container
        m_GuiContainer = null;
        
        // Set global instance
        m_Instance = this;
	}
    /// <summary>
    /// On removed from scene
    /// </summary>
    protected override void OnRemoveManager() 
	{
        // Reset global instance
        m_Instance = null;
	}
    /// <summary>
    /// On update manager
    /// </summary>
    /// <param name="aTimeElapsed"></param>
    protected override void OnUpdateManager(float aTimeElapsed)
    {
        // Check Gui container exists
        if (m_GuiContainer != null)
        {
            // Update Gui container
            m_GuiContainer.OnUpdate();
        }
    }
    /// <summary>
    /// On late update manager
    /// </summary>
    protected override void OnLateUpdateManager()
    {
        if (m_GuiContainer != null) m_GuiContainer.PostUpdate();
    }
    /// <summary>
    /// AddScreen
    /// </summary>
    /// <param name="_Screen"></param>
    public void AddScreen(CGuiScreen _Screen)
    {
        // Check if gui container doesn't exist yet
        if (m_GuiContainer == null) m_GuiContainer = new CLogicGui();
        
        // Add screen to gui container
        m_GuiContainer.AddScreen(_Screen);
    }
}
