/*
 * Extends the logic base with a list of GUI screens. Each update and post-update is forwarded to
 * every non-null screen, and OnEnd destroys the screens' game objects. OnGuiButtonEvent turns
 * button state changes into press and release hooks for subclasses, and FindElement searches the
 * screens for a named element. GuiScene is the base Scene, so setting it makes OnLoad load that
 * scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class CLogicGui : CLogic, IGuiCallbackReceiver
{
    //	properties
    //	----------
    private List< CGuiScreen >  m_GuiScreens = new List< CGuiScreen >();

    //	construction / destruction
    //	--------------------------
    public CLogicGui()
    {
        m_bScreenInit = false;
    }

    //	functions
    //	---------

    public override void OnParams( CLogicParams _Params )
    {
        base.OnParams( _Params );
    }

    public override void OnStart()
    {
        base.OnStart();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        foreach( CGuiScreen ScreenElement in m_GuiScreens )
        {
            if( ScreenElement != null )
                ScreenElement.ScreenUpdate();
        }
    }

    public override void PostUpdate()
    {
        foreach( CGuiScreen ScreenElement in m_GuiScreens )
        {
            if( ScreenElement != null )
                ScreenElement.ScreenPostUpdate();
        }
    }

    public override void OnEnd()
    {
        base.OnEnd();

        // The list itself is not cleared, so after this it still holds the destroyed screens.
        foreach( CGuiScreen ScreenElement in GuiScreens )
        {
            if( ScreenElement != null && ScreenElement.gameObject != null )
                GameObject.Destroy( ScreenElement.gameObject );
        }
    }

    public virtual void OnGuiEvent( string _EventName, bool _bEventBegin )
    {
    }

    public virtual void OnGuiButtonEvent( CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier )
    {
        // Button pressed
        if( _eState == CStateObjects.EState.STATE_PRESSED && _Button.m_eState != CStateObjects.EState.STATE_PRESSED )
        {
            OnGuiButtonPressed( _Button, _EventIdentifier );
        }
        // Button released
        else if( _eState != CStateObjects.EState.STATE_PRESSED && _Button.m_eState == CStateObjects.EState.STATE_PRESSED )
        {
            // A release away from the button raises no callback.
            if( _Button.GetMouseOver() == true )
                OnGuiButtonReleased( _Button, _EventIdentifier );
        }
    }

    public virtual void OnGuiButtonPressed( CGuiButton _Button, string _EventIdentifier )
    {
    }

    public virtual void OnGuiButtonReleased( CGuiButton _Button, string _EventIdentifier )
    {
    }

    public CGuiElement FindElement( string _ElementName )
    {
        GameObject GameObjectFound;
        foreach( CGuiScreen ScreenElement in GuiScreens )
        {
            if( ScreenElement != null )
            {
                GameObjectFound = CUnityUtils.FindGameObject( ScreenElement.gameObject, _ElementName );
                if( GameObjectFound != null)
                {
                    // The first screen with a matching object decides the result; if that object
                    // lacks a CGuiElement, null is returned without searching later screens.
                    return GameObjectFound.GetComponent< CGuiElement >();
                }
            }
        }

        return null;
    }

    //	properties
    //	----------

    public string GuiScene
    {
        get{ return Scene; }
        set{ Scene = value; }
    }

    public List< CGuiScreen > GuiScreens
    {
        get{ return m_GuiScreens; }
        set{ m_GuiScreens = value; }
    }

    //	member functions
    //	----------------

    internal void AddScreen( CGuiScreen _GuiScreen )
    {
        while( GuiScreens.Remove( null ) );
        // The loop above drops every null entry, one per Remove call, before appending; nothing
        // prevents adding the same screen twice.
        GuiScreens.Add( _GuiScreen );
    }
}
