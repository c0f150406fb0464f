/*
 * Gives save-data classes JSON round-tripping through Unity's JsonUtility; FromJson returns the
 * given default and fires an optional callback when the string is null or empty.
 */
using UnityEngine;
using System;

public class BaseDataClass<T>
{
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }

    public static T FromJson(T desired, string json, Action OnNewData = null)
    {
        if (string.IsNullOrEmpty(json))
        {
            if(OnNewData != null) OnNewData();
            return desired;
        }
        else
        {
            return JsonUtility.FromJson<T>(json);
        }
    }
}
