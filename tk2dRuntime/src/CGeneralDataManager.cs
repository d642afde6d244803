/*
 * Loads XML data files through a manager registered with the master manager and hands each loaded
 * document to InitData, which subclasses override to parse it; each path is read at most once.
 * Init must run before Instance is used, because Instance asks the master manager for the
 * registered object and caches it.
 */
using UnityEngine;

using System.Collections.Generic;
using Dralavia.Xml;

public class CGeneralDataManager : CDralaviaManagerBase
{
	public static CGeneralDataManager Instance
	{
		get
		{
			if( m_instance == null )
			{
				m_instance = CDralaviaMasterManager.Instance.Get< CGeneralDataManager >( );
			}
			return m_instance;
		}
	}

	private static CGeneralDataManager m_instance = null;

	/// <summary>
	/// Static and shared with subclasses: CStaticDataManager.Init reassigns it, so Remove
	/// unregisters whichever name was set last.
	/// </summary>
	protected static string m_sManagerName = "GeneralDataManager";

	protected List< string > 						m_sFilesPaths = new List< string >();

	public static void Init( List< string > _globalFilePath )
	{
		CDralaviaMasterManager.Instance.AddManager< CGeneralDataManager >( m_sManagerName );
		foreach( string s in _globalFilePath )		Instance.AddFilePath( s );

		CDralaviaDebug.Log( "Init CGeneralDataManager" );
	}

	public static void Remove()
	{
		CDralaviaMasterManager.Instance.RemoveManager( m_sManagerName );
	}

	protected override void OnAddManager()
	{
	}

	protected override void OnRemoveManager()
	{
	}

	public void AddFilePath(string _globalFilePath)
	{
		// The path is recorded before loading, so a repeated path is skipped even if its first
		// load threw.
		if( !m_sFilesPaths.Contains( _globalFilePath ) )
		{
			m_sFilesPaths.Add( _globalFilePath );
			InitData( LoadDataDocument( _globalFilePath ) );
		}
	}

	private XmlDocument LoadDataDocument( string aPath )
	{
		XmlDocument xml = null;
		try
		{
			xml = CSingleton< CDralaviaFileLoader > .GetInstance().LoadXmlFile( aPath );
		}
		catch( System.Exception )
		{
			xml = new XmlDocument();
			xml.Load( aPath );
		}
		if( xml != null )
			CDralaviaDebug.Log( "load xml data '' " + aPath );
		else
			CDralaviaDebug.LogError( "error: load xml data '' " + aPath );

		return xml;
	}

	protected virtual void InitData( XmlDocument _document )
	{
		if (_document == null)
			return;
	}

}
