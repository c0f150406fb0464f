/*
 * Provides a dictionary that Unity can serialize by mirroring its entries into parallel key and
 * value lists, and a scene gizmo that draws a cubic Bezier curve from four transforms. The gizmo
 * samples the curve with De Casteljau's algorithm and measures arc length with Simpson's rule over
 * the derivative's magnitude. Newton's method then finds the parameters that split the curve into
 * ten pieces of equal length, each drawn in a different color from the piece before it.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField]
    private List<TKey> keys = new List<TKey>();

    [SerializeField]
    private List<TValue> values = new List<TValue>();

    // save the dictionary to lists
    public void OnBeforeSerialize()
    {
        // Clearing first keeps repeated serializations from appending the same entries twice.
        keys.Clear();
        values.Clear();
        foreach (KeyValuePair<TKey, TValue> pair in this)
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }

    // load dictionary from lists
    public void OnAfterDeserialize()
    {
        // Rebuilding from scratch drops anything the dictionary held before, and a key repeated in
        // the list makes Add throw.
        this.Clear();

        if (keys.Count != values.Count)
            throw new System.Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));

        for (int i = 0; i < keys.Count; i++)
            this.Add(keys[i], values[i]);
    }
}

public class BezierCurve : MonoBehaviour
{
    public Transform startPoint;
    public Transform endPoint;
    public Transform controlPointStart;
    public Transform controlPointEnd;

    /// <summary>
    /// Cached end and control positions, refreshed at the start of every OnDrawGizmos before any
    /// curve method reads them.
    /// </summary>
    Vector3 A;
    Vector3 B;
    Vector3 C;
    Vector3 D;

    Color[] colorsArray = { Color.white, Color.red, Color.blue, Color.magenta, Color.black };

    void OnDrawGizmos()
    {
        A = startPoint.position;
        B = controlPointStart.position;
        C = controlPointEnd.position;
        D = endPoint.position;

        Gizmos.color = Color.white;
        Vector3 previousPoint = A;
        float deltaTime = 0.02f;
        // With a 0.02 step this draws 50 straight segments from A out to t = 1.
        int loopCount = Mathf.FloorToInt(1 / deltaTime);
        for (int i = 1; i <= loopCount; i++)
        {
            float t = i * deltaTime;
            Vector3 nextPoint = DeCasteljausAlgorithm(t);
            Gizmos.DrawLine(previousPoint, nextPoint);
            previousPoint = nextPoint;
        }
        Gizmos.color = Color.green;
        Gizmos.DrawLine(A, B);
        Gizmos.DrawLine(C, D);
        DivideCurveIntoSteps();
    }

    /// <summary>
    /// Three rounds of linear interpolation; at t = 0.5 the result is (A + 3B + 3C + D) / 8.
    /// </summary>
    Vector3 DeCasteljausAlgorithm(float t)
    {
        float oneMinusT = 1f - t;
        Vector3 Q = oneMinusT * A + t * B;
        Vector3 R = oneMinusT * B + t * C;
        Vector3 S = oneMinusT * C + t * D;
        Vector3 P = oneMinusT * Q + t * R;
        Vector3 T = oneMinusT * R + t * S;
        Vector3 point = oneMinusT * P + t * T;
        return point;
    }

    float GetLengthNaive(float tStart, float tEnd)
    {
        // Sums ten chord lengths, which can only fall short of the true arc length.
        int iterations = 10;
        float deltaT = (tEnd - tStart) / iterations;
        Vector3 previousPoint = DeCasteljausAlgorithm(tStart);
        float length = 0f;
        for (int j = 1; j <= iterations; j++)
        {
            float t = tStart + deltaT * j;
            Vector3 nextPoint = DeCasteljausAlgorithm(t);
            length += Vector3.Magnitude(nextPoint - previousPoint);
            previousPoint = nextPoint;
        }
        return length;
    }

    /// <summary>
    /// First derivative of the cubic expanded into powers of t; at t = 0 it equals 3(B - A).
    /// </summary>
    Vector3 DeCasteljausAlgorithmDerivative(float t)
    {
        Vector3 result = t * t * (-3 * (A - 3 * (B - C) - D));
        result += t * (6 * (A - 2 * B + C));
        result += (-3 * (A - B));
        return result;
    }

    float GetArcLengthIntegrand(float t)
    {
        Vector3 pointDerivative = DeCasteljausAlgorithmDerivative(t);
        float integrand = pointDerivative.magnitude;
        return integrand;
    }

    /// <summary>
    /// Simpson's rule needs an even interval count; with 20 intervals the integrand is weighted 1,
    /// 4, 2, 4, ..., 4, 1 and the sum is scaled by deltaT / 3.
    /// </summary>
    float GetLengthSimpsons(float tStart, float tEnd)
    {
        int iterations = 20;
        float deltaT = (tEnd - tStart) / iterations;
        float lengthStartEnd = GetArcLengthIntegrand(tStart) + GetArcLengthIntegrand(tEnd);
        float lengthOdd = 0f;
        for (int j = 1; j < iterations; j += 2)
        {
            float t = tStart + deltaT * j;
            lengthOdd += GetArcLengthIntegrand(t);
        }
        float lengthEven = 0f;
        for (int j = 2; j < iterations; j += 2)
        {
            float t = tStart + deltaT * j;
            lengthEven += GetArcLengthIntegrand(t);
        }
        float length = deltaT / 3 * (lengthStartEnd + 4 * lengthOdd + 2 * lengthEven);
        return length;
    }

    float FindTValue(float d, float totalLength)
    {
        // Starts from the guess that length grows evenly with t.
        float t = d / totalLength;
        float error = 0.001f;
        int stuckCount = 0;
        while (true)
        {
            // Newton's method on length(t) - d, whose derivative is the speed |B'(t)|; the loop
            // stops when a step moves t by less than 0.001 or after 1000 steps.
            float tNext = t - (GetLengthSimpsons(0, t) - d) / GetArcLengthIntegrand(t);
            if (Mathf.Abs(tNext - t) < error)
            {
                break;
            }
            t = tNext;
            stuckCount++;
            if (stuckCount > 1000)
            {
                break;
            }
        }
        return t;
    }

    void DivideCurveIntoSteps()
    {
        float totalLength = GetLengthSimpsons(0f, 1f);
        int numSteps = 10;
        float stepLength = totalLength / numSteps;
        float nextLength = stepLength;
        Vector3 previousPoint = A;
        // The fixed seed gives the same color sequence on every redraw, and it also resets Unity's
        // shared Random state.
        Random.InitState(12345);
        int id = Random.Range(0, colorsArray.Length);
        for (int i = 1; i <= numSteps; i++)
        {
            float t = FindTValue(nextLength, totalLength);
            Vector3 point = DeCasteljausAlgorithm(t);
            // Drawing again until the index differs keeps neighbouring pieces from sharing a
            // color.
            int id2 = Random.Range(0, colorsArray.Length);
            while (id2 == id)
            {
                id2 = Random.Range(0, colorsArray.Length);
            }
            id = id2;
            Gizmos.color = colorsArray[id];
            Gizmos.DrawLine(previousPoint, point);
            previousPoint = point;
            nextLength += stepLength;
        }
    }
}
