/*
 * Holds a list of handlers that + and - add and remove. Trigger calls them together and drops any
 * whose target is gone.
 */
using System.Collections.Generic;
using UnityEngine;

public class KGFDelegate
{
		private List<KGFAccessor.ActionDelegator> itsDelegateList = new List<KGFAccessor.ActionDelegator>();
		
		/// <summary>
		/// Both operators change the list of the instance passed in and return that same instance,
		/// so d += h leaves d as the same object.
		/// </summary>
		public static KGFDelegate operator +(KGFDelegate theMyDelegate, KGFAccessor.ActionDelegator theDelegate) { 
				theMyDelegate.itsDelegateList.Add(theDelegate);
				return theMyDelegate; 
		}
		public static KGFDelegate operator -(KGFDelegate theMyDelegate, KGFAccessor.ActionDelegator theDelegate) { 
				theMyDelegate.itsDelegateList.Remove(theDelegate);
				return theMyDelegate; 
		}
			
		public void Trigger(object theSender) {
				Trigger(theSender, null);
		}
		
		public void Trigger(object theSender, System.EventArgs theArgs) {
				// Walks backwards so that RemoveAt does not skip the next handler, which means
				// handlers run in reverse order of adding. A delegate to a static method has a
				// null Target and is removed without being called.
				for (int i= itsDelegateList.Count - 1;  i >= 0; i--) {
						KGFAccessor.ActionDelegator aDelegate = itsDelegateList[i];
						
						if (aDelegate == null) {
								itsDelegateList.RemoveAt(i);
								continue;
						}
						if (aDelegate.Target == null) {
								itsDelegateList.RemoveAt(i);
								continue;
						}
						if (aDelegate.Target is MonoBehaviour) {
								// Unity's overloaded == reports a destroyed MonoBehaviour as null,
								// so handlers on destroyed components are dropped.
								if (((MonoBehaviour)aDelegate.Target) == null) {
										itsDelegateList.RemoveAt(i);
										continue;
								}
						}
						aDelegate(theSender, theArgs);
				}
		}
		public void Clear() {
				itsDelegateList.Clear();
		}
}
