/*
 * Keeps the motor near a fixed target speed by accelerating only while below it.
 */
using UnityEngine;

public class ConstVehicleController : AbstractVehicleInput
{
    public float velocity;

    void Update()
    {
        if(motor.velocity < velocity)
            motor.isAccelerating = true;
        else
            motor.isAccelerating = false;
    }
}
