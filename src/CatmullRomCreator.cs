/*
 * Builds a Catmull-Rom spline through the positions of this object's child transforms and can draw
 * it with a LineRenderer, both in play mode and in the editor. When calculate is set, Update
 * gathers the child positions as control points and Generate samples each four-point window with
 * PointOnCurve. The samples are copied into the LineRenderer only when render is also set.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CatmullRomCreator : MonoBehaviour
{
    public Vector3[] points, controlPoints;
    public List<Transform> transforms = new List<Transform>();
    public LineRenderer lineRenderer;
    public bool calculate;
    public bool render;
    public int interpolationCount = 100;

    public void Awake()
    {
        if (lineRenderer == null)
        {
            lineRenderer = GetComponent<LineRenderer>();
        }
    }

    void Update()
    {
        if (!calculate)
        {
            return;
        }
        // GetComponentsInChildren includes this object's own Transform, so it is removed to leave
        // only the children as control points; fewer than four children makes Generate throw.
        transforms = new List<Transform>(GetComponentsInChildren<Transform>());
        transforms.Remove(transform);
        controlPoints = new Vector3[transforms.Count];
        for (int i = 0; i < transforms.Count; i++)
        {
            Transform item = transforms[i];
            controlPoints[i] = item.position;
        }

        points = Generate(controlPoints, interpolationCount);

        if (points.Length < 1)
        {
            return;
        }

        if (!render)
        {
            return;
        }
        lineRenderer.positionCount = points.Length;
        for (int i = 0; i < points.Length; i++)
        {
            Vector3 point = points[i];
            lineRenderer.SetPosition(i, point);
        }
    }

    /// <summary>
    /// Each window of four points yields numPoints samples of the segment between its middle two
    /// points, and the second-to-last point is added to close the curve, so the first and last
    /// points only shape the ends. Example: 5 points with 100 samples give 2 segments and 201
    /// points.
    /// </summary>
    public static Vector3[] Generate(Vector3[] points, int numPoints)
    {
        if (points.Length < 4)
        {
            throw new UnityException("Catmull requies at least 4 points");
        }

        List<Vector3> newPoints = new List<Vector3>();
        for (int i = 0; i < points.Length - 3; i++)
        {
            for (int k = 0; k < numPoints; k++)
            {
                newPoints.Add(PointOnCurve(points[i], points[i + 1], points[i + 2], points[i + 3], (1f / numPoints) * k));
            }
        }
        newPoints.Add(points[points.Length - 2]);
        return newPoints.ToArray();
    }

    /// <summary>
    /// Returns p1 at t = 0 and p2 at t = 1, while p0 and p3 set the tangents at those ends.
    /// </summary>
    public static Vector3 PointOnCurve(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        Vector3 pos = new Vector3();
        float t2 = t * t;
        float t3 = t2 * t;

        pos.x = 0.5f * ((2 * p1.x) + (-p0.x + p2.x) * t + (2 * p0.x - 5 * p1.x + 4 * p2.x - p3.x) * t2 + (-p0.x + 3 * p1.x - 3 * p2.x + p3.x) * t3);
        pos.y = 0.5f * ((2 * p1.y) + (-p0.y + p2.y) * t + (2 * p0.y - 5 * p1.y + 4 * p2.y - p3.y) * t2 + (-p0.y + 3 * p1.y - 3 * p2.y + p3.y) * t3);
        pos.z = 0.5f * ((2 * p1.z) + (-p0.z + p2.z) * t + (2 * p0.z - 5 * p1.z + 4 * p2.z - p3.z) * t2 + (-p0.z + 3 * p1.z - 3 * p2.z + p3.z) * t3);

        return pos;
    }
}
