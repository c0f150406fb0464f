/*
 * Per-car body settings that can be serialized: the rigidbody mass that CarBody_2.ApplyData
 * applies, spring strengths and break thresholds for turns and ramps, and the body and ghost
 * objects.
 */
using UnityEngine;

[System.Serializable]
public struct CarBodyData
{
    [Header("Sets the mass of rigidbody. Makes car slow down faster")]
    public float mass;
    [Header("Spring that works when turning")]
    public float horizontalSpringValue;
    [Header("Spring that works when going up and down the ramp")]
    public float verticalSpringValue;
    [Header("When to break when going up and down the ramp")]
    public float deltaRotationValue;
    [Header("When to break when turning")]
    public float tiltAngleDelta;
    public GameObject body;
    public GameObject carBody;
    public GameObject ghost;
}
