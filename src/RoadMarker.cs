/*
 * Holds one Inspector slider value limited to the range 0 to 1.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class RoadMarker : MonoBehaviour
{
    private enum Type
    {
        LoopIn,
        LoopOut,
        FinishLine
    }

    [Range(0, 1)]
    public float value;
}
