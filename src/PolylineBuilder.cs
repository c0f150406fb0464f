/*
 * Turns child Segment pieces into lane polylines. GetSegments collects the children, SortSegments
 * chains them by nearest neighbour, and ValidateSegments reverses or reorders each piece's slots
 * so they continue from the previous piece. CreatePolylines then makes one Polyline per slot,
 * links them in a ring, and SetWaypoints joins every piece's slot waypoints into PolylineSegments
 * with running distances. BuildRoad separately places the pieces end to end and tilts or turns
 * them after curve and elevation pieces. The PolylineSegment struct defined here stores one
 * straight stretch with its distances and rotations.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class PolylineBuilder : MonoBehaviour
{
    public Segment firstSegment;
    public Segment[] segments;
    public NearestPointTest searchScript;
    [HideInInspector]
    public bool enableGizmos;
    [HideInInspector]
    public bool enableRenderers;
    [HideInInspector]
    public bool slotSegmentsEnabled;
    public Vector3 searchDirection = Vector3.zero;

    public void GetSegments()
    {
        var list = new List<Segment>();

        for (int i = 0; i < transform.childCount; i++)
        {
            list.Add(transform.GetChild(i).GetComponent<Segment>());
        }

        list = list.OrderBy(x => x.transform.GetSiblingIndex()).ToList();

        segments = list.ToArray();

        for (int x = 0; x < segments.Length; x++)
        {
            // Each segment refreshes its slot data from its own children after the array is
            // rebuilt.
            segments[x].GetSlotsFromChildren();
        }
    }

    public void SortSegmentsByName()
    {
        List<Segment> list = new List<Segment>(segments);

        list.Sort(delegate (Segment a, Segment b)
            {
                // Orders by name using string CompareTo. Moving each segment to the last sibling
                // in turn makes the hierarchy match the new array order.
                return a.name.CompareTo(b.name);
            });

        segments = list.ToArray();

        foreach (var seg in segments)
            seg.transform.SetAsLastSibling();
    }

    public void SortSegments()
    {
        List<Segment> remainingSegments = new List<Segment>(segments);
        List<Segment> newOrderList = new List<Segment>();

        // With no firstSegment assigned, the current first array entry becomes the start of the
        // chain.
        if (firstSegment == null) {
            firstSegment = segments[0];
        }

        var nearest = firstSegment;
        remainingSegments.Remove(firstSegment);
        newOrderList.Add(firstSegment);

        // The second piece is picked by distance to the first piece's limitPoints[1]. Every later
        // piece is picked by Segment-to-Segment distance from the piece added just before it.
        nearest = FindNearest(firstSegment.limitPoints[1], remainingSegments);
        remainingSegments.Remove(nearest);
        newOrderList.Add(nearest);

        // Greedy chaining scans all remaining pieces on each pick, so the total work grows with
        // the square of the segment count.
        while (remainingSegments.Count != 0)
        {
            nearest = FindNearest(nearest, remainingSegments);
            remainingSegments.Remove(nearest);

            newOrderList.Add(nearest);
        }

        segments = newOrderList.ToArray();

        foreach (var seg in newOrderList)
            seg.transform.SetAsLastSibling();
    }

    [ContextMenu("DisableColliders")]
    public void DisableColliders()
    {
        Array.ForEach(segments, a =>
            Array.ForEach(a.GetComponentsInChildren<Collider>(), b =>
            b.enabled = false));
    }

    [ContextMenu("EnableColliders")]
    public void EnableColliders()
    {
        Array.ForEach(segments, a =>
            Array.ForEach(a.GetComponentsInChildren<Collider>(), b =>
            b.enabled = true));
    }

    Segment FindNearest(Vector3 point, List<Segment> list)
    {
        Segment nearest = null;

        float minDistance = Mathf.Infinity;

        for (int i = 0; i < list.Count; i++)
        {
            // The strict comparison keeps the earliest entry on ties. An empty list returns null.
            if (list[i].Distance(point) < minDistance)
            {
                nearest = list[i];
                minDistance = nearest.Distance(point);
            }
        }

        return nearest;
    }

    Segment FindNearest(Segment segment, List<Segment> list)
    {
        Segment nearest = null;

        float minDistance = Mathf.Infinity;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Distance(segment) < minDistance)
            {
                nearest = list[i];
                minDistance = nearest.Distance(segment);
            }
        }

        return nearest;
    }

    public void ValidateSegments()
    {
        // Needs at least two segments, because segments[1] is read.
        Segment first = segments[0];
        Segment last = segments[segments.Length - 1];
        Segment second = segments[1];

        // If the last piece lies closer than the second piece to the first piece's exit point, the
        // first piece's slots are reversed.
        if (last.Distance(first.limitPoints[1]) < second.Distance(first.limitPoints[1]))
            first.ReverseSlots();

        int slotsCount = first.slotsCount;

        for (int i = 1; i < segments.Length; i++)
        {
            Segment previous = segments[i - 1];
            Segment target = segments[i];

            Vector3 p = previous.limitPoints[1];
            int nearestIndex = target.NearestPointIndex(p);

            // An odd nearest index reverses the target's slots. An index of slotsCount or more
            // also changes its slot order. For example, with slotsCount 2 and index 3, both
            // actions run.
            if (nearestIndex % 2 != 0) target.ReverseSlots();
            if (nearestIndex / slotsCount >= 1) target.ChangeSlotOrder();
        }
    }

    public void CreatePolylines()
    {
        Track track = Track.Create();

        // The lane count comes from the first segment's slot count.
        int count = segments[0].slotsCount;

        for (int i = 0; i < count; i++)
        {
            GameObject go = new GameObject();
            go.transform.parent = track.transform;
            Polyline poly = go.AddComponent<Polyline>();

            track.Add(poly);
        }

        for (int i = 0; i < count; i++)
        {
            // The lanes link in a ring. With 3 lanes, lane 0 leads to 1, lane 1 to 2, and lane 2
            // back to 0.
            track[i].nextPolyline = track[(i + 1) % count];
        }

        for (int i = 0; i < count; i++)
        {
            SetWaypoints(i, track);
        }
    }

    public void SetWaypoints(int index, Track track)
    {
        Transform lastWaypoint = null;
        int polylineIndex = index;
        float startDistance = 0;
        List<PolylineSegment> polylineSegments = new List<PolylineSegment>();

        RouteFlag flag = RouteFlag.None;

        for (int j = 0; j < segments.Length; j++)
        {
            Segment segment = segments[j];

            // A Cross piece swaps between slots 0 and 1. Any other slot index becomes 0 at a
            // cross.
            if (segment.flag == RouteFlag.Cross)
            {
                if (index == 0)
                    index = 1;
                else
                    index = 0;
            }

            SlotSegment slot = segment.slots[index];

            if (lastWaypoint) {
                // A connector segment joins the previous piece's last waypoint to this slot's
                // first waypoint. It carries the previous piece's flag, because flag is only
                // updated after this step.
                var dynamicSegment = new PolylineSegment(lastWaypoint.position, slot.waypoints[0].position, lastWaypoint.rotation, slot.waypoints[0].rotation, startDistance, flag, polylineSegments.Count);
                polylineSegments.Add(dynamicSegment);
                startDistance += dynamicSegment.length;
            }

            flag = segment.flag;
            CreatePolylineSegments(polylineSegments, slot, ref lastWaypoint, flag, ref startDistance);

        }

        // The closing segment runs from the final waypoint to the first waypoint of the next
        // lane's slot on the first piece, using the original lane index. This matches the
        // nextPolyline ring built in CreatePolylines.
        SlotSegment slotSegment = segments[0].slots[(polylineIndex + 1) % track.polylineCount];
        var waypointObj = slotSegment.waypoints[0];

        PolylineSegment startSegment = new PolylineSegment(lastWaypoint.position, waypointObj.position, lastWaypoint.rotation, waypointObj.rotation, startDistance, flag, polylineSegments.Count);
        polylineSegments.Add(startSegment);

        track[polylineIndex].polylineSegments = polylineSegments.ToArray();
    }

    public void CreatePolylineSegments(List<PolylineSegment> polylineSegments, SlotSegment slotSegment, ref Transform lastWaypoint, RouteFlag flag, ref float startDistance)
    {
        Transform[] allWaypoints = slotSegment.waypoints;

        // A slot with n waypoints gives n - 1 segments. Each segment's index is the current list
        // count, so indices match array positions, which GetSegmentAtDistance relies on.
        for (int k = 1; k < allWaypoints.Length; k++)
        {
            PolylineSegment segment = new PolylineSegment(allWaypoints[k - 1].position, allWaypoints[k].position, allWaypoints[k - 1].rotation, allWaypoints[k].rotation,  startDistance, flag, polylineSegments.Count);
            polylineSegments.Add(segment);
            startDistance += segment.length;
        }

        // Handed back through ref so the caller can build the connector to the next piece.
        lastWaypoint = allWaypoints[allWaypoints.Length - 1];
    }

    public void BuildRoad()
    {
        GetSegments();
        bool rotate = false;
        bool isUpDown = false;
        bool rampDown = false;
        for (int i = 0; i < segments.Length; i++)
        {
            Segment segment = segments[i];
            if (i == 0)
            {
                segment.transform.localPosition = Vector3.zero;
                segment.transform.localRotation = Quaternion.Euler(Vector3.zero);
            }
            else
            {
                // Each later piece is placed at the point that searchScript returns for the
                // previous piece's mesh and its searchOrigin. It first copies the previous piece's
                // rotation.
                var point = searchScript.GetClosestPoint(segments[i - 1].GetComponentInChildren<MeshFilter>().gameObject, segments[i - 1].searchOrigin.transform.position);
                segment.transform.position = point;
                segment.transform.rotation = segments[i - 1].transform.rotation;

                // Set by a previous piece named "RAMP_DOWN". The piece that follows is nudged back
                // along forward for curves, or along right otherwise.
                if (rampDown == true)
                {
                    rampDown = false;
                    if (segment.flag == RouteFlag.CurveLeft || segment.flag == RouteFlag.CurveRight)
                    {
                        segment.transform.localPosition -= segment.transform.forward * 0.015f;
                    }
                    else
                    {
                        segment.transform.localPosition += segment.transform.right * 0.01f;
                    }
                }

            }

            // rotate and isUpDown are set from the previous piece's flag. Parenting to that piece
            // first makes localRotation relative to it, and moving back under the builder keeps
            // the resulting world pose.
            if (rotate)
            {
                segment.transform.parent = segments[i - 1].transform;
                if (segments[i - 1].flag == RouteFlag.CurveLeft)
                {
                    // Left curves yaw the next piece by -45 degrees and right curves by +45
                    // degrees.
                    segment.transform.localRotation = Quaternion.Euler(new Vector3(0, -45, 0));
                }
                if (segments[i - 1].flag == RouteFlag.CurveRight)
                {
                    segment.transform.localRotation = Quaternion.Euler(new Vector3(0, 45, 0));
                }
                segment.transform.parent = transform;
                rotate = false;
            }

            if (isUpDown)
            {
                segment.transform.parent = segments[i - 1].transform;
                if (segments[i - 1].flag == RouteFlag.ElevationUp)
                {
                    // Elevation up pitches the next piece by 30 degrees and elevation down by -30
                    // degrees.
                    segment.transform.localRotation = Quaternion.Euler(new Vector3(30, 0, 0));
                }
                if (segments[i - 1].flag == RouteFlag.ElevationDown)
                {
                    segment.transform.localRotation = Quaternion.Euler(new Vector3(-30, 0, 0));
                }
                segment.transform.parent = transform;
                isUpDown = false;
            }

            segment.transform.SetAsLastSibling();

            if(segment.changeScale)
            {
                segment.transform.localScale = Vector3.one * 0.1f;
            }

            if(segment.name == "RAMP_DOWN")
            {
                rampDown = true;
            }

            // Straight and unlisted flags leave both markers unset, so the next piece keeps the
            // copied rotation.
            switch (segments[i].flag)
            {
                case RouteFlag.Straight:
                    break;
                case RouteFlag.CurveLeft:
                    rotate = true;
                    break;
                case RouteFlag.CurveRight:
                    rotate = true;
                    break;
                case RouteFlag.ElevationUp:
                    isUpDown = true;
                    break;
                case RouteFlag.ElevationDown:
                    isUpDown = true;
                    break;
            }
        }
    }

    public void EnableGizmos(bool enable)
    {
        enableGizmos = enable;

        foreach (var segment in segments)
        {
            segment.drawGizmos = enable;
        }
    }

    public void EnableRenderers(bool enable)
    {
        enableRenderers = enable;

        Renderer[] renderers = transform.GetComponentsInChildren<Renderer>();

        foreach (var renderer in renderers)
        {
            renderer.enabled = enable;
        }
    }

    public void EnableSlotSegments(bool enable)
    {
        slotSegmentsEnabled = enable;

        foreach (var segment in segments)
        {
            if (enable)
                segment.EnableSlots();
            else
                segment.DisableSlots();
        }
    }
}

/// <summary>
/// Stores one straight stretch of a polyline with its cumulative start and end distances, end
/// rotations, route flag and array index.
/// </summary>
[Serializable]
public struct PolylineSegment
{
    public RouteFlag flag;
    public Vector3 startPosition, endPosition;
    public Quaternion startRotation, endRotation;
    public float startDistance, endDistance;
    public int index;

    public PolylineSegment(Vector3 start, Vector3 end, Quaternion startRotation, Quaternion endRotation, float startDistance, RouteFlag flag, int index, float fixedDistance = -1)
    {
        startPosition = start;
        endPosition = end;

        this.startDistance = startDistance;

        // A negative fixedDistance means the end distance comes from the endpoint gap. Otherwise
        // the given distance is used, and endDistance may then differ from startDistance plus
        // length.
        if (fixedDistance < 0)
            endDistance = startDistance + Vector3.Distance(start, end);
        else
            endDistance = startDistance + fixedDistance;

        this.startRotation = startRotation;
        this.endRotation = endRotation;
        this.flag = flag;
        this.index = index;
    }

    public Vector3 diffVector
    {
        get { return endPosition - startPosition; }
    }

    public float length
    {
        // Always recomputed from the two endpoints, regardless of endDistance.
        get { return Vector3.Distance(startPosition, endPosition); }
    }

    public Vector3 GetPointAtDistance(float distance)
    {
        // Vector3.Lerp clamps the fraction, so distances before the start or past the end return
        // the nearest endpoint.
        return GetPoint(distance / length);
    }

    public Vector3 GetPoint(float normalized)
    {
        return Vector3.Lerp(startPosition, endPosition, normalized);
    }

    public Quaternion GetRotation(float unified)
    {
        // Uses Slerp, while the rotation lookups in Polyline blend with Quaternion.Lerp.
        return Quaternion.Slerp(startRotation, endRotation, unified);
    }

    public Quaternion GetRotationAtDistance(float distance)
    {
        return GetRotation(distance / length);
    }
    
    public bool isDefault
    {
        get
        {
            // True for any zero-length segment, including the default value that
            // Polyline.GetNextSegment returns past the end.
            return length.Equals(0);
        }
    }
}
