/*
 * Chases a target from behind and above, pushing further back as the target's rigidbody speeds up,
 * and always faces it.
 */
using UnityEngine;
 
public class CameraFollow : MonoBehaviour {
 
	public Transform target;
	public float distance;
	public float height;
	public Vector3 offset;
 
	public bool followPosition;
	public Rigidbody targetRigidbody;
	public float maxDistanceMultipleir = 2;
	public float cameraSpeed = 1;
	
	
	void LateUpdate () {
		var d = distance;
		if (targetRigidbody) {
			// Speed over 8 scales distance, clamped to 1..maxDistanceMultipleir; e.g. 12 m/s gives
			// 1.5×.
			d *= Mathf.Clamp(targetRigidbody.velocity.magnitude / 8f, 1, maxDistanceMultipleir);
		}
		if (followPosition) {
			transform.position = Vector3.Lerp(transform.position, target.transform.position  + Vector3.up * height - target.transform.forward * d + offset, Time.deltaTime * cameraSpeed);
		}
		transform.LookAt(target);
	}
}
