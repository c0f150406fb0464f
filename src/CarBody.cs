/*
 * Physics body of a car, hanging from a ConfigurableJoint that is retuned every frame. Each
 * Update, unless paused, sets the joint's drive spring and break force for the current route flag.
 * It then runs either the two-second off-track timer, which ends by raising OnBackToTrackEvent, or
 * the two-second ghost timer, which returns the colliders from the Ghost layer to the Car layer.
 * Pausing stores and zeroes the rigidbody's velocities and the joint's angular X drive, and
 * unpausing restores them. ApplyData sets the base break force, and AddJoint replaces any existing
 * joint.
 */
using System;
using System.Collections;
using UnityEngine;

public class CarBody : MonoBehaviour
{
    /// <summary>
    /// Filled in Start from this object and its children; SetCollidersLayer moves exactly these
    /// colliders between layers.
    /// </summary>
    public Collider[] colliders;

    public new Rigidbody rigidbody;

    public ConfigurableJoinData configurableJointData;
    private ConfigurableJoint joint;
    public Action JoinBreakEvent;
    public Action OnBackToTrackEvent;

    /// <summary>
    /// Holds the joint's drive while paused, so it can be put back on resume.
    /// </summary>
    private JointDrive angularXDrive;

    private bool _paused;
    public bool paused
    {
        get { return _paused; }
        set
        {
            if (value == true)
            {
                savedVelocity = rigidbody.velocity;
                savedAngularVelocity = rigidbody.angularVelocity;
                rigidbody.velocity = Vector3.zero;
                rigidbody.angularVelocity = Vector3.zero;

                if (joint != null) //Заморозка джойнта
                {
                    angularXDrive = joint.angularXDrive;
                    // A default JointDrive has no spring, so the joint stops pulling the body
                    // while paused.
                    joint.angularXDrive = new JointDrive();
                }
            }
            else
            {
                if (joint != null) //Размораживание джойнта
                {
                    joint.angularXDrive = angularXDrive;
                }

                // Velocities were zeroed on pause, so a VelocityChange of the saved values brings
                // them back on top of any motion gained while paused.
                rigidbody.AddForce(savedVelocity, ForceMode.VelocityChange);
                rigidbody.AddTorque(savedAngularVelocity, ForceMode.VelocityChange);

            }
            _paused = value;
        }
    }

    private bool _offTrack;
    public bool offTrack
    {
        get { return _offTrack; }
        set
        {
            _offTrack = value;
        }
    }

    /// <summary>
    /// Seconds spent off track; reset once it passes 2.
    /// </summary>
    private float offTrackTime = 0;

    private void Start()
    {
        colliders = GetComponentsInChildren<Collider>();

        // Centre of mass fixed at 0.1 up and 0.7 back in local space.
        rigidbody.centerOfMass = new Vector3(0, 0.1f, -0.7f);
    }

    public void ApplyData(CarBodyData data)
    {
        rigidbody.mass = data.mass;

        configurableJointData = AppController.Instance.defaultConfigurableJointData;

        // The visual body is spawned at half scale and parented with its world position saved and
        // restored, and its rotation aligned to this object.
        GameObject body = Instantiate(data.body);
        body.transform.localScale = Vector3.one * 0.5f;
        Vector3 transformPosition = body.transform.position;
        body.transform.parent = transform;
        body.transform.localRotation = Quaternion.identity;
        body.transform.position = transformPosition;

        WheelsController wheelController = body.GetComponent<WheelsController>();

        if(wheelController != null)
        {
            // Lets the wheels spin from this rigidbody's velocity.
            wheelController.carRigidbody = rigidbody; 
        }



        // Base value scaled per flag in UpdateJointBreakForce.
        breakForce = configurableJointData.breakForce;
    }

    private float ghostStateTimer = 0;
    private bool ghostState = false;

    private float breakForce = 0;


    private RouteFlag flag;

    private void Update()
    {
        if (paused) return;

        UpdateJointBreakForce();

        // Off-track frames skip GhostHandler, so the ghost timer does not advance while off track.
        if (offTrack)
        {
            OffTrackHandler();
            return;
        }

        GhostHandler();
    }

    public void SetCollidersLayer(int i)
    {
        foreach (var collider in colliders)
        {
            collider.gameObject.layer = i;
        }
    }

    private void NormalState()
    {
        ghostState = false;
        SetCollidersLayer(Layers.Car);
    }

    public void GhostState()
    {
        ghostStateTimer = 0;
        ghostState = true;
        SetCollidersLayer(Layers.Ghost);
    }

    private void GhostHandler()
    {
        if (ghostState)
        {
            ghostStateTimer += Time.deltaTime;
            // After more than 2 seconds of ghost time, the colliders return to the Car layer.
            if (ghostStateTimer > 2)
            {
                NormalState();
                ghostStateTimer = 0;
            }
        }
    }

    private void OffTrackHandler()
    {
        offTrackTime += Time.deltaTime;
        if (offTrackTime > 2)
        {
            offTrackTime = 0;
            offTrack = false;

            if(OnBackToTrackEvent != null)
            {
                OnBackToTrackEvent();
            }
        }
    }

    /// <summary>
    /// Each flag change also makes UpdateJointBreakForce use the maximum break force for 0.05
    /// seconds through FlagSwitch.
    /// </summary>
    public void OnFlagChange(RouteFlag newFlag)
    {
        flag = newFlag;
        StartCoroutine(FlagSwitch());
    }

    /// <summary>
    /// Called by Unity when the joint breaks; logs the force and raises JoinBreakEvent.
    /// </summary>
    private void OnJointBreak()
    {
        Debug.Log("On break: " + joint.currentForce + " " + Math.Round(joint.currentForce.magnitude, 2));
        
        if (JoinBreakEvent != null)
        {
            JoinBreakEvent();
        }
    }

    private bool cantBreak = false;

    private IEnumerator FlagSwitch()
    {
        cantBreak = true;
        yield return new WaitForSeconds(0.05f);
        cantBreak = false;
    }

    private float targetBreakForce = 0;

    /// <summary>
    /// Recomputes the joint's break force each frame from the route flag. Elevations double it,
    /// curves take 75 percent, and loops make it unbreakable unless the body is upside down and too
    /// slow. The result is eased toward the target.
    /// </summary>
    private void UpdateJointBreakForce()
    {
        if (joint == null)
        {
            return;
        }
        JointDrive myDrive = joint.angularXDrive;
        // Stiffer drive spring (120) on straights and 90 elsewhere, applied even during ghost or
        // no-break periods.
        myDrive.positionSpring = flag == RouteFlag.Straight ? 120 : 90;

        joint.angularXDrive = myDrive;

        if (ghostState || cantBreak)
        {
            // Written directly, skipping the easing below.
            targetBreakForce = Single.MaxValue;

            return;
        }

        float modifier = 0.75f;

        switch (flag)
        {
            case RouteFlag.ElevationUp:
                targetBreakForce = breakForce * 2;
                break;
            case RouteFlag.ElevationDown:
                targetBreakForce = breakForce * 2;
                break;
            case RouteFlag.Loop:

                targetBreakForce = Single.PositiveInfinity;

                // The right side is positive only when the body points downward; e.g. mass 1 fully
                // upside down gives 20, so a speed under 18 lets the joint break at once.
                if ((rigidbody.velocity.magnitude + 2) < -20 * Vector3.Dot(Vector3.up, transform.up) * rigidbody.mass)
                {
                    targetBreakForce = 0;
                }

                break;
            case RouteFlag.CurveLeft:
                targetBreakForce = breakForce * modifier;
                break;
            case RouteFlag.CurveRight:
                targetBreakForce = breakForce * modifier;
                break;
            default:
                targetBreakForce = breakForce;
                break;
        }

        if (joint.breakForce != targetBreakForce)
        {
            // Capping first keeps the lerp finite when coming down from MaxValue or infinity: from
            // 10000 toward 1000 the next value is 8200.
            if(joint.breakForce > 10000)
            {
                joint.breakForce = 10000;
            }

            // Raising toward infinity is immediate, since a lerp to infinity yields infinity.
            targetBreakForce = Mathf.Lerp(joint.breakForce, targetBreakForce, 0.2f);
        }

        joint.breakForce = targetBreakForce;
    }

    public ConfigurableJoint AddJoint()
    {
        return AddJoint(configurableJointData);
    }

    public ConfigurableJoint AddJoint(ConfigurableJoinData data)
    {
        // The old joint is removed at once, so only the new ConfigurableJoint remains on the
        // object.
        if (joint != null) DestroyImmediate(joint);

        joint = gameObject.AddComponent<ConfigurableJoint>();
        data.Apply(joint);

        return joint;
    }

    public void DestroyJoint()
    {
        DestroyImmediate(joint);
    }

    ///##################################### Ignore

    private Vector3 savedVelocity = new Vector3();
    /// <summary>
    /// Motion captured by the paused setter and reapplied on resume.
    /// </summary>
    private Vector3 savedAngularVelocity = new Vector3();

    /// <summary>
    /// Editor marker at the rigidbody's world centre of mass.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(rigidbody.worldCenterOfMass, 0.1f);
    }

}
