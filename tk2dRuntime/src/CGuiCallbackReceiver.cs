/*
 * Passes GUI events up the object hierarchy. A receiver with an assigned IGuiCallbackReceiver
 * hands the event to it. Otherwise the event is forwarded to the CGuiCallbackReceiver on the
 * parent object, which repeats the same choice. An event that reaches a parent without a receiver
 * component is dropped, even if an ancestor further up has one.
 */
using UnityEngine;

public class CGuiCallbackReceiver : MonoBehaviour
{
  public virtual void OnGuiEvent( string _EventName, bool _bEventStart ) 
  {
    if ( null != m_CallbackReceiver )
    {
      m_CallbackReceiver.OnGuiEvent( _EventName, _bEventStart );
    }
    else
    {
      if ( null != GetComponent<Transform>() && null != GetComponent<Transform>().parent && null != GetComponent<Transform>().parent.gameObject )
      {
        CGuiCallbackReceiver Receiver = GetComponent<Transform>().parent.gameObject.GetComponent<CGuiCallbackReceiver>();
        if ( null != Receiver )
        {
          Receiver.OnGuiEvent( _EventName, _bEventStart );
        }
      }
    }
  }

  /// <summary>
  /// Button events follow the same route as OnGuiEvent, with the button, its new state and its
  /// identifier carried unchanged.
  /// </summary>
  public virtual void OnGuiButtonEvent( CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier ) 
  { 
    if ( null != m_CallbackReceiver )
    {
      m_CallbackReceiver.OnGuiButtonEvent( _Button, _eState, _EventIdentifier );
    }
    else
    {
      if ( null != GetComponent<Transform>() && null != GetComponent<Transform>().parent && null != GetComponent<Transform>().parent.gameObject )
      {
        CGuiCallbackReceiver Receiver = GetComponent<Transform>().parent.gameObject.GetComponent<CGuiCallbackReceiver>();
        if ( null != Receiver )
        {
          Receiver.OnGuiButtonEvent( _Button, _eState, _EventIdentifier );
        }
      }
    }
  }

  public IGuiCallbackReceiver GuiCallbackReceiver
  {
    get { return m_CallbackReceiver; }
    set { m_CallbackReceiver = value; }
  }

  private IGuiCallbackReceiver m_CallbackReceiver = null;
}
