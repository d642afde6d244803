/*
 * Reads global values from XML files and serves them by numeric id or by name, as string, float or
 * int. Init registers the manager under its own name. Each path then goes through the inherited
 * AddFilePath, which calls the InitData override here. Values from all files accumulate in two
 * dictionaries that share the same entries.
 */
using UnityEngine;

using System.Collections.Generic;

using Dralavia.Xml;

public class CStaticDataManager : CGeneralDataManager
{

	public static CStaticDataManager Instance
	{
		get
		{
			if( m_instance == null )
			{
				m_instance = CDralaviaMasterManager.Instance.Get< CStaticDataManager >( );
			}
			return m_instance;
		}
	}

	private static CStaticDataManager m_instance = null;

	Dictionary< int, CGlobalValue > m_GlobalValues = new Dictionary< int, CGlobalValue >();
	Dictionary< string, CGlobalValue > m_GlobalValuesString = new Dictionary<string, CGlobalValue>();

	public static void Init( List< string > _globalFilePath )
	{
		m_sManagerName = "StaticDataManager";
		CDralaviaMasterManager.Instance.AddManager< CStaticDataManager >( m_sManagerName );
		foreach( string s in _globalFilePath )		Instance.AddFilePath( s );

		CDralaviaDebug.Log( "Init StaticDataManager" );

	}

	protected override void OnAddManager()
	{
		base.OnAddManager();
	}

	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();
	}

	protected void CheckIdx(int _globalIdx)
	{
		// If execution continues past the assert, the dictionary lookup that follows throws
		// KeyNotFoundException for a missing key.
		CDralaviaDebug.Assert(m_GlobalValues.ContainsKey(_globalIdx), "Idx not exists: " + _globalIdx);
	}

	protected void CheckName(string _globalName)
	{
		CDralaviaDebug.Assert(m_GlobalValuesString.ContainsKey(_globalName), "Name not exists: " + _globalName);
	}

	public string GetString(int _globalIdx)
	{
		CheckIdx(_globalIdx);

		return m_GlobalValues[_globalIdx].valueString;
	}

	public float GetFloat(int _globalIdx)
	{
		CheckIdx(_globalIdx);

		return m_GlobalValues[_globalIdx].valueFloat;
	}

	public int GetInt(int _globalIdx)
	{
		CheckIdx(_globalIdx);

		return m_GlobalValues[_globalIdx].valueInt;
	}

	public string GetString(string _globalName)
	{
		CheckName(_globalName);

		return m_GlobalValuesString[_globalName].valueString;
	}

	public float GetFloat(string _globalName)
	{
		CheckName(_globalName);

		return m_GlobalValuesString[_globalName].valueFloat;
	}

	public int GetInt(string _globalName)
	{
		CheckName(_globalName);

		return m_GlobalValuesString[_globalName].valueInt;
	}



	protected override void InitData( XmlDocument _document )
	{
		if( _document == null )
			return;

		XmlNodeList valuenodes = _document.DocumentElement.GetChildElements("globalvalue");

		foreach (XmlElement node in valuenodes)
		{
			CGlobalValue gv = new CGlobalValue();

			string valueType = node.GetAttribute("type");
			if (valueType == "int")
			{
				gv.type = typeof(int);
			}
			else if (valueType == "float")
			{
				gv.type = typeof(float);
			}
			else if (valueType == "string")
			{
				gv.type = typeof(string);
			}
			else
			{
				// An unrecognized type ends parsing of this whole document, while values added
				// from earlier nodes stay.
				return;
			}

			// A parse failure here or below throws, aborting the rest of this document.
			gv.id = int.Parse(node.GetAttribute("id"));
			gv.name = node.GetAttribute("name");

			gv.valueString = node.GetAttribute("value");
			if (gv.type == typeof(int))
			{
				gv.valueInt = int.Parse(gv.valueString);
				gv.valueFloat = gv.valueInt;
			}
			else if (gv.type == typeof(float))
			{
				gv.valueFloat = float.Parse(gv.valueString, System.Globalization.CultureInfo.InvariantCulture);
				// The cast truncates toward zero, e.g. "2.7" gives 2 and "-2.7" gives -2.
				gv.valueInt = (int)(gv.valueFloat);
			}
			else
			{
				// String values keep 0 in both numeric fields.
				gv.valueFloat = 0;
				gv.valueInt = 0;
			}

			// Both keys must be new: id 5 "speed" followed by id 6 "speed" rejects the second, so
			// each stored entry is reachable by both id and name.
			if (!m_GlobalValues.ContainsKey(gv.id) && !m_GlobalValuesString.ContainsKey(gv.name))
			{
				m_GlobalValues.Add( gv.id, gv );
				m_GlobalValuesString.Add( gv.name, gv );
			}
			else
			{
				//report error
				CDralaviaDebug.LogError("Global value error: id or name already exists!");
			}
		}

	}
}
