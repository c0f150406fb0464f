/*
 * Transform helpers that look only one level down the hierarchy and return new arrays in sibling
 * order.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ExtensionMethods
{

    /// <summary>
    /// Performs get children.
    /// </summary>
    /// <param name="transform">The Transform to act on</param>
    public static Transform[] GetChildren(this Transform transform)
    {

        List<Transform> list = new List<Transform>();

        for (int i = 0; i < transform.childCount; i++)
        {
            list.Add(transform.GetChild(i));
        }

        return list.ToArray();
    }

    public static Transform[] GetActiveChildren(this Transform transform)
    {

        List<Transform> list = new List<Transform>();

        for (int i = 0; i < transform.childCount; i++)
        {
            // activeSelf checks the child's own flag, so children count even when this transform
            // itself is inactive.
            if (transform.GetChild(i).gameObject.activeSelf)
            {
                list.Add(transform.GetChild(i));
            }
        }


        return list.ToArray();
    }

    /// <summary>
    /// Unlike GetComponentsInChildren, this skips the transform itself and grandchildren, takes one
    /// component per child and leaves out children without T, so the result can be shorter than
    /// childCount.
    /// </summary>
    public static T[] GetComponentsInChildrenNotRecursively<T>(this Transform transform)
    {
        List<T> list = new List<T>();
        foreach (var child in transform.GetChildren())
        {

            var value = child.GetComponent<T>();

            if (value != null)
            {
                list.Add(value);
            }
        }
        return list.ToArray();
    }
}
