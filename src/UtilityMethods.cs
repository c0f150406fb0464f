using UnityEngine;

public class UtilityMethods : MonoBehaviour
{
    public static Object[] Find(System.Type type)
    {
        Object[] objects = Resources.FindObjectsOfTypeAll(type);
        return objects;
    }
}
