/*
 * Rotates the object about its z axis each frame to face the mouse pointer, with optional clamping
 * of the angle.
 */
using UnityEngine;

public class PointToMouse : MonoBehaviour 
{
	public bool limitRotation;
	public float minAngle, maxAngle;

	void Start () {
	
	}
	
	void Update () {

		// The ray origin gives the pointer's world position through the main camera.
		Vector3 mousePos = Camera.main.ScreenPointToRay(Input.mousePosition).origin;
		mousePos.z = transform.position.z;
		// Example: pointer straight above gives Atan2 of positive dy and 0, which is 90 degrees;
		// results lie in -180 to 180 before clamping.
		float rot_z = Mathf.Atan2(mousePos.y - transform.position.y, mousePos.x - transform.position.x);
		float angle = Mathf.Rad2Deg * rot_z;
		if (limitRotation)
		{
			angle = Mathf.Clamp(angle, minAngle, maxAngle);
		}
		transform.localRotation = Quaternion.Euler(0f, 0f, angle);
	}
}
