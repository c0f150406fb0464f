/*
 * Stores whether one car is locked, kept per car ID in GarageData.
 */
using System;
using UnityEngine;

[Serializable]
public class SavedCarData
{
    public bool locked;

    public SavedCarData(bool carLocked = false)
    {
        locked = carLocked;
    }
}
