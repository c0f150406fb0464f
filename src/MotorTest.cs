/*
 * Moves the object each frame by speed scaled by frame time.
 */
using UnityEngine;

public class MotorTest : MonoBehaviour
{
    public float speed = 1;
    void Update()
    {
        transform.Translate(Vector3.forward * Time.deltaTime * speed);
    }
}
