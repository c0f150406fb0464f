/*
 * Asset holding the list of upgradable cars, exposed by index, count and enumeration directly over
 * the serialized array.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable, CreateAssetMenu(menuName = "GameData/CarData/Container")]
public class CarDataContainer : ScriptableObject, IEnumerable
{
    [SerializeField] private UpgradableCarData[] cars;
    /// <summary>
    /// Indexes the array directly, so an index outside 0 to Length−1 throws.
    /// </summary>
    public UpgradableCarData this[int index]
    {
        get
        {
            return cars[index];
        }
    }

    public int Length
    {
        get
        {
            return cars.Length;
        }
    }

    public IEnumerator GetEnumerator()
    {
        return cars.GetEnumerator();
    }
}
