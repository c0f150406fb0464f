/*
 * Spawns the local player's car through the base Player, always in non-chase mode, gives it
 * InputVehicleController input, and announces its motor's connect position and transform through
 * OnCarCreated.
 */
using UnityEngine;
using System;

[Serializable]
public class HumanPlayer : Player
{
    public static Action<Vector3, Transform> OnCarCreated;

    public HumanPlayer(CarData data, Polyline polyline) : base(data, polyline) {}
    public HumanPlayer(CarData data) : base(data) {}

    public override void InstantiateCar(bool chase = false)
    {
        base.InstantiateCar(false);
        car.gameObject.name = "PlayerCar";
        car.SetInput<InputVehicleController>();
        if(OnCarCreated != null) OnCarCreated(car.motor.connectPosition, car.motor.transform);
    }
}
