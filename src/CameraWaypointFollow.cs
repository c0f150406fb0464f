/*
 * Places the camera on a closed Catmull-Rom curve through the waypoints, at the same fraction of
 * the loop as the vehicle's normalized track distance. Cumulative waypoint distances are cached
 * first. Each frame, a binary search over them finds the segment, and the curve is sampled inside
 * it while the camera looks at the vehicle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraWaypointFollow : MonoBehaviour {

	public List<Transform> waypoints = new List<Transform>();
	public int drawSteps = 6;
	public Vector3[] positions;
	public float[] distances;
	float totalDistance;
	public MotorController_2 vc;
	public bool inverse;
	public float offset = 0f;
	public Transform target;

	[ContextMenu("Cache")]
	public void CachePositionsAndDistances() {
		float distance = 0;
		distances = new float[waypoints.Count + 1];
		positions = new Vector3[waypoints.Count];
		Vector3 lastPosition = waypoints[0].position;
		for (int i = 0; i < waypoints.Count; i++) {
			var nextPosition = waypoints[(i + 1) % waypoints.Count].position;
			positions[i] = nextPosition;
			distances[i] = distance;
			distance += Vector3.Distance(lastPosition, nextPosition);
			lastPosition = nextPosition;
		}
		distances[distances.Length - 1] = distance;
		totalDistance = distance;
	}

	void SetNormalizedPosition(float normalizedPosition) {
		normalizedPosition -= offset;	
		// Wraps into [0,1), so an offset past the start still lands on the loop.
		normalizedPosition = Mathf.Repeat(normalizedPosition, 1);
		if (inverse) {
			normalizedPosition = 1 - normalizedPosition;
		}

		float distance = normalizedPosition * totalDistance;
		transform.position = GetPointAtDistance(distance);
	}

	Vector3 GetPointAtDistance(float distance) {
		// The segment runs from waypoint index to index+1, with neighbours on both sides wrapped
		// around the loop as curve controls.
		int index = FindIndexAtDistance(distance);

		Vector3 p0 = waypoints[(index - 1 + waypoints.Count) % waypoints.Count].position;
		Vector3 p1 = waypoints[index].position;
		Vector3 p2 = waypoints[(index + 1) % waypoints.Count].position;
		Vector3 p3 = waypoints[(index + 2) % waypoints.Count].position;

		// The fraction within the segment uses straight-line lengths, e.g. 25 in [20,30] gives
		// 0.5.
		float i = Mathf.InverseLerp(distances[index], distances[index + 1], distance);
		return CatmullRom(p0, p1, p2, p3, i);
	}

	int FindIndexAtDistance(float distance) {
		return BinarySearch(0, distances.Length - 1, distance);
	}

	/// <summary>
	/// Halves the range until min and max are adjacent, returning the last index whose distance is
	/// not below the value. For 25 on the square: (0,4), then (2,4), then (2,3), which returns 2.
	/// </summary>
	int BinarySearch(int min, int max, float distance) {
		if (min == max - 1) {
			return min;
		}

		int mid = (min + max) / 2;
		if (distances[mid] < distance) {
			//mid is smaller, search upper
			return BinarySearch(mid, max, distance);	
		} else {
			return BinarySearch(min, mid, distance);
		}
	}


	void Update () {
		if (vc) {
			SetNormalizedPosition(vc.normalizedPolylineDistance);
			transform.LookAt(vc.transform);
		}
	}

	void Start () {
		// Falls back to the serialized last distance when the cache was not run in this session.
		if (totalDistance == 0) {
			totalDistance = distances[distances.Length - 1];
		}
		StartCoroutine(FindVehicleController());
	}

	IEnumerator FindVehicleController() {
		// Polls once per frame until a vehicle controller exists.
		while (vc == null) {
			vc = FindObjectOfType<MotorController_2>();
			yield return null;
		}
	}

	/// <summary>
	/// Uniform Catmull-Rom between p1 (i = 0) and p2 (i = 1).
	/// </summary>
	Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float i)
	{
	    return 0.5f * (2f * p1 + (-p0 + p2) * i + (2f * p0 - 5f * p1 + 4f * p2 - p3) * i * i + (-p0 + 3f * p1- 3f * p2 + p3) * i * i * i);
	}

	void OnDrawGizmos () {
		Gizmos.color = Color.red;

		for (int i = 0; i < waypoints.Count; i++) {
			Gizmos.DrawSphere(waypoints[i].position, 1f);

			Vector3 p0 = waypoints[(i - 1 + waypoints.Count) % waypoints.Count].position;
			Vector3 p1 = waypoints[i].position;
			Vector3 p2 = waypoints[(i + 1) % waypoints.Count].position;
			Vector3 p3 = waypoints[(i + 2) % waypoints.Count].position;

			// Draws each segment as drawSteps straight pieces.
			for (int j = 0; j < drawSteps; j++) {
				Vector3 start = CatmullRom(p0, p1, p2, p3, j / (float)drawSteps);
				Vector3 end = CatmullRom(p0, p1, p2, p3, (j + 1) / (float)drawSteps);
				Gizmos.DrawLine(start, end);
			}
		}
	}
}
