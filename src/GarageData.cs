/*
 * Keeps each car's saved lock state in a serializable dictionary keyed by car ID and reconciles it
 * against the current list of car IDs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GarageData : BaseDataClass<GarageData>
{
    //Stats of each cars
    public CarDataSerializable savedCarData = new CarDataSerializable();

    [Serializable]
    public class CarDataSerializable : SerializableDictionary<int, SavedCarData> { }

    public void CheckForNewCars(List<int> ids)
    {
        for (int i = 0; i < ids.Count; i++)
        {
            if (!savedCarData.ContainsKey(ids[i]))
            {
                // A new entry copies the lock state of AppController.Instance.playerCars at the
                // same index i as the ID.
                savedCarData.Add(ids[i], new SavedCarData(AppController.Instance.playerCars[i].locked));
            }
        }

        // The keys are copied first because removing from a dictionary while enumerating it
        // throws.
        foreach (int key in new List<int>(savedCarData.Keys))
        {
            if (!ids.Contains(key))
            {
                savedCarData.Remove(key);
            }
        }
    }

    public SavedCarData GetCar(int ID)
    {
        if (savedCarData.ContainsKey(ID))
        {
            return  savedCarData[ID];
        }
        return null;
    }
}
