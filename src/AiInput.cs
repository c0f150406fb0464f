/*
 * Computer driver that accelerates only while its speed after one physics step stays under a
 * limit. The limit comes from walking the track segments ahead for as far as the car needs to
 * stop. Each segment gets a safe speed by its type, and the code works back to the fastest speed
 * from which the car can still slow to it in time. The lowest result, scaled by a random 0.93 to
 * 1.05, is the limit.
 */
using System.Collections.Generic;
using UnityEngine;

public class AiInput : AbstractVehicleInput
{
    public float distOffset;
    public RouteFlag cur;

    Polyline polyline => motor.polyline;
    PolylineSegmentPosition segmentPosition => motor.polylineSegmentPosition;
    PolylineSegment currentSegment => segmentPosition.segment;

 
    float velocity => motor.velocity;
    float acc => motor.acceleration;
    /// <summary>
    /// Braking is taken as 1.2 times acceleration, both for stopping distance and for the
    /// back-calculation.
    /// </summary>
    float deceleration => acc * 1.2f;


    public float c1 = 4;
    public float c2 = 103;

    float distanceToBrake
    {
        get
        {
            // This is v²/(2a): velocity 20 with acceleration 10 gives deceleration 12 and 400/24 ≈
            // 16.7 units to look ahead.
            return (velocity * velocity) / (2 * deceleration);
        }
    }


    void Update()
    {
        if(velocity + Time.fixedDeltaTime * acc < VelocityRange())
            motor.isAccelerating = true;
        else
            motor.isAccelerating = false;
    }

    float GetRangeOnSegment(PolylineSegment segment)
    {
        switch(segment.flag)
        {
            case RouteFlag.CurveLeft:
                var curveRotationLeft = Quaternion.Angle(segment.startRotation, segment.endRotation);
                // This is degrees turned per unit of length, so sharper curves get lower limits:
                // 90° over 30 units gives m = 3, and with mass 1 the limit is 8.5 + 103/7 ≈ 23.2.
                var m = curveRotationLeft / segment.length;
                return 8.5F + c2 / (motor.mass * (m + c1));
            case RouteFlag.CurveRight:
                var curveRotationRight = Quaternion.Angle(segment.startRotation, segment.endRotation);
                var m1 = curveRotationRight / segment.length;
                return 8.5F + c2 / (motor.mass * (m1 + c1));
            case RouteFlag.Straight:
                return Mathf.Infinity;
            case RouteFlag.ElevationDown:
                // Slopes get a limit that grows with mass instead of depending on their shape.
                return 12F * motor.mass;
            case RouteFlag.ElevationUp:
                return 12F * motor.mass;
            default: return Mathf.Infinity;
        }
    }

    float VelocityRange()
    {
        var distance = 0F;
        var currentSegment = this.currentSegment;
        cur = currentSegment.flag;
        var remainingBreakingDistance = distanceToBrake;
        List<float> list = new List<float>();

        var polylineSegmentPosition = this.segmentPosition;

        // At zero velocity the stopping distance is 0, so the loop never runs.
        while(remainingBreakingDistance > 0)
        {
            var segmentLength = polylineSegmentPosition.remainingDistanceToEnd;

            // The current segment (distance 0) and any segment starting within 0.3 units are
            // skipped, so limits come only from segments further ahead.
            if(distance > 0.3f)
                list.Add(MaxVelocity(distance + distOffset, GetRangeOnSegment(currentSegment)));

            remainingBreakingDistance -= segmentLength;
            distance += segmentLength;
            currentSegment = polyline.GetNextSegment(currentSegment);
            polylineSegmentPosition.Reset(currentSegment);
        }

        var min = Mathf.Infinity;
        foreach(var vel in list)
        {
            if(min > vel)
                min = vel;
        }

        // An empty list leaves the limit at infinity, so the car accelerates freely.
        return min * Random.Range(0.93F, 1.05F);
    }

    float MaxVelocity(float distance, float endVelocity)
    {
        if(distance < 0) return endVelocity;
        // Unlimited segments return at once instead of going through the square root.
        if(endVelocity == Mathf.Infinity) return endVelocity;

        // This gives the speed now that decelerates to the end speed over the distance: end speed
        // 23, deceleration 12 and distance 10 give √(529+240) ≈ 27.7.
        return Mathf.Sqrt(endVelocity * endVelocity + 2 * deceleration * distance);
    }
}
