/*
 * SlotSegment turns its children into an ordered waypoint path whose last child is kept apart as
 * deletedItem, and it can flip that path. Segment, which also runs in edit mode, gathers its
 * direct SlotSegment children and rebuilds their waypoints. It uses each slot's first waypoint and
 * deletedItem as endpoints for nearest-point queries, segment-to-segment distance and gizmo
 * drawing.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

[System.Serializable]
public class SlotSegment : MonoBehaviour
{
    public Transform[] waypoints;
    public Transform deletedItem;
    /// <summary>
    /// Toggled between 1 and -1 by each Rotate call.
    /// </summary>
    public int state = 1;


    public void Reverse()
    {
        // Children turn 180 degrees before the order is swapped, so orientation and order flip
        // together.
        Rotate();

        // With waypoints A, B, C and deletedItem D, the reversed list D, C, B, A gives waypoints
        // D, C, B and deletedItem A, so the old start becomes the end point.
        List<Transform> list = new List<Transform>(waypoints);
        list.Add(deletedItem);
        list.Reverse();
        CreateWaypoints(list.ToArray());

    }

    public void CreateWaypoints()
    {
        CreateWaypoints(transform.GetChildren());
    }

    public void CreateWaypoints(Transform[] array)
    {
        var list = new List<Transform>(array);
        // Needs at least one item, since an empty array throws here; a single item leaves
        // waypoints empty, which GetFirst and GetLast cannot index.
        deletedItem = list[list.Count - 1];
        list.Remove(deletedItem);
        waypoints = list.ToArray();
    }

    public Transform GetLast()
    {
        return waypoints[waypoints.Length - 1];
    }
    public Transform GetFirst()
    {
        return waypoints[0];
    }


    [ContextMenu("Rotate")]
    public void Rotate()
    {
        if (state == 1)
        {
            state = -1;
        }
        else
        {
            state = 1;
        }
        var result = transform.GetChildren();
        
        foreach (Transform item in result)
        {
            // Half a turn about each child's local Y axis, so two calls restore the original
            // orientation.
            Vector3 rotation = new Vector3(0f, 180f, 0f);
            item.Rotate(rotation);
        }     
    }
}

[ExecuteInEditMode]
public class Segment : MonoBehaviour
{

    public int childIndex;
    public GameObject searchOrigin;
    [SerializeField]
    public SlotSegment[] slots;
    public RouteFlag flag;
    public bool drawGizmos;

    public bool changeScale = true;

    public void GetSlotsFromChildren()
    {
        // Only direct children are searched, and each slot's waypoints are rebuilt in hierarchy
        // order.
        slots = transform.GetComponentsInChildrenNotRecursively<SlotSegment>();
        Array.ForEach(slots, a => { a.CreateWaypoints(); });
    }

    public void ReverseSlots()
    {
        // Waypoints are rebuilt from hierarchy order first, so each call yields the reversed
        // hierarchy order instead of undoing an earlier reversal, while the child rotation and
        // state still toggle.
        GetSlotsFromChildren();
        foreach (var item in slots)
        {
            item.Reverse();
        }
    }

    public Vector3[] limitPoints {
        // Built fresh on every read with two points per slot: index 2k is slot k's first waypoint
        // and 2k+1 its deletedItem.
        get
        {
            List<Vector3> list = new List<Vector3>();
            foreach (var item in slots)
            {
                list.Add(item.waypoints[0].position);
                list.Add(item.deletedItem.position);
            }

            return list.ToArray();
        }
    }

    Color[] colorArray = new Color[]{Color.green,
                                     Color.yellow,
                                     Color.red,
                                     Color.blue};
    private void OnDrawGizmos()
    {
        if (!drawGizmos)
        {
            return;
        }

        if (slots == null || slots.Length == 0) { return; }
        int count = 0;
        foreach (var item in slots)
        {
            // Colours cycle green, yellow, red, blue, so a fifth slot is green again (4 % 4 = 0).
            Gizmos.color = colorArray[count % colorArray.Length];
            count++;
            Gizmos.DrawWireSphere(item.waypoints[0].position, 1f);

            DrawSlot(item);
        }

        if (searchOrigin != null)
        {
            Gizmos.DrawWireSphere(searchOrigin.transform.position, .25f);
        }
    }

    void DrawSlot(SlotSegment slot)
    {

        for (int i = 0; i < slot.waypoints.Length - 1; i++)
        {
            Gizmos.DrawLine(slot.waypoints[i].position, slot.waypoints[i + 1].position);
        }
    }
    /// <summary>
    /// Reverses only the order of the slots array, not each slot's waypoints.
    /// </summary>
    public void ChangeSlotOrder()
    {
        List<SlotSegment> list = new List<SlotSegment>(slots);
        list.Reverse();
        slots = list.ToArray();
    }

    public void DisableSlots()
    {
        foreach (var item in slots)
        {
            item.gameObject.SetActive(false);
        }
    }
    public void EnableSlots()
    {
        foreach (var item in slots)
        {
            item.gameObject.SetActive(true);
        }
    }

    public int slotsCount => slots.Length;

    public int NearestPointIndex(Vector3 point)
    {

        int index = 0;
        float nearestDistance = float.PositiveInfinity;
        for (int i = 0; i < limitPoints.Length; i++)
        {
            var d = Vector3.Distance(point, limitPoints[i]);
            // The strict comparison keeps the first of equal distances; with no slots the loop
            // never runs and 0 is returned.
            if (nearestDistance > d)
            {
                index = i;
                nearestDistance = d;
            }
        }
        return index;
    }

    public float Distance(Vector3 point)
    {
        // Measures to the nearest endpoint only, not to the waypoint lines between endpoints.
        return Vector3.Distance(limitPoints[NearestPointIndex(point)], point);
    }

    public float Distance(Segment segment)
    {
        float distance = float.PositiveInfinity;
        foreach (var item in limitPoints)
        {
            // The result is the smallest distance over all endpoint pairs of the two segments, or
            // positive infinity when this segment has no slots.
            float value = segment.Distance(item);
            if (value < distance)
            {
                distance = value;
            }
        }
        return distance;
    }

}
