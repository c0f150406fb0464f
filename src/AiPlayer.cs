/*
 * A computer-driven player: its car is made like any player's, then renamed AiCar and given AI
 * input.
 */
using System;

[Serializable]
public class AiPlayer : Player
{
    public AiPlayer(CarData data, Polyline polyline) : base(data, polyline) {}
    public AiPlayer(CarData data) : base(data) {}

    public override void InstantiateCar(bool chase = false)
    {
        base.InstantiateCar(chase);
        car.gameObject.name = "AiCar";
        car.SetInput<AiInput>();
    }
}
