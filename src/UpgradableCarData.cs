/*
 * Car asset that adds a thumbnail sprite; its overrides return the base motor and body data
 * unchanged.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName="GameData/CarData/UpgradableCarData")]
public class UpgradableCarData : CarData
{
    public Sprite thumbnail;
    public override CarBodyData bodyData => base.bodyData;

    public override MotorData motorData => base.motorData;
}
