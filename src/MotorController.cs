/*
 * Drives a pin rigidbody along a chain of polylines at a speed that grows while accelerating and
 * decays otherwise. FixedUpdate, when neither paused nor off track, updates velocity and moves the
 * pin by velocity times the step. At the end of a polyline it jumps to the next one and raises
 * LapChanged, and it raises flagChange when the segment's flag differs from the last one. Changing
 * isAccelerating after StartRace opens a 0.1-second window with velocity frozen. Every pin move
 * also sets the global Time.timeScale from the change in momentum.
 */
using System;
using System.Collections;
using UnityEngine;

public class MotorController : MonoBehaviour
{
    public Action LapChanged;
    public Action<RouteFlag> flagChange;

    private RouteFlag flag;

    public Polyline polyline;
    private PolylineSegmentPosition segmentPosition;
    public PolylineSegmentPosition polylineSegmentPosition { get { return PolylineSegmentPosition.Copy(segmentPosition); } }

    public Rigidbody pinRigidbody;

    [SerializeField] private float _velocity = 0;
    /// <summary>
    /// Clamped to 0..maxVelocity; maxVelocity is 0 until ApplyData, so velocity stays 0 until then.
    /// </summary>
    public float velocity { get { return _velocity; } set { _velocity = Mathf.Clamp(value, 0, maxVelocity); } }
    
    private float maxVelocity = 0;

    private float _acceleration = 0;
    public float acceleration
    {
        get { return _acceleration; }
        private set { _acceleration = value; }
    }


    /// <summary>
    /// Total distance travelled; Restart does not reset it.
    /// </summary>
    private float distance = 0;

    [SerializeField] private bool started = false;

    /// <summary>
    /// Fraction of the current polyline covered: the position's distance over the polyline's total
    /// length.
    /// </summary>
    public float normalizedPolylineDistance { get { return segmentPosition.distance / polyline.totalLength; } }
    public Quaternion rigidbodyRotation { get { return pinRigidbody.rotation; } }
    /// <summary>
    /// Point 0.3 units behind the pin along its forward axis.
    /// </summary>
    public Vector3 connectPosition { get { return pinRigidbody.position + pinRigidbody.transform.forward * -0.3f; } }

    internal float GetDistance()
    {
        return distance; 
    }

    ///################################ Logic

    [SerializeField] private bool offtrack = false; 

    private bool _isAccelerating = false;
    public bool isAccelerating
    {
        get { return _isAccelerating; }
        set
        {
            // Ignored before StartRace and when unchanged; otherwise stops every coroutine on this
            // component and restarts the input-delay countdown.
            if (!started) return;
            if (_isAccelerating == value) return;

            StopAllCoroutines();
            lastClickTime = 0;
            StartCoroutine(CountLastClick());
            _isAccelerating = value;
        }
    }

    public Vector3 lastFrameForce = Vector3.zero;
    private Vector3 deltaForce = Vector3.zero;
    private bool _paused = false;
    public bool paused
    {
        get { return _paused; }
        set
        {
            _paused = value;
        }
    }

    private float lastClickTime = 0;
    private bool inputDelay = false;
    private float clickDelay = 0.1f;

    private void DestroyInput()
    {
        var input = GetComponent<AbstractVehicleInput>();

        Destroy(input);
    }
    public void Initialize()
    {
        segmentPosition = new PolylineSegmentPosition(polyline.firstSegment);

        transform.position = segmentPosition.point;
        transform.rotation = segmentPosition.rotation;
    }

    public void ApplyData(MotorData data)
    {
        acceleration = data.acceleration;
        maxVelocity = data.maxVelocity;
    }

    /// <summary>
    /// Puts the pin back on the first segment of the given polyline with speed 0; it moves again
    /// only after StartRace.
    /// </summary>
    public void Restart(Polyline polyline)
    {
        velocity = 0;
        this.polyline = polyline;

        started = false;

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

        // This step's travel; the field below accumulates it.
        float distance = velocity * time;
        this.distance += distance;

        UpdateRigidbody(distance);
    }

    private IEnumerator CountLastClick()
    {
        // Below 0.1 speed no delay window starts.
        if (velocity < 0.1f)
        {
            yield return null;
            yield break;
        }
        inputDelay = true;
        // lastClickTime counts frame time up to clickDelay (0.1 s); velocity is held until then.
        while (lastClickTime < clickDelay)
        {
            yield return null;
            lastClickTime += Time.deltaTime;
        }

        lastClickTime = 0;
        inputDelay = false;
    }

    private void UpdateVelocity(float time)
    {
        if (inputDelay) return;

        if (isAccelerating)
        {
            velocity += acceleration * time;
        }
        else
        {
            // Coasting loses its own value per second plus a fixed 0.2 percent of maxVelocity per
            // step, e.g. maxVelocity 20, velocity 10, step 0.02: 10 − (0.2 + 0.04) = 9.76.
            velocity -= velocity * time + maxVelocity * 0.002f;
        }
    }

    private void UpdateRigidbody(float distance)
    {
        // At most one polyline change per step: the leftover distance is carried onto the next
        // polyline's first segment.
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

        // LookAt runs before the pin moves, turning this transform toward the new point.
        transform.LookAt(segmentPosition.point);
        pinRigidbody.MovePosition(segmentPosition.point);
        pinRigidbody.MoveRotation(segmentPosition.rotation);

        CheckForce();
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
    /// Steps forward segment by segment while the position's flag equals the starting one, moving
    /// to the next polyline when GetNextSegment returns a default segment; returns at once if the
    /// flag is None.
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
    
    public void OffTrack() 
    { 
        offtrack = true;
        
        StopAllCoroutines();
        inputDelay = false; 
        
        // Advances the pin 0.1 along the path once, since FixedUpdate stops moving it while off
        // track.
        UpdateRigidbody(0.1f);

        velocity = 0; 
        
    }
    public void BackToTrack() 
    { 
        offtrack = false; 
        
        inputDelay = false; 
    }

    /// <summary>
    /// Computes velocity × pin mass × forward and differences it against the previous step. A drop
    /// of more than 0.02 per step in its y part (y × 100 &lt; −2) sets the global time scale to
    /// 0.2, otherwise it is set to 1. This affects every object in the game.
    /// </summary>
    private void CheckForce()
    {
        {
            var force = velocity * pinRigidbody.mass * transform.forward;

            deltaForce = force - lastFrameForce;
            lastFrameForce = force;

            if (deltaForce.magnitude > 0.16f)
            {
                Debug.Log("Force: " + deltaForce * 100 + " value: " + deltaForce.magnitude);
            }

            if(deltaForce.y * 100 < -2)
            {
                Time.timeScale = 0.2f; 
            }
            else
            {
                Time.timeScale = 1f;
            }

        }
    }

}
