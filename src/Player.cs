/*
 * Ties one racer's car data and route to the car object it spawns and passes race control calls on
 * to that car. InstantiateCar must run first, because it creates the car and subscribes to the
 * motor's lap changes, and every other method forwards to that car.
 */
using System;

[Serializable]
public class Player
{
    /// <summary>
    /// Counts the lap changes since the car was made, so the first change reports 1.
    /// </summary>
    private int currentLap;
    #region Events
    public Action<int> LapChangedEvent;
    #endregion

    public PlayerRaceResults results;
    public Polyline polyline;
    public CarData carData;
    public Car car;

    public Player(CarData data, Polyline polyline)
    {
        carData = data;
        this.polyline = polyline;
    }

    public Player(CarData data)
    {
        carData = data;
    }

    public virtual void InstantiateCar(bool chase = false)
    {
        car = Car.InstantiateCar(carData, polyline, chase);
        car.motor.LapChanged += OnLapChanged;
        // Chase mode adds a ChaseModeHeadstart component to the spawned car.
        if(chase) car.gameObject.AddComponent<ChaseModeHeadstart>();
    }

    protected virtual void OnLapChanged()
    {
        currentLap++;
        if (LapChangedEvent != null) LapChangedEvent(currentLap);
    }

    private void OnEnable()
    {
        AnimatedGUIController.OnRestart += Restart;
    }

    private void OnDisable()
    {
        AnimatedGUIController.OnRestart -= Restart;
    }

    public void Restart()
    {
        car.Restart();
    }


    public void Begin()
    {
        car.StartRace();
    }

    public void Pause()
    {
        car.Pause();
    }

    public void Resume()
    {
        car.Resume();
    }

    public void End()
    {
        car.End();
    }

    public float GetDistance()
    {
        return car.GetDistance();
    }
}
