/*
 * Represents a path as an ordered array of straight segments that carry cumulative start and end
 * distances, and answers queries by arc length. A distance is wrapped by the cached total length,
 * the segment holding it is found by a linear scan from the first segment, and a position or
 * rotation is interpolated inside that segment. PolylineSegmentPosition objects are rewritten in
 * place by the same lookup, and nextPolyline lets rotation lookups run on into a following
 * polyline. Two editor tools resample the path into evenly spaced points, spawn marker
 * GameObjects, and stage rebuilt segments in newPolylineSegmentsList, which
 * ReplacePolylineSegments then swaps in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class Polyline : MonoBehaviour
{
    public PolylineSegment[] polylineSegments;
    public Polyline nextPolyline;
    public bool drawWaypointsPathGizmo;
    public bool drawWaypointsGizmo;
    /// <summary>
    /// NaN means the length has not been computed yet. The totalLength getter fills it lazily, so
    /// any code that replaces polylineSegments must reset it to NaN, as ReplacePolylineSegments
    /// does, or wrapping keeps using the old length.
    /// </summary>
    private float _totalLength = float.NaN;
    /// <summary>
    /// Palette for the lines OnDrawGizmos draws between consecutive marker objects in divided.
    /// </summary>
    private Color[] colorsArray = new Color[] { Color.white, Color.red, Color.blue, Color.magenta, Color.black };

    public PolylineSegment firstSegment
    {
        // Indexes element 0 directly, so an empty or unassigned array throws here.
        get { return polylineSegments[0]; }
    }

    public Vector3 GetEndPointOfSegment(float distance)
    {
        // The modulo makes distances past the end loop back to the start. For example, with
        // totalLength 10 a distance of 23 becomes 3. C# % keeps the sign of the left operand, so a
        // negative distance stays negative and the scan then returns the first segment.
        distance %= totalLength;
        var segment = GetSegmentAtDistance(distance);
        return segment.endPosition;
    }

    public Vector3 GetPosition(float distance)
    {
        distance %= totalLength;
        var segment = GetSegmentAtDistance(distance);
        // Subtracting startDistance turns the path distance into a distance measured from this
        // segment's own start point.
        var point = segment.GetPointAtDistance(distance - segment.startDistance);
        return point;
    }

    public PolylineSegment GetNextSegment(PolylineSegment segment)
    {
        // Past the last segment the result is default(PolylineSegment), which has zero length, so
        // its isDefault is true.
        if (segment.index + 1 > polylineSegments.Length - 1)
            return default(PolylineSegment);
        return polylineSegments[segment.index + 1];
    }

    public float DistanceToEndOfPolyline(PolylineSegmentPosition position)
    {
        // The argument is the position's path distance, so the result is the arc length still left
        // before the end of this polyline.
        return totalLength - (position.segment.startDistance + position.distanceFromStart);
    }

    public PolylineSegment GetSegmentAtDistance(float distance)
    {
        // The scan stops at the first segment whose endDistance is at least the distance, or at
        // the last segment. With segments ending at 2, 5 and 9, distance 5 returns the second
        // segment, so a shared boundary belongs to the earlier segment. The index check only works
        // if each segment's index equals its position in the array.
        var segment = polylineSegments[0];
        while (distance > segment.endDistance && segment.index < polylineSegments.Length - 1)
        {
            segment = GetNextSegment(segment);
        }
        return segment;
    }


    public Quaternion GetSegmentRotationAtDistance(PolylineSegmentPosition segmentPosition, float addedDistance, float velocityValue)
	{
        float distance = segmentPosition.distance + addedDistance;
        Polyline currentPolyline = this;

        // Overflow moves onto nextPolyline only once, by subtracting this polyline's length. A
        // distance beyond the next polyline's end lands in that polyline's last segment, and the
        // fraction computed below then exceeds 1.
        if(distance > totalLength)
		{
            distance -= totalLength;
            currentPolyline = nextPolyline;
		}

        PolylineSegment segment = currentPolyline.polylineSegments[0];
		while (distance > segment.endDistance && segment.index < currentPolyline.polylineSegments.Length - 1)
		{
			segment = currentPolyline.GetNextSegment(segment);
		}

		float normalized = (distance - segment.startDistance) / segment.length;
        // Quaternion.Lerp clamps its fraction to 0..1, so an overshoot past the segment end
        // returns endRotation.
        Quaternion rotation = Quaternion.Lerp(segment.startRotation, segment.endRotation, normalized);
        
        return rotation;
    }

    public void UpdateSegmentPosition(PolylineSegmentPosition segmentPosition, float addedDistance)
    {
        // The result is written back into the segmentPosition that was passed in, moving it
        // forward by addedDistance. Wrapping is applied in GetSegmentPositionAtDistance.
        GetSegmentPositionAtDistance(segmentPosition, segmentPosition.distance + addedDistance);
    }

    public void GetSegmentPositionAtDistance(PolylineSegmentPosition pos, float distance)
    {
        distance %= totalLength;
        var segment = GetSegmentAtDistance(distance);
        pos.Reset(segment);
        // The fraction is stored instead of a distance. For a segment spanning 5 to 9 and a
        // distance of 7, it is (7 - 5) / 4 = 0.5.
        pos.positionOnSegment = (distance - segment.startDistance) / segment.length;
    }

    public float totalLength
    {
        get
        {
            if (float.IsNaN(_totalLength))
            {
                _totalLength = 0;
                // The total is the sum of each segment's geometric length, not the last
                // endDistance, so it can differ from endDistance when segments were built with a
                // fixed distance.
                foreach (var segment in polylineSegments)
                    _totalLength += segment.length;
            }
            return _totalLength;
        }
    }


	/// <summary>
	/// Marker objects created by the resampling tools. They all share one parent group, and
	/// OnDrawGizmos connects consecutive markers with coloured lines.
	/// </summary>
	public List<GameObject> divided = new List<GameObject>();
	/// <summary>
	/// Segments staged by RecreatePolylineSegments. They only go live when ReplacePolylineSegments
	/// copies them into polylineSegments.
	/// </summary>
	public List<PolylineSegment> newPolylineSegmentsList = new List<PolylineSegment>();
	/// <summary>
	/// Target spacing between resampled points, in world units.
	/// </summary>
	public float pieceDistance = 0.5f;

	private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        
        if (drawWaypointsPathGizmo)
        {
            foreach (var segment in polylineSegments)
            {
                Gizmos.DrawLine(segment.startPosition, segment.endPosition);
            }

            // This block sits inside the path check, so the segment cubes only draw when
            // drawWaypointsPathGizmo is also on.
            if (drawWaypointsGizmo)
            {
                int count = 0;
                int maximum = polylineSegments.Length;

                foreach (var segment in polylineSegments)
                {
                    count++;
                    Color color = Color.white;
                    // Brightness rises with segment order. With 4 segments the cubes are scaled by
                    // 0.25, 0.5, 0.75 and 1, and the first two are then overridden to green and
                    // red so the direction of travel can be seen.
                    color *= (float)count / maximum;
                    color.a = 1;
                    if (count == 1) color = Color.green;
                    if (count == 2) color = Color.red;
                    Gizmos.color = color;
                    Gizmos.DrawCube((segment.startPosition + segment.endPosition) / 2, Vector3.one);
                }
            }
        }

        if(divided.Count > 0)
		{
            // When the first marker has been destroyed, Unity's null check is true, so the stale
            // list is dropped and nothing is drawn this pass.
            if (divided[0] == null)
            {
				divided = new List<GameObject>();
                return;
            }

            // A fixed seed gives the same colour sequence on every repaint. The global Random
            // state is saved here and restored after the loop so that other users of
            // UnityEngine.Random are unaffected.
            var randomState = UnityEngine.Random.state;
            UnityEngine.Random.InitState(12345);
            var lastLine = UnityEngine.Random.Range(0, colorsArray.Length);

            for (int x = 0; x < divided.Count - 1; x++)
			{
                var r = UnityEngine.Random.Range(0, colorsArray.Length);
                // Rerolls until the colour differs from the previous line's colour, so adjacent
                // lines are always distinguishable.
                while(r == lastLine)
				{
                    r = UnityEngine.Random.Range(0, colorsArray.Length);
                }

                lastLine = r;

                Gizmos.color = colorsArray[r];

                Gizmos.DrawLine(divided[x].transform.position, divided[x + 1].transform.position);
            }

            UnityEngine.Random.state = randomState;
		}
    }

    [ContextMenu("Generate stuff")]
    public void StartIteration()
	{
        DividedSpline();
    }

    private void DividedSpline()
    {
        Debug.Log("Started");

        // Sampling starts one piece in, because the point at distance 0 is added separately below.
        float distance = pieceDistance;

        List<TemporaryPolyPoint> pointsList = new List<TemporaryPolyPoint>();
        pointsList.Add(new TemporaryPolyPoint(polylineSegments[0].startPosition, polylineSegments[0].flag, polylineSegments[0].startRotation, 0));

        while (distance < totalLength)
        {
            PolylineSegment seg = GetSegmentAtDistance(distance);
            float normalized = (distance - seg.startDistance) / seg.length;

            var position = Vector3.Lerp(seg.startPosition, seg.endPosition, normalized);
            var rotation = Quaternion.Lerp(seg.startRotation, seg.endRotation, normalized);

            // The point's startDistance is the previous point's startDistance plus one piece, so
            // the k-th point gets k times pieceDistance.
            pointsList.Add(new TemporaryPolyPoint(position, seg.flag, rotation, pointsList[pointsList.Count - 1].startDistance + pieceDistance));
            distance += pieceDistance;
        }

        // The exact path end is appended with startDistance 0. The final gap can be shorter than
        // pieceDistance.
        pointsList.Add(new TemporaryPolyPoint(polylineSegments[polylineSegments.Length - 1].endPosition, polylineSegments[polylineSegments.Length - 1].flag, polylineSegments[polylineSegments.Length - 1].endRotation, 0));

        if (divided.Count > 0)
        {
            // Old markers and their shared parent group are destroyed before new ones are made.
            // The group is taken from divided[0]'s parent.
            var oldGroup = divided[0].transform.parent;
            for (int x = 0; x < divided.Count; x++)
            {
                DestroyImmediate(divided[x]);
            }
            DestroyImmediate(oldGroup.gameObject);

            divided = new List<GameObject>();
        }

        var group = new GameObject("dividedGroup");

        for (int x = 0; x < pointsList.Count; x++)
        {
            // Each marker is named with its distance to the next point, and the last one gets a
            // blank name, so the spacing can be read in the hierarchy.
            GameObject clone = new GameObject(x < pointsList.Count - 1 ? Vector3.Distance(pointsList[x].position, pointsList[x + 1].position).ToString() : " ");
            clone.transform.parent = group.transform;

            clone.transform.position = pointsList[x].position;

            divided.Add(clone);
        }

        // pointsList always holds at least the start and end points, so indexing the last two here
        // cannot go out of range.
        RecreatePolylineSegments(pointsList, pieceDistance, Vector3.Distance(pointsList[pointsList.Count - 2].position, pointsList[pointsList.Count - 1].position));
    }

    public void DivideSplineByPoints()
    {
        // The vertex list is every segment's start point plus the final segment's end point, so N
        // segments give N + 1 vertices.
        List<TemporaryPolyPoint> pointsList = new List<TemporaryPolyPoint>();
        for (int x = 0; x < polylineSegments.Length; x++)
        {
            pointsList.Add(new TemporaryPolyPoint(polylineSegments[x].startPosition, polylineSegments[x].flag, polylineSegments[x].startRotation, 0));
        }
        pointsList.Add(new TemporaryPolyPoint(polylineSegments[polylineSegments.Length - 1].endPosition, polylineSegments[polylineSegments.Length - 1].flag, polylineSegments[polylineSegments.Length - 1].endRotation, 0));
        Debug.Log(pointsList.Count);

        float restDistance = pieceDistance;
        List<TemporaryPolyPoint> dividedList = new List<TemporaryPolyPoint>();
        dividedList.Add(new TemporaryPolyPoint(pointsList[0].position, pointsList[0].flag, pointsList[0].rotation, 0));

        Vector3 lastParameter = pointsList[0].position;
        Vector3 endParameter = pointsList[pointsList.Count - 1].position;
        // limit is the index of the vertex currently being walked toward. maximumIteration caps
        // the outer loop at 5000 passes in case the end vertex is never reached exactly.
        int limit = 1;
        int maximumIteration = 0;

        // Unity's Vector3 equality is approximate. The loop normally ends through the break in the
        // last-vertex branch.
        while (lastParameter != endParameter)
        {
            if (maximumIteration > 5000)
            {
                Debug.Log("too many iterations");
                break;
            }

            maximumIteration++;

            float distanceToNext = Vector3.Distance(lastParameter, pointsList[limit].position);

            if (distanceToNext > restDistance)
            {
                // Takes straight steps of restDistance toward the target vertex until it is within
                // one step of it. The cursor then moves on to the next vertex, clamped to the last
                // index.
                while (distanceToNext > restDistance)
                {
                    Vector3 way = pointsList[limit].position - lastParameter;
                    lastParameter += way.normalized * restDistance;
                    // startDistance is the point's ordinal times the step, which assumes every gap
                    // is exactly one step.
                    var p = new TemporaryPolyPoint(lastParameter, pointsList[limit].flag, pointsList[limit].rotation, dividedList.Count * restDistance);
                    Debug.Log("First: " + p.startDistance + " " + maximumIteration);
                    dividedList.Add(p);
                    distanceToNext = Vector3.Distance(lastParameter, pointsList[limit].position);
                }

                limit = Mathf.Min(limit + 1, pointsList.Count - 1);
            }
            
            if(distanceToNext <= restDistance)
            {
                // At the last vertex, full steps are taken toward the end. The end point is then
                // added with startDistance equal to totalLength, and the walk finishes.
                if (limit == pointsList.Count - 1)
                {
                    //Last part of the spline
                    float remainingDistance = Vector3.Distance(lastParameter, endParameter);
                    while (remainingDistance > restDistance)
                    {
                        Vector3 way = endParameter - lastParameter;
                        lastParameter += way.normalized * restDistance;
                        dividedList.Add(new TemporaryPolyPoint(lastParameter, pointsList[limit].flag, pointsList[limit].rotation, dividedList.Count * restDistance));
                        remainingDistance = Vector3.Distance(lastParameter, pointsList[limit].position);
                    }

                    lastParameter = endParameter;
                    dividedList.Add(new TemporaryPolyPoint(endParameter, pointsList[limit].flag, pointsList[limit].rotation, totalLength));
                    Debug.Log("Completed: " + dividedList.Count);
                    break;
                }

                // Otherwise the code looks ahead from vertex limit for the first later vertex at
                // least one step away, or stops at the last vertex. Any vertices in between are
                // skipped, which cuts across tight corners.
                int nextParameterIndex = limit + 1;
                float restDistanceFromPoint = Vector3.Distance(pointsList[limit].position, pointsList[nextParameterIndex].position);
                while (restDistanceFromPoint < restDistance && nextParameterIndex < pointsList.Count - 1)
                {
                    nextParameterIndex++;
                    restDistanceFromPoint = Vector3.Distance(pointsList[limit].position, pointsList[nextParameterIndex].position);
                }
                
                float limitedDistance = restDistanceFromPoint - restDistance;
                // The fraction places the aim point one step before the chosen vertex. With a gap
                // of 2 and a step of 0.5, the fraction is 0.75, so the aim point is 1.5 from
                // vertex limit and 0.5 short of the next vertex.
                float normalized = limitedDistance / restDistanceFromPoint;

                var parameter = Vector3.Lerp(pointsList[limit].position, pointsList[nextParameterIndex].position, normalized);
                var direction = parameter - lastParameter;

                var rotation = Quaternion.Lerp(pointsList[limit].rotation, pointsList[nextParameterIndex].rotation, normalized);

                // The cursor moves exactly one step toward the aim point, and the walk then
                // continues from the chosen vertex.
                lastParameter += direction.normalized * restDistance;
                limit = nextParameterIndex;

                var polyPoint = new TemporaryPolyPoint(lastParameter, pointsList[limit].flag, rotation, dividedList.Count * restDistance);
                dividedList.Add(polyPoint);
                Debug.Log("Second: " + polyPoint.startDistance + " " + maximumIteration);
            }
        }

        if (divided.Count > 0)
        {
            var oldGroup = divided[0].transform.parent;
            for (int x = 0; x < divided.Count; x++)
            {
                DestroyImmediate(divided[x]);
            }
            DestroyImmediate(oldGroup.gameObject);

            divided = new List<GameObject>();
        }

        int tooLongCount = 0;

        var group = new GameObject("dividedGroup");

        for (int x = 0; x < dividedList.Count; x++)
		{
            // Gaps more than 10% longer than the step are counted and only reported in the log.
            if(x < dividedList.Count - 1 && Vector3.Distance(dividedList[x].position, dividedList[x + 1].position) > restDistance * 1.1f)
            {
                tooLongCount++;
			}

            GameObject clone = new GameObject(x < dividedList.Count - 1 ? Vector3.Distance(dividedList[x].position, dividedList[x + 1].position).ToString() : " ");
            clone.transform.parent = group.transform;

            clone.transform.position = dividedList[x].position;
            
            divided.Add(clone);
        }

        Debug.Log("Too long: " + tooLongCount);

        RecreatePolylineSegments(dividedList, restDistance, Vector3.Distance(dividedList[dividedList.Count - 2].position, dividedList[dividedList.Count - 1].position));
    }

    /// <summary>
    /// Builds one segment per consecutive pair of points and indexes each by its pair number. Each
    /// segment takes its start distance from the earlier point and its flag from the later point.
    /// The constructor derives endDistance from the actual geometry. The sentinel segment with
    /// index -1 marks the first pass so the first start position comes from the list.
    /// </summary>
    void RecreatePolylineSegments(List<TemporaryPolyPoint> sourceList, float distance, float lastDistance)
    {
        List<PolylineSegment> polylineSegmentsList = new List<PolylineSegment>();
        PolylineSegment lastSegment = new PolylineSegment(Vector3.zero, Vector3.zero, Quaternion.Euler(Vector3.zero), Quaternion.Euler(Vector3.zero), 0, RouteFlag.None, -1);

        for (int x = 1; x < sourceList.Count; x++)
        {
            var segment = new PolylineSegment(lastSegment.index == -1 ? sourceList[x - 1].position : lastSegment.endPosition
                , sourceList[x].position
                , sourceList[x - 1].rotation
                , sourceList[x].rotation
                , sourceList[x - 1].startDistance
                , sourceList[x].flag
                , x - 1);

            polylineSegmentsList.Add(segment);
            lastSegment = segment;
        }

        // Only the staging list is filled. polylineSegments stays untouched until
        // ReplacePolylineSegments runs.
        newPolylineSegmentsList = new List<PolylineSegment>(polylineSegmentsList);

        var count = 0;
        for (int x = 0; x < newPolylineSegmentsList.Count; x++)
		{
            Debug.Log(newPolylineSegmentsList[x].startDistance);
            if (newPolylineSegmentsList[x].startDistance == 4)
                count++;
		}

        Debug.Log(count);
    }

    [ContextMenu("Replace")]
    public void ReplacePolylineSegments()
	{
		// A null or empty staging list leaves the current segments in place.
		if (newPolylineSegmentsList == null)
        {
            return;
        }

        if(newPolylineSegmentsList.Count < 1)
		{
            return;
		}

        polylineSegments = newPolylineSegmentsList.ToArray();
        // Resetting the cache makes the next totalLength read sum the new segments.
        _totalLength = float.NaN;
    }
}

/// <summary>
/// Holds one intermediate resampling point. Its startDistance becomes the start distance of the
/// segment that begins at this point.
/// </summary>
public class TemporaryPolyPoint
{
    public float startDistance = 0;
    public Vector3 position = Vector3.zero;
    public RouteFlag flag = RouteFlag.Straight;
    public Quaternion rotation = Quaternion.Euler(Vector3.zero);

    public TemporaryPolyPoint(Vector3 newPos, RouteFlag newFlag, Quaternion newRot, float newStartDistance)
	{
        position = newPos;
        flag = newFlag;
        rotation = newRot;
        startDistance = newStartDistance;
	}
}
