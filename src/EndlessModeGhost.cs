/*
 * Ghost of the player's quickest lap in endless mode. The body's position and rotation are
 * recorded each physics step; when a lap ends in fewer steps than the best one of this race, its
 * recording becomes the ghost's path. The ghost replays the path from the start of each lap and
 * stays hidden while there is none. InitGhost clears the recording and the path.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessModeGhost : MonoBehaviour
{
    Car car;
    GameObject ghost;

    List<Vector3> positions = new List<Vector3>();
    List<Quaternion> rotations = new List<Quaternion>();
    List<Vector3> pathPositions = new List<Vector3>();
    List<Quaternion> pathRotations = new List<Quaternion>();
    int pathIndex;

    public void InitGhost()
    {
        if (car == null)
        {
            car = transform.parent.GetComponent<Car>();
            car.motor.LapChanged += OnLapChanged;
            ghost = Instantiate(AppController.Instance.currentCar.bodyData.ghost);
        }

        positions.Clear();
        rotations.Clear();
        pathPositions.Clear();
        pathRotations.Clear();
        pathIndex = 0;
        ghost.SetActive(false);
    }

    void FixedUpdate()
    {
        if (car == null || car.motor.paused) return;

        positions.Add(transform.position);
        rotations.Add(transform.rotation);

        if (pathPositions.Count == 0) return;

        ghost.transform.position = pathPositions[pathIndex];
        ghost.transform.rotation = pathRotations[pathIndex];
        if (pathIndex < pathPositions.Count - 1) pathIndex++;
    }

    void OnLapChanged()
    {
        if (pathPositions.Count == 0 || positions.Count < pathPositions.Count)
        {
            List<Vector3> oldPositions = pathPositions;
            List<Quaternion> oldRotations = pathRotations;
            pathPositions = positions;
            pathRotations = rotations;
            positions = oldPositions;
            rotations = oldRotations;
        }

        positions.Clear();
        rotations.Clear();
        pathIndex = 0;
        ghost.SetActive(pathPositions.Count > 0);
    }
}
