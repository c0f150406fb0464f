/*
 * Finds the vertex of an object's mesh, in world space, nearest to a point; PolylineBuilder uses
 * it to place each road segment at the end of the one before.
 */
using UnityEngine;

public class NearestPointTest : MonoBehaviour
{
    public Vector3 GetClosestPoint(GameObject target, Vector3 point)
    {
        Vector3 closest = Vector3.zero;
        float minDistance = Mathf.Infinity;

        foreach (Vector3 vertex in target.GetComponent<MeshFilter>().sharedMesh.vertices)
        {
            Vector3 worldVertex = target.transform.TransformPoint(vertex);
            float distance = Vector3.Distance(worldVertex, point);

            if (distance < minDistance)
            {
                minDistance = distance;
                closest = worldVertex;
            }
        }

        return closest;
    }
}
