/*
 * Base for drivers; each subclass sets the shared motor's isAccelerating flag every frame.
 */
using UnityEngine;

public abstract class AbstractVehicleInput : MonoBehaviour
{
    public MotorController_2 motor;
}
