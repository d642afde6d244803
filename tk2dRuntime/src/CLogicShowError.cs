/*
 * Shows an error message as a full-screen text box on its own GUI screen and blocks the logic
 * manager while it is up. OnStart builds the screen and the text box. The text is filled in only
 * by OnUpdate, once tk2d font data is loaded and a font whose name contains FontName is found, and
 * it retries every frame until then. A Fire1 press either removes this logic and unblocks the
 * manager or, for a fatal error, quits the application.
 */
using UnityEngine;

public class CLogicShowError : CLogicGui
{
    //	properties
    //	----------
    private CGuiScreen  m_Screen;

    /// <summary>
    /// Must be set before the first update that has a text mesh, because string.Contains throws on
    /// a null argument.
    /// </summary>
    private static string 	s_FontName;

    private GameObject  m_GoScreen;
    private GameObject  m_GoTextBox;
    private CGuiTextBox m_TextBox;

    private string      m_ErrorMessage = string.Empty;

    private int         m_Layer = 0;

    private bool        m_IsInitialized = false;

    private bool        m_bFatal = false;

    //	member functions
    //	----------------

    public static string FontName
    {
        get {	return s_FontName; }
        set {	s_FontName = value; }
    }

    public override void OnParams( CLogicParams _Params )
    {
        // Base OnParams is not called, so Identifier stays unset; params of another type leave the
        // defaults of an empty message and non-fatal.
        CLogicShowErrorParams Params = _Params as CLogicShowErrorParams;

        if( Params != null )
        {
            m_ErrorMessage = Params.m_ErrorMessage;
            m_bFatal       = Params.m_bFatal;
        }
    }

    public override void OnLoad()
    {
        base.OnLoad();

        CLogicManager.Instance.BlockManager( true );
    }

    public override void OnStart()
    {
        m_GoScreen          = CGuiCreator.CreateGuiScreen( null );
        m_Screen            = m_GoScreen.GetComponent<CGuiScreen>();
        // Depth 100 draws this camera over cameras with a lower depth.
        m_GoScreen.camera.depth = 100;

        AddScreen( m_Screen );

        GameObject GoNull = CUnityUtils.FindGameObject( m_GoScreen, "GuiNull" );

        m_GoTextBox                 = CGuiCreator.CreateGuiTextBox( GoNull );
        m_TextBox                   = m_GoTextBox.GetComponent< CGuiTextBox >();
        // Sized to the target screen dimensions so the text box spans the whole overlay.
        m_TextBox.Size              = new Vector3( CGlobalsBase.TargetScreenX, CGlobalsBase.TargetScreenY );

        base.OnStart();
    }

    public override void OnUpdate()
    {
        if( m_TextBox != null && m_TextBox.m_TextMesh != null && m_IsInitialized == false )
        {
            Object[] FoundObjects = Resources.FindObjectsOfTypeAll( typeof( tk2dFontData ) );

            if( FoundObjects != null && FoundObjects.Length > 0 )
            {
                // Layer and camera settings are reapplied every frame until a matching font is
                // found.
                m_Layer                 = m_Screen.Layer;

                m_GoTextBox.layer       = m_Layer;

                m_GoScreen.camera.clearFlags	= CameraClearFlags.SolidColor;
                m_GoScreen.camera.backgroundColor	= new Color( 0.9f, 0.1f, 0.1f, 0.5f );

                foreach( Object ObjectFound in FoundObjects )
                {
                    // The first font whose name contains FontName wins; if none matches, nothing
                    // is shown and the search repeats next frame.
                    if( ObjectFound.name.Contains( s_FontName ) == true )
                    {
                        tk2dFontData FontData = ObjectFound as tk2dFontData;

                        m_TextBox.m_TextMesh.font       = FontData;
                        m_TextBox.m_TextMesh.text       = m_ErrorMessage;
                        m_TextBox.m_TextMesh.scale      = new Vector3( 0.8f, 1f, 1f );
                        m_GoTextBox.renderer.material   = FontData.material;

                        m_TextBox.m_TextMesh.anchor     = TextAnchor.UpperLeft;

                        m_TextBox.m_TextMesh.Init( true );

                        m_IsInitialized                 = true;

                        // show
                        if( KGFDebugGUI.itsInstance != null )
                            KGFDebugGUI.itsInstance.itsDataModuleGUILogger.itsVisible = true;

                        break;
                    }
                }
            }
        }

        // A Fire1 press dismisses; one already held when the overlay appeared does not. This is
        // checked even before the text has appeared.
        if( Input.GetButtonDown( "Fire1" ) == true )
        {
            if( m_bFatal == false )
            {
                CLogicManager.Instance.BlockManager( false );
                CLogicManager.Instance.RemoveLogic( this );
            }
            else
                CUnityUtils.ApplicationQuit();
        }

        base.OnUpdate();
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }
}
