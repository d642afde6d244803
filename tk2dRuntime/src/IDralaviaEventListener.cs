/**
 * the core interface of the widgets event dispatcher
 */
public interface IDralaviaEventListener {
  /// <summary>
  /// Called synchronously during dispatch. While it runs, changes to the listener list are queued
  /// until the dispatch ends.
  /// </summary>
  void OnDralaviaEvent(object aSource, int aEventId, object aEventData);
}
