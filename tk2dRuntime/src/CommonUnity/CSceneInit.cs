/*
 * A MonoBehaviour whose Awake hook runs but does nothing.
 */
using UnityEngine;


namespace CommonUnity
{
	public class CSceneInit : MonoBehaviour
	{
		/// Unity Functions		///
		private void Awake()
		{    
		}
	}

}
