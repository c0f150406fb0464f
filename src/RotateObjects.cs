/*
 * Rotate turns every direct child 90 degrees about its local X axis, and RotateTargets turns each
 * listed target by angle degrees about the rotate axis in local space.
 */
using UnityEngine;
using System.Linq;

public class RotateObjects : MonoBehaviour
{
    public float angle;
    public Transform[] targets;
    public Vector3 rotate = Vector3.zero;

    public void Rotate()
    {
        // A snapshot of the direct children, taken before any of them turn.
        var result = (from Transform a in this.transform
                      select a).ToArray();

        foreach (var item in result)
        {
            Vector3 rotation = new Vector3(90f, 0f, 0f);
            item.Rotate(rotation);
        }
    }
    [ContextMenu("Rotate")]
    public void RotateTargets()
    {
        foreach (var item in targets)
        {
            item.Rotate(rotate, angle);
        }
    }
}
