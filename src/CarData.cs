/*
 * Car asset holding its unlock state and price, the stats shown in menus, and motor and body
 * settings exposed through virtual properties that subclasses may override.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName="GameData/CarData/CarData")]
public class CarData : ScriptableObject
{
    [SerializeField]
    public int id;
    public bool locked;
    public int unlockValue;

    public int viewAcc;
    public int viewVel;
    public int viewMass;

    [SerializeField]
    public string carName="default_car_name";
    [SerializeField] MotorData _motorData;
    [SerializeField] CarBodyData _bodyData;

    public virtual MotorData motorData { get { return _motorData; } }
    public virtual CarBodyData bodyData { get { return _bodyData; } }
}
