/*
 * Track is a component holding an ordered list of Polyline items, created on a new GameObject
 * named track; TrackData is a serializable pair of an index and a reverse flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class Track : MonoBehaviour
{
    public List<Polyline> polylines = new List<Polyline>();


    public static Track Create()
    {
        Track track = new GameObject().AddComponent<Track>();
        track.name = "track";
        return track;
    }
    public void Add(Polyline polyline)
    {
        polylines.Add(polyline);
    }

    public Polyline this[int index]
    {
        get
        {
            // Out-of-range indices throw, just as the list does.
            return polylines[index];
        }
    }

    public int polylineCount { get { return polylines.Count; } }
}

[System.Serializable]
public class TrackData
{
    public int index;
    public bool reverse;

}
