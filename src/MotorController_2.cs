/*
 * Moves the car's motor rigidbody along a chain of polylines and reports its motion through
 * events. FixedUpdate, unless paused or off track, updates velocity and advances by velocity times
 * the fixed step, carrying leftover distance onto the next polyline with LapChanged. It then
 * raises OnSegmentPositionUpdate with the segment's pitch, moves the rigidbody, and raises
 * flagChange when the segment's flag changes. Every velocity write raises OnVelocityUpdate with
 * speed as a fraction of maxVelocity. Initialize must run before pausing or movement, since it
 * caches the rigidbody and creates the segment position.
 */
using System;
using System.Collections;
using UnityEngine;


public class MotorController_2 : MonoBehaviour
{
    public Action LapChanged;
    public Action<RouteFlag> flagChange;
    public Action<float> OnSegmentPositionUpdate;
    public Action<float> OnVelocityUpdate;
    public Action OnOfftrack;
    public Action OnBackTrack;
    [HideInInspector]
    public RouteFlag flag;

    public Polyline polyline;
    private PolylineSegmentPosition segmentPosition;
    public PolylineSegmentPosition polylineSegmentPosition { get { return PolylineSegmentPosition.Copy(segmentPosition); } }
    
    [SerializeField] private float _velocity = 0;
    public float velocity
    { 
        get
        {
            return _velocity;
        }
        set
        {
            // Clamped to 0..maxVelocity and reported as a fraction, e.g. 15 of 20 gives 0.75; the
            // zero writes in Restart and OffTrack report 0.
            value = Mathf.Clamp(value, 0, maxVelocity);
            _velocity = value;

            if(OnVelocityUpdate!=null)
            OnVelocityUpdate(value / maxVelocity);
        }
    }
    /// <summary>
    /// Same fraction as reported to OnVelocityUpdate, but without raising the event.
    /// </summary>
    public float velocityValue { get { return velocity / maxVelocity; } }

    private float maxVelocity = 0;

    private float _acceleration = 0;
    public float acceleration
    {
        get { return _acceleration; }
        private set { _acceleration = value; }
    }


    public float distance = 0;

    [SerializeField] private bool started = false;

    public float normalizedPolylineDistance { get { return segmentPosition.distance / polyline.totalLength; } }
    /// <summary>
    /// Local position moved 0.4 along world forward (subtracting forward × −0.4 adds it) and 0.003
    /// up; Car places the body here when re-joining.
    /// </summary>
    public Vector3 connectPosition { get { return transform.localPosition - transform.forward * -0.4f + transform.up * 0.003f; } }

    internal float GetDistance()
    {
        return distance; 
    }

    ///################################ Logic

    [SerializeField, HideInInspector] 
    public bool offtrack = false;

    private bool _isAccelerating = false;
    public bool isAccelerating
    {
        get { return _isAccelerating; }
        set
        {
            if (!started) return;
            if (_isAccelerating == value) return;

            StopAllCoroutines();
            lastClickTime = 0;
            StartCoroutine(CountLastClick());
            _isAccelerating = value;
        }
    }

    private Rigidbody myRigid;

    private bool _paused = false;
    public bool paused
    {
        get { return _paused; }
        set
        {
            // Repeated writes of the same value are ignored, so a second pause cannot overwrite
            // the saved motion.
            if (paused == value) return;

            if (value)
            {
                savedVelocity = myRigid.velocity;
                savedAngularVelocity = myRigid.angularVelocity;
                savedPosition = transform.localPosition; 
            }
            else
            {
                // A zero saved velocity skips the restore; otherwise speed returns at 75 percent,
                // with the saved angular velocity and local position.
                if (savedVelocity != Vector3.zero)
                {
                    myRigid.velocity = savedVelocity * 0.75f;
                    myRigid.angularVelocity = savedAngularVelocity;
                    transform.localPosition = savedPosition;
                }
            }

            _paused = value; 
        }
    }

    private float lastClickTime = 0;
    private bool inputDelay = false;

    /// <summary>
    /// Set by Car from the body's mass; scales the coasting loss.
    /// </summary>
    public float mass = 1;

    Vector3 savedPosition = Vector3.zero;
    Vector3 savedVelocity = Vector3.zero;
    Vector3 savedAngularVelocity = Vector3.zero;

    private float clickDelay = 0.1f;
    public float futurePositionDistance = 2f;

    /// <summary>
    /// Below 0.1 speed no window starts; otherwise velocity is held for clickDelay seconds of frame
    /// time.
    /// </summary>
    private IEnumerator CountLastClick()
    {
        if (velocity < 0.1f)
        {
            yield return null;
            yield break;
        }
        inputDelay = true;
        while (lastClickTime < clickDelay)
        {
            yield return null;
            lastClickTime += Time.deltaTime;
        }

        lastClickTime = 0;
        inputDelay = false;
    }
    /// <summary>
    /// Caches the rigidbody and places the motor on the first segment of the current polyline.
    /// </summary>
    public void Initialize()
    {
        myRigid = GetComponent<Rigidbody>();

        segmentPosition = new PolylineSegmentPosition(polyline.firstSegment);

        transform.position = segmentPosition.point;
        transform.rotation = segmentPosition.rotation;
    }

    public void ApplyData(MotorData data)
    {
        acceleration = data.acceleration;
        maxVelocity = data.maxVelocity;
    }

    public void Restart(Polyline polyline)
    {
        velocity = 0;
        // Clearing savedVelocity stops a later unpause from restoring motion from before the
        // restart.
        savedVelocity = Vector3.zero;

        this.polyline = polyline;

        started = false;
        // Set directly, because the isAccelerating setter ignores writes when not started.
        _isAccelerating = false;

        Initialize(); 

    }
    
    public void End()
    {
        started = false;
        
        _isAccelerating = false;
    }

    public void StartRace()
    {
        started = true;
    }

    private void FixedUpdate()
    {
        if (paused) return;
        if (offtrack) return;

        Move();
        CheckForFlagChange();
    }
    
    private void Move()
    {
        float time = Time.fixedDeltaTime;
        
        UpdateVelocity(time);

        float distance = velocity * time;
        this.distance += distance;

        UpdateTransform(distance);
    }

    private void UpdateVelocity(float time)
    {
        if (inputDelay) return;
        if (paused) return;

        if (isAccelerating)
        {
            velocity += acceleration * time;
        }
        else
        {
            // With maxVelocity 20, mass 1, step 0.02 and velocity 10, the loss is 0.2 + 0.08,
            // leaving 9.72; heavier cars slow faster.
            velocity -= velocity * time + maxVelocity * 0.2f * time * mass;
        }
    }

    private void UpdateTransform(float distance)
    {
        // At most one polyline change per step; the remainder continues on the next polyline's
        // first segment.
        if (polyline.DistanceToEndOfPolyline(segmentPosition) < distance)
        {
            distance -= polyline.DistanceToEndOfPolyline(segmentPosition);

            polyline = polyline.nextPolyline;
            segmentPosition.Reset(polyline.firstSegment);

            if(LapChanged != null)
            {
                LapChanged();
            }
        }

        polyline.UpdateSegmentPosition(segmentPosition, distance);

        if (OnSegmentPositionUpdate != null)
        {
            // Car.CheckForce handles this event and may call OffTrack during it.
            OnSegmentPositionUpdate(segmentPosition.rotation.eulerAngles.x);
        }

        // Rechecked because a handler of the event above can set offtrack; the rigidbody is then
        // left where it is.
        if (offtrack) return;

        GetComponent<Rigidbody>().MovePosition(segmentPosition.point);
        GetComponent<Rigidbody>().MoveRotation(segmentPosition.rotation);
    }

    private void CheckForFlagChange()
    {
        if (segmentPosition.flag != flag)
        {
            flag = segmentPosition.flag;

            if (flagChange != null)
            {
                flagChange(flag);
            }
        }
    }

    /// <summary>
    /// Steps forward while the position's flag equals the starting one, moving to the next polyline
    /// on a default segment; returns at once for None.
    /// </summary>
    private void FindNoFlagSegment()
    {
        if (segmentPosition.flag.Equals(RouteFlag.None)) return;

        RouteFlag initialFlag = segmentPosition.flag;

        while (segmentPosition.flag.Equals(initialFlag))
        {
            PolylineSegment nextSegment = polyline.GetNextSegment(segmentPosition.segment);
            if (nextSegment.isDefault)
            {
                polyline = polyline.nextPolyline;
                nextSegment = polyline.firstSegment;
            }
            segmentPosition.segment = nextSegment;
            segmentPosition.positionOnSegment = 0;
        }
    }
    
    /// <summary>
    /// offtrack is set before the speed reset, so listeners see it while handling the zero report.
    /// </summary>
    public void OffTrack() 
    { 
        offtrack = true;
        
        StopAllCoroutines();
        inputDelay = false; 

        velocity = 0; 
        
    }
    /// <summary>
    /// Clears only the flag and the input delay; speed is left as it was.
    /// </summary>
    public void BackToTrack() 
    { 
        offtrack = false;

        inputDelay = false; 
    }

}
