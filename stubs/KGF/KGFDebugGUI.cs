// Stands in for KGFDebugGUI of the third-party KOLMICH Game Framework (KGF): the debug GUI whose
// logger window, while visible, pauses CLogicManager. Only the members the code calls.
public class KGFDebugGUI
{
    /// <summary>
    /// The running debug GUI, if any.
    /// </summary>
    public static KGFDebugGUI itsInstance = null;

    public KGFDataModuleGUILogger itsDataModuleGUILogger = new KGFDataModuleGUILogger();

    /// <summary>
    /// The logger window of the debug GUI.
    /// </summary>
    public class KGFDataModuleGUILogger
    {
        public bool itsVisible = false;
    }
}
