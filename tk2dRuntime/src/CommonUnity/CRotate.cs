/*
 * Turns its GameObject every frame by AnglePerSec degrees per second, scaled by the frame time.
 */
using UnityEngine;

namespace CommonUnity
{
	public class CRotate : MonoBehaviour
	{
	    public Vector3  AnglePerSec;


	    protected void Update()
	    {
	        float deltaTime = Time.deltaTime;
	        transform.Rotate(AnglePerSec.x * deltaTime, AnglePerSec.y * deltaTime, AnglePerSec.z * deltaTime);
	    }
	}
}
