/*
 * Motor settings that can be serialized: acceleration and top speed, the motor prefab, and the
 * idle, race and roar sound clips.
 */
using UnityEngine;

[System.Serializable]
public struct MotorData
{
    public float acceleration;
    public float maxVelocity;    
    public GameObject motorPrefab;
    public AudioClip motorIdleSound;
    public AudioClip motorRaceSound; 
    public AudioClip motorRoar;
}
