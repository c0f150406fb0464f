using UnityEngine;

public class UtilityMethods : MonoBehaviour
{
    public static Object[] Find(System.Type type)
    {
        // FindObjectsOfTypeAll also returns inactive objects and loaded assets, not only active
        // scene objects.
        return Resources.FindObjectsOfTypeAll(type);
    }
}
