/*
 * Defines the base for logic objects, whose empty virtual hooks subclasses override, plus the
 * parameter object for an error screen. A logic adds its type name to the logic manager's instance
 * list when constructed and removes it when finalized. It takes its identifier from the params
 * passed to OnParams, and OnLoad starts loading its scene if one is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class CLogicShowErrorParams: CLogicParams
{
    public string m_ErrorMessage;
    public bool m_bFatal = false;
    //----

    public CLogicShowErrorParams( string _ErrorMessage, bool _bFatal )
    {
        // Logging happens in the constructor, so creating the params logs the message even if no
        // screen ever shows it.
        CDralaviaDebug.LogError( _ErrorMessage, CDralaviaLogType.LogType_Error );

        //----

        m_ErrorMessage = _ErrorMessage;
        m_bFatal       = _bFatal;
    }
}

public class CLogic
{
    //	properties
    //	----------
    private string m_Identifier;
    private string m_Scene;

    private CLogicResult m_Result       = null;

    public  bool m_bStarted     = false;
    public  bool m_bDoStart     = false;
    public  bool m_bScreenInit  = true;

    //	construction / destruction
    //	--------------------------
    public CLogic()
    {
        CDralaviaDebug.Log( ToString(), CDralaviaLogType.LogType_Logic );
        if( CLogicManager.Instance != null ) CLogicManager.Instance.LogicInstances.Add( GetType().ToString() );
    }

    ~CLogic()
    {
        CDralaviaDebug.Log( "~" + ToString(), CDralaviaLogType.LogType_Logic );
        if( CLogicManager.Instance != null ) CLogicManager.Instance.LogicInstances.Remove( GetType().ToString() );
    }

    //	functions
    //	---------

    public virtual void OnPostConstruct()
    {
    }

    public virtual void OnParams( CLogicParams _Params )
    {
        if( _Params != null )
            m_Identifier = _Params.m_Identifier;
    }

    public virtual void OnLoad()
    {
        if( m_Scene != null && m_Scene.Length > 0 && CLogicManager.Instance != null )
        {
            // When NumLogics exceeds 1, the scene is loaded additively; otherwise it replaces the
            // loaded scenes.
            if( CLogicManager.Instance.NumLogics > 1 )
                Application.LoadLevelAdditiveAsync( m_Scene );
            else
                Application.LoadLevelAsync( m_Scene );
        }
    }

    public virtual void OnStart()
    {
    }

    public virtual void OnUpdate()
    {
    }

    public virtual void PostUpdate()
    {
    }

    public virtual void OnEnd()
    {
    }

    public virtual CLogicResult OnRemove()
    {
        // Hands back whatever was stored through Result, or null if nothing was set.
        return m_Result;
    }

    public virtual void OnChildLogicRemoved( CLogicResult _Result )
    {
    }

    public CLogicResult Result
    {
        get{ return m_Result; }
        set{ m_Result = value; }
    }

    public string Scene
    {
        get{ return m_Scene; }
        set{ m_Scene = value; }
    }

    public string Identifier
    {
        get{ return m_Identifier; }
        set{ m_Identifier = value; }
    }
}
