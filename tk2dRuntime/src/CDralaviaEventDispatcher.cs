using System.Collections.Generic;
/**
 * Simple implementation of the DispatcherInterface, extend/implement and you'll be able to provide a dispatcher from the outside 
 * without fiddeling around with java's provided dispatcher.dispatchEvent(...) alike anti-pattern ;P<br>
 * <br> 
 * I don't believe in private methods being final or performance gain by using if static classes... feel free to subclass 
 * <b>CDralaviaEventDispatcher</b>. But be aware of the utmost importance of a consice use of the same source for that event.
 * than said if you want a private var named lala to trace events as dispatched by <Code>this.lala</Code> you may implement the interface DispatcherInterface in <b>MyClass</b> and provide its own event dispatcher this way:<br>
 * <code> 
 *aEventDispatcher = new CDralaviaEventDispatcher(this).
 * </code>
 */
public class CDralaviaEventDispatcher {

	/** the listeners as given toward the dispatcher */
	private List<IDralaviaEventListener> m_Listeners = new List<IDralaviaEventListener>();

	/** as its called by java, the this value */
	private object m_source;

	/** mark, that the listener-list is locked for modification */
	private bool m_bLockedForModification = false;

	/** the added listeners, when the original list is locked */ 
	private List<IDralaviaEventListener> m_AddedListeners = null;

	/** the removed listeners, when the origoaml list is locked */
	private List<IDralaviaEventListener> m_RemovedListeners = null;

	/**
	 * Event dispatcher ragardless of source.
	 */
public CDralaviaEventDispatcher() {
  // With no source given, the dispatcher itself is reported as the event source.
  m_source=this;
}

/**
 * Event dispatcher binding source. 
 * If a component implements DispatcherInterface and references its handle this way, you'll be
 * able to use the source just as if it where some normal event model in java.
 * <code>event.getSource()</code>.
 * 
 * @param aSource source of the events, that will be dispatched, mostly the classes implementing
 * that event dispatchers count for its outer like <code>event.getSource()</code> would do in java 
 * that way.
 */
public CDralaviaEventDispatcher( object aSource ) {
  m_source=aSource;
}

/**
 * Register a EventListener with with the current dispatcher implementation.</p>
 * If a new listener is registered while the dispatcher is iterating over the
 * listeners, the new listener will <b>not</b> be called in this iteration, but
 * in the next called dispatchEvent.
 *
 * @param aEventListener The Listener that is to be registered.
 */
public void AddDralaviaEventListener( IDralaviaEventListener aEventListener ){
  // During a dispatch, additions are queued and applied after the loop, because changing
  // m_Listeners inside its foreach would throw. Duplicates are allowed: a listener added twice
  // receives each event twice.
  if( !m_bLockedForModification ) {
	m_Listeners.Add( aEventListener );
  } else {
	if( m_AddedListeners == null ) {
	  m_AddedListeners = new List<IDralaviaEventListener>();
	}
	m_AddedListeners.Add( aEventListener );
  }
}

/**
 * Remove a EventListener from this dispatcher implementation.</p>
 * If a listener to be removed is currently iterating over the list, the
 * removal will wait until the dispatcher is done with it's current iteration
 * and then perform the remove.
 * 
 * @param aEventListener The Listener that are to be removed.
 */
public void RemoveDralaviaEventListener( IDralaviaEventListener aEventListener ){
  // Removals during a dispatch are deferred too. A removed listener not yet reached still receives
  // the current event. Remove takes out only one occurrence.
  if( !m_bLockedForModification ) {
	m_Listeners.Remove( aEventListener );
  } else {
	if( m_RemovedListeners == null ) {
	  m_RemovedListeners = new List<IDralaviaEventListener>();
	}
	m_RemovedListeners.Add( aEventListener );
  }
}


/**
 * Mostly internal silent clear. Removes all listeners.
 */
public void RemoveAllDralaviaEventListeners(){
  // This replaces the list instead of clearing it and leaves the pending queues alone. Called
  // during a dispatch, the loop finishes over the old list, and queued changes then apply to the
  // new one.
  m_Listeners = new List<IDralaviaEventListener>();
}


/**
 * Dispatch the new event, which will be delivered to all listeners.
 * @param aEventId the id of the event
 */
public void DispatchDralaviaEvent( int aEventId ){
  // This overload always sends null as event data.
  DispatchDralaviaEvent( m_source, aEventId, null );
}

/**
 * Dispatch the new event, which will be delivered to all listeners.
 * @param aEventId event id
 * @param aEventData event data
 */
public void DispatchDralaviaEvent( int aEventId, object aEventData ){
  DispatchDralaviaEvent( m_source, aEventId, aEventData );
}

/**
 * Dispatch the new event, which will be delivered to all listeners.
 * @param aEventId the id of the event
 */
public void DispatchDralaviaEvent( object aSource, int aEventId, object aEventData ){ 
  // A dispatch from inside a listener leaves the list locked; the outermost one applies the changes.
  bool bNested = m_bLockedForModification;
  m_bLockedForModification = true;
  foreach( IDralaviaEventListener listener in m_Listeners ) {
	listener.OnDralaviaEvent( aSource, aEventId, aEventData );
  }
  if( bNested ) return;
  m_bLockedForModification = false;

  // update the listener list
  if( m_AddedListeners != null ) {
	foreach ( IDralaviaEventListener addedListener in m_AddedListeners ) {
	  m_Listeners.Add( addedListener );
	}     
	m_AddedListeners = null;
  }
  if( m_RemovedListeners != null ) {
	foreach ( IDralaviaEventListener removedListener in m_RemovedListeners ) {
	  m_Listeners.Remove( removedListener );
	}     
	m_RemovedListeners = null;
  }
}
}
