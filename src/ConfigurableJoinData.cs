/*
 * Joint settings shared by the car bodies: the break force and the angular X drive that Apply
 * copies onto a new joint.
 */
using System;
using UnityEngine;

[Serializable]
public class ConfigurableJoinData
{
    public float breakForce;
    public JointDrive angularXDrive;

    public void Apply(ConfigurableJoint joint)
    {
        joint.breakForce = breakForce;
        joint.angularXDrive = angularXDrive;
    }
}
