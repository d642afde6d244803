/*
 * Runs a stack of CLogic objects, with the last entry of m_LogicList on top. AddLogic, RemoveLogic
 * and RemoveAllLogics only queue CLogicCommand entries. OnUpdateManager hands these to
 * ProcessCommand at the start of its next pass, and a command that cannot run yet is kept for a
 * later pass. After the queue, each listed logic is started once and then updated, unless
 * exclusive logics exist; then only the newest exclusive one and the persistent logics get
 * OnUpdate. Removing a logic first ends every logic above it, top down. Listeners are told of ADD,
 * START and END.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

public class CLogicManager : CDralaviaManagerBase
{
	/// <summary>
	/// Set by OnAddManager and cleared by OnRemoveManager, so Instance is null outside that span; a
	/// second added manager replaces the first.
	/// </summary>
	private static CLogicManager instance = null;

	/// <summary>
	/// Ordered bottom to top: ProcessCommand pushes with AddLast, and removals walk from Last
	/// toward First.
	/// </summary>
	private LinkedList<CLogic> m_LogicList;
	
	public LinkedList<CLogic> LogicList
	{
		get { return m_LogicList; }
	}

	#region Listener	
	public delegate void LogicManagerListener(CLogic _Logic, EAction _Action);	
	/// <summary>
	/// Invoked with ADD when AddLogic queues a logic, with START after its first OnStart, and with
	/// END after OnEnd during removal.
	/// </summary>
	private LogicManagerListener m_Listeners = null;

	public enum EAction
	{
		ADD,
		START,
		END
	}
	//--------------------------------------------------------
	[MethodImpl( MethodImplOptions.Synchronized )]
	public void AddListener(LogicManagerListener _Listener)
	{
		// Removing before adding keeps a delegate in the chain once, so registering the same
		// listener twice still invokes it once per event.
		m_Listeners -= _Listener;
		m_Listeners += _Listener;
	}
	//--------------------------------------------------------
	[MethodImpl( MethodImplOptions.Synchronized )]
	public void RemoveListener(LogicManagerListener _Listener)
	{
		m_Listeners -= _Listener;
	}

	//--------------------------------------------------------
	public void RemoveAllListeners()
	{
		// Drops every subscriber at once, whoever added it.
		m_Listeners = null;
	}

	public void RemoveAllListeners(object _ListenersFrom)
	{
		CUtils.RemoveAllHandlers(this, _ListenersFrom);
	}
	//--------------------------------------------------------

  public void AddPersistentUpdate( CLogic _Logic )
  {
    // Logics here get OnUpdate from OnUpdateManager only while an exclusive logic exists; removing
    // logics does not take them out of this list.
    m_PersistentUpdateLogics.Add( _Logic );
  }

  public void RemovePersistentUpdate( CLogic _Logic )
  {
    m_PersistentUpdateLogics.Remove( _Logic );
  }

	#endregion

	//=======================================================
	//=======================================================
	//=======================================================

  public void LogError( System.Exception e )
  {
    CDralaviaDebug.LogError( e.ToString() );

    // In play mode outside the editor, the exception text is also queued as an exclusive
    // CLogicShowError, which blocks OnUpdate of the other logics once it is processed.
    if ( Application.isPlaying && !CDralaviaAppInfo.IsInEditor() )
      Instance.AddLogicExclusive<CLogicShowError>( new CLogicShowErrorParams( e.ToString(), false ) );
  }

	private List<CLogic> m_PersistentUpdateLogics = new List<CLogic>(4);
  /// <summary>
  /// Set while iRemoveLogic or iRemoveAllLogics runs; a nested call only logs an error and still
  /// proceeds.
  /// </summary>
  bool m_bRemovingLogic = false;

  //==============================
	public static CLogicManager Instance
	{
		get { return instance; }
	}

	//==============================
  public CLogicManager()
  {
    // m_PersistentUpdateLogics comes from its field initializer; the other collections are created
    // here.
    m_LogicList = new LinkedList<CLogic>();
    m_ExclusiveLogics = new LinkedList<CLogic>();
    m_LogicCommands = new List<CLogicCommand>();
    m_LogicInstanceList = new List<string>();
  }

	//==============================
	public int NumLogics
	{
		get { return m_LogicList.Count; }
	}

	//==============================
	public string GetInfo()
	{
		// Each line is indented one space more than the one before, starting at two, so three
		// logics get 2, 3 and 4 spaces, showing their depth in the stack.
		string info = "Active Logics:\n";
		
		int tab = 2;
		foreach(CLogic l in m_LogicList)
		{
			for(int j=0; j<tab; ++j) info += " ";
			info += l.ToString() + "\n";
			++tab;
		}
		
		return info;
	}
	
	//==============================
	protected override void OnAddManager()
	{
		instance = this;
	}    
	
	//==============================
	protected override void OnRemoveManager()
	{
		// Remove all Logics
		RemoveAllLogics();
		// Queued commands only run inside the update, so this pumps it while the queue gets shorter.
		// No frame passes here, so a command that waits on a screen, or an update skipped while the
		// debug logger is visible, stays queued instead of looping forever.
		int commandsLeft = int.MaxValue;
		while (m_LogicCommands.Count > 0 && m_LogicCommands.Count < commandsLeft)
		{
			commandsLeft = m_LogicCommands.Count;
			OnUpdateManager(0.0f);
		}

		// The instance is cleared even if commands are still queued when the pumping loop stops.
		instance = null;
	}
	
	//==============================
	protected override void OnUpdateManager(float aTimeElapsed)
	{
		// While the debug logger is shown, neither queued commands nor logics advance this frame.
		if ( KGFDebugGUI.itsInstance != null && KGFDebugGUI.itsInstance.itsDataModuleGUILogger.itsVisible )
			return;

    // fixes problems with multitouch
    CGuiButton.HighestPriority = float.MinValue;
    CGuiButton.HighestPriorityButton = null;

		// execute LogicCommands
		if(m_LogicCommands.Count > 0)
		{
			// Performe a copy to prevent a CollectionModifiedException
			CLogicCommand[] copy = new CLogicCommand[m_LogicCommands.Count];
			m_LogicCommands.CopyTo(copy);
			// The queue is emptied before processing, so commands queued by logics during this
			// loop land in m_LogicCommands and wait for the next update.
			m_LogicCommands.Clear();

			for(int i=0; i<copy.Length; ++i)
			{
				// The first command that returns false is put back with every command after it, in
				// order, behind any commands queued during this loop, so a waiting removal keeps
				// later commands from overtaking it.
				if (!ProcessCommand(copy[i]))
				{
					// could not process the command
					
					// add left commands back
					for(int j=i; j<copy.Length; ++j)
						m_LogicCommands.Add(copy[j]);
					break;
				}
			}

		}

		// iterate through all active logics
		try{
			
			// Copy LogicList; current Element in Copy is needed for end check
			CLogic[] copy = new CLogic[m_LogicList.Count];
			m_LogicList.CopyTo(copy,0);

			// Decided once per pass, after the command loop above may have changed the exclusive
			// list.
			bool logicsAreNotBlocked = m_ExclusiveLogics.Count == 0;

			foreach(CLogic currentLogic in copy)
			{
				if(currentLogic == null) continue;
				
				// Starting waits while a level loads. The flag is set before OnStart, so a logic
				// whose OnStart throws is not started again and is then treated as started.
				if(!currentLogic.m_bStarted && !Application.isLoadingLevel)
				{
					try
					{
						currentLogic.m_bStarted = true;
						
						currentLogic.OnStart();
						
						if(m_Listeners != null) m_Listeners(currentLogic, EAction.START);
					}
					catch(System.Exception e)
					{
						this.LogError(e);
					}
				}

				// While an exclusive logic exists, ordinary logics skip OnUpdate and only get
				// PostUpdate here, and again in the post-update loop below.
				if(currentLogic.m_bStarted)
				{
					if (logicsAreNotBlocked)
					{
						UnityEngine.Profiler.BeginSample( "LM Updating " + currentLogic.ToString() );
						currentLogic.OnUpdate();
						UnityEngine.Profiler.EndSample();
					}
					else
					{
						currentLogic.PostUpdate(); // check for end of logic
					}
				}
			}
			
			// only the last exclusive logic and the persistent update logics get updated
			if (!logicsAreNotBlocked)
			{
        // Only the newest exclusive logic is updated; it is also in copy, where it just got
        // PostUpdate.
        if ( m_ExclusiveLogics.Last.Value.m_bStarted )
        {
          m_ExclusiveLogics.Last.Value.OnUpdate();
        }

				// call update to the persistent update logics
        foreach(CLogic logic in m_PersistentUpdateLogics)
				{
					logic.OnUpdate();
				}
			}

		    // post update
			foreach(CLogic logic in copy)
			{
				if(logic != null)
				{
					// Uses the copy taken before the updates, so this loop posts exactly the
					// logics the pass began with.
					if(logic.m_bStarted)
          {
            UnityEngine.Profiler.BeginSample( "LM PostUpdate " + logic.ToString() );
            logic.PostUpdate(); // check for end of logic
            UnityEngine.Profiler.EndSample();
          }
				}
			}
		}
		catch(System.Exception e)
		{
			// One exception ends the rest of this pass for all logics; it is logged and the next
			// update starts afresh.
			this.LogError(e);
		}
	}

	//==============================

	#region GETLOGIC_
	//==============================
	public CLogic GetLogic(string _LogicName)
	{
		// Matches by ToString, not by type.
		return GetLogic<CLogic>(_LogicName);
	}
	
	//==============================
	public T GetLogic<T>() where T : CLogic
	{
		foreach(CLogic l in m_LogicList)
		{
			// Exact type match: a subclass of T is not returned, unlike in GetLogics.
			if(l.GetType() == typeof(T))
			{			
				return l as T;
			}
		}
		
		return default(T);
	}
	
	//==============================
	public List<T> GetLogics<T>() where T : CLogic
	{
		List<T> lLogicList = new List<T>(4);
		
		foreach(CLogic l in m_LogicList)
		{
			// The as test also accepts subclasses of T; results come bottom to top.
			if(l as T != null)
			{			
				lLogicList.Add(l as T);
			}
		}
		
		return lLogicList;
	}
	
	//==============================
	public T GetLogic<T>(string _LogicName) where T : CLogic
	{
		foreach(CLogic l in m_LogicList)
		{
			// The first logic whose name matches is returned even if it is not a T, in which case
			// the result is null.
			if(l.ToString() == _LogicName)
			{			
				return l as T;
			}
		}
		
		return default(T);
	}	
	
	//==============================
	public CLogic GetLogicBySceneName(string _LogicName)
	{
		return GetLogicBySceneName<CLogic>(_LogicName);
	}
	
	//==============================
	public T GetLogicBySceneName<T>(string _SceneName) where T : CLogic
	{
		foreach(CLogic l in m_LogicList)
		{
			// The first match from the bottom decides; a matching logic of another type yields
			// null.
			if(l.Scene == _SceneName)
			{			
				return l as T;
			}
		}
		
		return default(T);
	}		
	
	//==============================
	public CLogic GetLogicByIdentifier(string _LogicName)
	{
		return GetLogicByIdentifier<CLogic>(_LogicName);
	}
	
	//==============================
	public T GetLogicByIdentifier<T>(string _Identifier) where T : CLogic
	{
		foreach(CLogic l in m_LogicList)
		{
			// Same first-match rule as the name and scene lookups.
			if(l.Identifier == _Identifier)
			{			
				return l as T;
			}
		}
		
		return default(T);
	}		
	#endregion
	
	#region ADDLOGIC
	//==============================
	public T AddLogic<T>() where T : CLogic, new()
	{
		return AddLogic<T>(null, false);
	}
	
	//==============================
	public T AddLogic<T>(CLogicParams _Params) where T : CLogic, new()
	{
		return AddLogic<T>(_Params, false);
	}
	
	//==============================
	public T AddLogic<T>(CLogicParams _Params, bool _bExclusive) where T : CLogic, new()
	{
		// The logic exists from here on but enters LogicList only when ProcessCommand handles the
		// queued command, so lookups miss it until the next update.
		CLogic l = new T();
		
		// hook for logics that follow the singleton pattern
		l.OnPostConstruct();

		CLogicCommand lCommand = new CLogicCommand();
		
		lCommand.Logic = l;
		lCommand.Param = _Params;
		
		if(_bExclusive)
		{
			lCommand.Command = CLogicCommand.ECommand.ADD_EXCLUSIVE;
		}
		else
		{
			lCommand.Command = CLogicCommand.ECommand.ADD;
		}
		
		m_LogicCommands.Add(lCommand);
		
		// ADD fires now, before the logic is in LogicList or has received its params.
		if(m_Listeners != null) m_Listeners(l, EAction.ADD);
		
		return l as T;
	}	
	
	//==============================
	public bool ProcessCommand(CLogicCommand _Command)
	{
		// Returning false makes OnUpdateManager requeue this command and every later one; true
		// means it was done or dropped.
		if(!m_LogicCommandsBlocked)
		{
			if(_Command.Command == CLogicCommand.ECommand.ADD ||
			   _Command.Command == CLogicCommand.ECommand.ADD_EXCLUSIVE)
			{
				if(_Command.Logic == null)
				{
					CDralaviaDebug.LogError("Trying to create a \"null\"-logic", CDralaviaLogType.LOGIC);
					return false;
				}
				
				// A logic that a command still in the queue also refers to is refused with false.
				foreach(CLogicCommand cmd in m_LogicCommands)
				{
					if(cmd.Logic == _Command.Logic)
					{
						CDralaviaDebug.LogError("Logic: " + _Command.Logic.ToString() + " already in creation!", CDralaviaLogType.LOGIC);
						return false;
					}
				}

				// Pushed on top before OnParams and OnLoad, so those calls already find the logic
				// in LogicList; exclusive registration comes last.
				m_LogicList.AddLast(_Command.Logic);
				
				_Command.Logic.OnParams(_Command.Param);

        _Command.Logic.OnLoad(); // Load after setting params
				
				if(_Command.Command == CLogicCommand.ECommand.ADD_EXCLUSIVE)
					SetLogicExclusive(_Command.Logic);
			}
			else if(_Command.Command == CLogicCommand.ECommand.REMOVE)
			{      
				// A logic whose screen is not initialised yet cannot be removed; false keeps the
				// command for a later update.
				if(!_Command.Logic.m_bScreenInit)
				{
					// Wait until the logic has been removed
					return false;
				}
				else
				{
					bool callGC = true;

					// Removing an exclusive logic skips the garbage collection and asset unload
					// below.
					if(m_ExclusiveLogics.Contains(_Command.Logic))
						callGC = false;

					// iRemoveLogic also returns false when a logic above the target is not ready,
					// so the command is retried.
					if(!iRemoveLogic(_Command.Logic))
						return false;
					else
					{
						if(callGC)
						{
							// Remove the screen from the memory
							System.GC.Collect();
							Resources.UnloadUnusedAssets();
						}
					}
				}
			}
			else if(_Command.Command == CLogicCommand.ECommand.REMOVE_ALL)
			{
				// remove all logics from top to bottom

				foreach(CLogic l in m_LogicList)
				{
					// Every logic must have its screen initialised before any is removed.
					if(!l.m_bScreenInit)
					{
						// Wait until the logic all logics have been removed
						return false;
					}
				}

				iRemoveAllLogics();

				// Remove all screens from the memory
				System.GC.Collect();
				Resources.UnloadUnusedAssets();
			}
			else
			{
				CDralaviaDebug.LogError("Error: unknown command: " + _Command.Command, CDralaviaLogType.LOGIC);
			}
		}
		else
		{
			// A blocked manager drops the command but still returns true, so it is not requeued.
			CDralaviaDebug.LogWarning("Warning CLogicManager is blocked. Cannot execute command: " + _Command.Command + " Logic: " + _Command.Logic, CDralaviaLogType.LOGIC);
		}
			
		return true;
	}
	
	//==============================
	public T AddLogicExclusive<T>() where T : CLogic, new()
	{
		return AddLogic<T>(null, true);
	}
	
	//==============================
	public T AddLogicExclusive<T>(CLogicParams _Params) where T : CLogic, new()
	{
		return AddLogic<T>(_Params, true);
	}
	
	//==============================
	public void SetLogicExclusive(CLogic _Logic)
	{
		// Appended, so the most recently added exclusive logic is the one that gets OnUpdate;
		// iRemoveLogic takes a logic out of this list when it removes it.
		m_ExclusiveLogics.AddLast(_Logic);
	}
	
	#endregion // ADDLOGIC

	#region REMOVELOGIC
	//==============================
	public T ChangeLogic<T>(System.Type _oldLogicType) where T : CLogic, new()
	{
		return ChangeLogic<T>(_oldLogicType, null);
	}

	//==============================
	public T ChangeLogic<T>(System.Type _oldLogicType, CLogicParams _newLogicParams) where T : CLogic, new()
	{
		// Both steps are only queued: the removal of each logic of exactly that type runs first,
		// then the add, on the next update.
		RemoveLogic(_oldLogicType);
			
		return AddLogic<T>(_newLogicParams);
	}
	
	//==============================
	public bool RemoveLogicByIdentifier(string _Identifier)
	{
		// Takes the logic straight out of LogicList without a command, OnRemove, OnEnd or a change
		// to the exclusive list; returns false if no logic has that identifier.
		return m_LogicList.Remove(GetLogicByIdentifier(_Identifier));
	}
	
	//==============================
	public void RemoveLogic(CLogic _Logic)
  {
		// A REMOVE already queued for this logic makes the call do nothing.
		foreach(CLogicCommand d in m_LogicCommands)
		{
			if(d.Logic == _Logic && d.Command == CLogicCommand.ECommand.REMOVE)
				return;
		}
		
		CLogicCommand lCommand = new CLogicCommand();
		lCommand.Logic = _Logic;
		lCommand.Command = CLogicCommand.ECommand.REMOVE;
		
		m_LogicCommands.Add(lCommand);
	}
	
	//==============================
	public void RemoveLogicAfter(CLogic _Logic)
	{
		foreach(CLogicCommand d in m_LogicCommands)
		{
			if(d.Logic == _Logic && d.Command == CLogicCommand.ECommand.REMOVE)
				return;
		}

		// Queues removal of the logic directly above, and removal ends everything above its
		// target, so every logic above _Logic goes while _Logic stays; with A, B, C and A passed,
		// B is queued and B and C are removed.
		LinkedListNode<CLogic> node = m_LogicList.Find(_Logic);

		if(node != null && node.Next != null)
		{
			CLogicCommand lCommand = new CLogicCommand();
			lCommand.Logic = node.Next.Value;
			lCommand.Command = CLogicCommand.ECommand.REMOVE;
			m_LogicCommands.Add(lCommand);
		}
		else
		{
			CDralaviaDebug.LogError("Did not found logic " + _Logic.Identifier);
		}
	}
	
	//==============================
	private bool iRemoveLogic(CLogic _Logic)
	{		
		bool bRemoved = false;
		
		if(m_bRemovingLogic)
		{
			CDralaviaDebug.LogError("You may not remove a logic inside a remove logic call!!!", CDralaviaLogType.LOGIC);
		}
		
		m_bRemovingLogic = true;		
		
		// First check if logic exists
		bool bFound = false;
		// A logic not in the list leaves bFound false, and the call returns true, so the command
		// counts as done.
		foreach(CLogic l in m_LogicList)
		{
			if(l == _Logic)
			{
				bFound = true;
				break;
			}
		}
		
		// remove from top to logic saving all
		if(bFound)
		{
			List<LinkedListNode<CLogic>> removedLogics = new List<LinkedListNode<CLogic>>();
			CLogicResult lRes = null;
			
			// Walks from the top down to the target; with A, B, C and B as target, C's OnRemove
			// result goes to B, then B's goes to A, and A stays.
			for(LinkedListNode<CLogic> n = m_LogicList.Last; n != null; n = n.Previous)
			{
				if(n.Value != _Logic)
				{
					// We wait until the logics on top are removed (the logic below the logic we want to remove)
					if(!n.Value.m_bScreenInit)
					{
						// Stopping here makes the call return false so the REMOVE is retried;
						// logics already ended in this walk are still taken out below.
						bRemoved = true;
						break;
					}
					
					lRes = n.Value.OnRemove();
					
					if(n.Previous != null)
						n.Previous.Value.OnChildLogicRemoved(lRes);
					
					n.Value.OnEnd();
					
					if(m_Listeners != null) m_Listeners(n.Value, EAction.END);					

					removedLogics.Add(n);
				}
				else
				{

					lRes = n.Value.OnRemove();
					
					if(n.Previous != null)
						n.Previous.Value.OnChildLogicRemoved(lRes);
					
					n.Value.OnEnd();
					
					if(m_Listeners != null) m_Listeners(n.Value, EAction.END);					

					removedLogics.Add(n);

					break;
				}
			}
			
			// finally remove
			foreach(LinkedListNode<CLogic> n in removedLogics)
			{
				// Nodes are unlinked only after the walk, because the walk follows n.Previous.
				m_ExclusiveLogics.Remove(n.Value);
				m_LogicList.Remove(n);
			}
		}
		
		m_bRemovingLogic = false;
		
		if(!bRemoved)
			return true;
		
		return false;
	}
	//==============================

	public void RemoveLogic(System.Type _logicType)
	{
		foreach(CLogic l in m_LogicList)
		{
			// RemoveLogic only queues a command, so the list is not changed while it is
			// enumerated; each logic of exactly this type gets its own REMOVE.
			if(l.GetType() == _logicType)
			{
				RemoveLogic(l);
			}
		}
	}
	
	//==============================
	public void RemoveLogicAfter(System.Type _logicType)
	{
		foreach(CLogic l in m_LogicList)
		{
			// Only the first match from the bottom is used.
			if(l.GetType() == _logicType)
			{
				RemoveLogicAfter(l);
				return;
			}
		}
		
		CDralaviaDebug.LogError("Did not found logic " + _logicType);
	}
	
	//==============================
	public void RemoveAllLogics()
	{
		CLogicCommand lCommand = new CLogicCommand();
		
		// REMOVE_ALL carries no logic; ProcessCommand holds it until every logic's screen is
		// initialised.
		lCommand.Logic = null;
		lCommand.Command = CLogicCommand.ECommand.REMOVE_ALL;
		
		m_LogicCommands.Add(lCommand);
	}

	private void iRemoveAllLogics()
	{
		if(m_bRemovingLogic)
		{
			CDralaviaDebug.LogError("You may not nest a remove-logic call inside a remove logic call!!!", CDralaviaLogType.LOGIC);
		}
		
		m_bRemovingLogic = true;		
		
		CLogicResult lRes = null;
		// Same top-down order and callbacks as iRemoveLogic, but nothing here waits on screen
		// state.
		for(LinkedListNode<CLogic> n = m_LogicList.Last; n != null; n = n.Previous)
		{
			lRes = n.Value.OnRemove();
			
			if(n.Previous != null)
				n.Previous.Value.OnChildLogicRemoved(lRes);
			
			n.Value.OnEnd();
			
			if(m_Listeners != null) m_Listeners(n.Value, EAction.END);
		}
		
		m_LogicList.Clear();
		m_ExclusiveLogics.Clear();

		// Clears colour and depth of the current render target to gray once the stack is empty.
		GL.Clear(true, true, Color.gray);

		m_bRemovingLogic = false;
	}
	
	#endregion
	
	//==============================
	public CLogic GetParentLogic(CLogic _Logic)
	{
		//iterate over logics from the top, so lower logics do not get into this branch
		for(LinkedListNode<CLogic> n = m_LogicList.Last; n != null; n = n.Previous)
		{
			// Returns the logic directly below; null when the logic is at the bottom or not in the
			// list.
			if(_Logic == n.Value)
			{
				if(n.Previous != null)
					return n.Previous.Value;

				return null;
			}
		}
		
		return null;
	}	
	
	//==============================
	public void BlockManager(bool _bBlock)
	{
		// While true, ProcessCommand drops each command it is handed instead of keeping it for
		// later.
		m_LogicCommandsBlocked = _bBlock;
	}
	bool m_LogicCommandsBlocked = false;
	
	//==============================
	private LinkedList<CLogic> m_ExclusiveLogics;
	public int NumExclusiveLogics
	{
		get { return m_ExclusiveLogics.Count; }
	}
	
	//==============================
	List<CLogicCommand> m_LogicCommands;
	
	//==============================
	List<string> m_LogicInstanceList;
	
	public List<string> LogicInstances
	{
		get { return m_LogicInstanceList; }
	}
}

/// <summary>
/// Value a logic's OnRemove hands to the logic below it through OnChildLogicRemoved; it has no
/// members here.
/// </summary>
public class CLogicResult
{

}
