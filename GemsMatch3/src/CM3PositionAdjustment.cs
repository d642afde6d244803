/*
 * At start, sets the object's local x from a linear function of the camera aspect ratio; each
 * subclass supplies the slope and the offset.
 */
using UnityEngine;

abstract class CM3PositionAdjustment : MonoBehaviour {
	
	protected abstract float xPosFunc(float ratio);
	
	void Start () {
		var pos = transform.localPosition;
		pos.x = xPosFunc(Camera.main.aspect);
		transform.localPosition = pos;
	}
}

class CM3LogoAdjustment : CM3PositionAdjustment {

	protected override float xPosFunc (float ratio) {
		// At aspect 1.6 this gives about -6.93.
		return -5.083732f * ratio + 1.200059f;
	}

}

class CM3ProgressDisplayAdjustment : CM3PositionAdjustment {

	protected override float xPosFunc (float ratio) {
		return 2.531301f * ratio + 2.780941f;
	}

}
