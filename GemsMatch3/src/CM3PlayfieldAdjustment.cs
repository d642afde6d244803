/*
 * Scales the object uniformly at start, using its x scale and the camera aspect ratio.
 */
using UnityEngine;

class CM3PlayfieldAdjustment : MonoBehaviour {
    
	void Start () {
	    var scale = transform.localScale;
		
		// With x scale 1: aspect 1.6 gives min 1 and factor 1; aspect 1.28 gives min 0.8 and
		// factor 0.75.
		float sizeMultiplicator = - 1f / Mathf.Min(scale.x * Camera.main.aspect / 1.6f, 1.0f) + 2f;
		sizeMultiplicator *= scale.x;
		
		scale.Set(sizeMultiplicator, sizeMultiplicator,1);
		transform.localScale = scale;
	}
}
