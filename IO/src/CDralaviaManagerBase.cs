/*
 * Base class for managers: the add, remove, per-frame update (given the elapsed time) and
 * late-update hooks are empty virtual methods, so subclasses override only those they need. It
 * also holds a settable name and an editor type field.
 */
using UnityEngine;

public class CDralaviaManagerBase
{
	
	private string m_Name;
	public System.Type m_EditorType = null;
	
	//-----------------------------------------------------------------//
	
	protected internal CDralaviaManagerBase( )
	{
	}
	
	/// <summary>
	/// The finalizer runs only when the garbage collector collects the object, so the timing of
	/// this memory log entry is not predictable.
	/// </summary>
	~CDralaviaManagerBase( )
	{
		CDralaviaDebug.Log("~" + this.ToString(),CDralaviaLogType.Memory);
	}
	
	//-----------------------------------------------------------------//
	// member functions related to 'Manager-System'.
	
	protected internal virtual void OnAddManager( ) 
	{
	}
	
	protected internal virtual void OnRemoveManager( ) 
	{
	}
	
	protected internal virtual void OnUpdateManager( float aTimeElapsed )
	{
	}
	
	protected internal virtual void OnLateUpdateManager( )
	{
	}
	
	public string Name
	{
		get
		{
			return m_Name;
		}
		set
		{
			m_Name = value;
		}
	}
}
