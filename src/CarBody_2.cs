/*
 * Moves a car body's rigidbody between being held on the track, being off the track, and being
 * paused. On the track it pushes the body down along its own down axis each frame and ends any
 * ghost phase after 2 seconds. Off the track it lets world gravity act for 1.2 seconds, then
 * raises OnBackToTrackEvent so a subscriber can reattach it. Update does nothing until ApplyData
 * has run, and pausing stores rotation and velocity for resuming to restore.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class CarBody_2 : MonoBehaviour
{
    Collider[] colliders;
    public Rigidbody myRigid;
    Vector3 offset;

    Vector3 savedVelocity = Vector3.zero;

    public Action JoinBreakEvent;
    public Action OnBackToTrackEvent;

    public AudioSource motorIdleAudio;
    public AudioSource motorWorkAudio;

    public float bodyAudioIdleLevel = 0.1f;
    public float bodyAudioRaceLevel = 0.1f;
    bool _paused;
    public bool paused
    {
        set
        {
            SetPause(value);
            _paused = value;
        }
        get => _paused;
    }

    Quaternion pausedRotation;
    bool _offTrack;
    public bool offTrack {
        get => _offTrack;
        set{
            _offTrack = value;
        }
    }
    
    float offTrackTime;
    float ghostStateTimer;
    bool ghostState;
    bool started;

    ConfigurableJoint joint;

    void Awake()
    {
        colliders = GetComponentsInChildren<Collider>();
        myRigid = GetComponent<Rigidbody>();
        // The centre of mass is a fixed local point, the same for every car whatever mass
        // ApplyData sets.
        myRigid.centerOfMass = new Vector3(0,.1f,-.7f);
    }

    public void ApplyData(CarBodyData data)
    {
        myRigid.mass = data.mass;  

        started = true;

        var wheelsController = GetComponentInChildren<WheelsController>();
        if(wheelsController != null)
        {
            wheelsController.carRigidbody = myRigid;
        }

    }

    void Update()
    {
        if(!started) return;

        if(paused) 
        {
            // On-track cars stay non-kinematic while paused, so their rotation is rewritten every
            // frame to hold them still.
            if(!offTrack) transform.rotation = pausedRotation;
            return;   
        }
        
        if(offTrack)
        {
            OffTrackHandler();
        }
        else
        {
            ApplyGravity();
            GhostHandler();
        }
    }

    public bool GetGhostStatus()
    {
        return ghostState;
    }

    void GhostHandler()
    {
        if(ghostState)
        {
            ghostStateTimer += Time.deltaTime;
            // The timer only advances while the car is on the track and unpaused, so a ghost phase
            // lasts just over 2 seconds of that time.
            if(ghostStateTimer > 2)
            {
                NormalState();
                ghostStateTimer = 0;
            }
        }
    }

    void OffTrackHandler()
    {
        offTrackTime += Time.deltaTime;

        if(offTrackTime > 1.2f)
        {
            offTrackTime = 0;
            offTrack = false;
            // World gravity goes off again because ApplyGravity supplies the downward push once
            // the car is back on the track.
            myRigid.useGravity = false;

            if(OnBackToTrackEvent != null) OnBackToTrackEvent();
        }
    }  

    void SetPause(bool value)
    {
        if(value == true)
        {
            pausedRotation = transform.rotation;
            savedVelocity = myRigid.velocity;
            
            SetOfftrackRigid(value);
        }
        else
        {
            SetOfftrackRigid(value);

            transform.rotation = pausedRotation;
            myRigid.velocity = savedVelocity;
        }   
    }

    void SetOfftrackRigid(bool value)
    {
        // Only an off-track body is made kinematic; an on-track body keeps its physics while
        // paused.
        if(offTrack)
        {
            myRigid.isKinematic = value;
            myRigid.useGravity = !value;
        }
    }

    void ApplyGravity()
    {
        // At 10 units/s² along the body's own down, the car presses onto the surface even on
        // slopes.
        myRigid.AddForce(-transform.up * 10, ForceMode.Acceleration);
    }

    public ConfigurableJoint AddJoint(ConfigurableJoinData data)
    {
        // The old joint is removed at once, so the object never carries two joints.
        if(joint != null) DestroyImmediate(joint);

        joint = gameObject.AddComponent<ConfigurableJoint>();
        data.Apply(joint);

        return joint;
    }

    public void BreakJoint(bool collision)
    {
        // Without a collision the joint goes at once; after a collision Destroy removes it at the
        // end of the frame, and both leave the car falling under gravity until OffTrackHandler's
        // timer ends.
        if(!collision)
            DestroyJoint();
        else
            Destroy(joint);

        offTrack = true;
        myRigid.useGravity = true;
    }

    public void DestroyJoint()
    {
        DestroyImmediate(joint);
    }

    void OnJointBreak()
    {
        // Only the event is raised here; the body's state is left for subscribers to change.
        if(JoinBreakEvent != null) JoinBreakEvent();
    }   

    public void Restart()
    {
        DestroyJoint();
        offTrackTime = 0;
        offTrack = false;
        ghostState = false;
        myRigid.useGravity = false;
        myRigid.isKinematic = false;
    }

    void OnCollisionEnter(Collision collision) 
    {
        if(collision.rigidbody == null) return;
        
        // Only a same-layer car that is still on the track breaks this one, so ghosts and cars
        // already off the track pass harmlessly.
        if(collision.rigidbody.gameObject.layer == gameObject.layer && !collision.rigidbody.GetComponent<CarBody_2>().offTrack)
        {
            BreakUponCollision();
        }
    }

        public void BreakUponCollision()
    {
        transform.parent.GetComponent<Car>().ForceBreak(true);
    }

    public void SetCollidersLayer(int i)
    {
        foreach (var collider in colliders)
        {
            // Only the colliders found in Awake change layer.
            collider.gameObject.layer = i;
        }
    }

    void NormalState()
    {
        ghostState = false;
        SetCollidersLayer(Layers.Car);
    }

    public void GhostState()
    {
        // Resetting the timer means a new call restarts the 2-second ghost phase.
        ghostStateTimer = 0;
        ghostState = true;
        SetCollidersLayer(Layers.Ghost);
    }
}
