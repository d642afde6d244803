using UnityEngine;

namespace CommonUnity
{
	public class CRotate : MonoBehaviour
	{
	    public Vector3  AnglePerSec;


	    protected void Update()
	    {
	        float yRotationAngle = Time.deltaTime;
	        transform.Rotate(AnglePerSec.x * yRotationAngle, AnglePerSec.y * yRotationAngle, AnglePerSec.z * yRotationAngle);
	    }
	}
}
