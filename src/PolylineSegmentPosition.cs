/*
 * Tracks a spot on a polyline as a PolylineSegment value plus a fraction from 0 to 1 along it.
 * Every distance, point and rotation is derived from those two fields. Polyline updates these
 * objects in place through Reset and positionOnSegment.
 */
using UnityEngine;
public class PolylineSegmentPosition {

    public PolylineSegment segment;
    public float positionOnSegment;

    public PolylineSegmentPosition(PolylineSegment startSegment) {
        segment = startSegment;
        positionOnSegment = 0;
    }

    public void Reset(PolylineSegment startSegment) {
        segment = startSegment;
        positionOnSegment = 0;
    }

    /// <summary>
    /// Distance from start of the polyline
    /// </summary>
    public float distance {
        get { return segment.startDistance + positionOnSegment * segmentLength; }
    }

    public float distanceFromStart
    {
        get { return segmentLength * positionOnSegment; }
    }

    public RouteFlag flag { get { return segment.flag; } }

    /// <summary>
    /// Distance to end of the current segment
    /// </summary>
    public float remainingDistanceToEnd {
        get { return segmentLength * (1 - positionOnSegment); }
    }

    public float segmentLength {
        get { return segment.length; }
    }

    public Vector3 point {
        get { return segment.GetPoint(positionOnSegment); }
    }

    public Quaternion rotation {
        get { return segment.GetRotation(positionOnSegment); }
    }

    public static implicit operator Vector3(PolylineSegmentPosition pos) {
        return pos.segment.GetPoint(pos.positionOnSegment);
    }

    /// <summary>
    /// Returns a separate object. PolylineSegment is a struct, so the segment is copied and later
    /// changes to either object do not affect the other.
    /// </summary>
    public static PolylineSegmentPosition Copy(PolylineSegmentPosition segmentPosition) {
        return new PolylineSegmentPosition(segmentPosition.segment) {
            positionOnSegment = segmentPosition.positionOnSegment
        };
    }
}
