/*
 * Spins each wheel transform about its local x axis by the car rigidbody's forward speed every
 * frame.
 */
using UnityEngine;

public class WheelsController : MonoBehaviour
{
    public Rigidbody carRigidbody;

    public Transform[] wheels;

    private void Update()
    {
        if (carRigidbody == null) return;

        float rotation = Vector3.Dot(carRigidbody.velocity, transform.forward);
        // Gives 120 degrees per second per unit of speed, e.g. 5 units/s at 0.02 s per frame turns
        // each wheel 12 degrees.
        rotation *= Time.deltaTime * 120;

        foreach (var wheel in wheels)
        {
            wheel.Rotate(rotation, 0, 0);
        }
    }
}
