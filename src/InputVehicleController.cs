/*
 * Accelerates the assigned motor while keypad 8 or the left mouse button is held.
 */
using UnityEngine;

public class InputVehicleController : AbstractVehicleInput
{
    void Update()
    {
        if(motor != null)
            motor.isAccelerating = Input.GetKey(KeyCode.Keypad8) || Input.GetMouseButton(0);
    }
}
