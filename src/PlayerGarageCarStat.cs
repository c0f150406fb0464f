/*
 * Drives one stat bar in the garage. Each time PlayerGarage reports a car change, it looks up that
 * car's data and fills the slider with the chosen stat out of 5; on a garage reset it empties the
 * bar.
 */
using UnityEngine;

public class PlayerGarageCarStat : MonoBehaviour
{
    private PlayerGarage garageMain;
    public CarUpgrades upgradeType = CarUpgrades.MAX_SPEED;
    public PlayerGarageSlider slider;

    /// <summary>
    /// Finds the garage in Awake, which Unity runs before OnEnable subscribes to it.
    /// </summary>
    private void Awake()
    {
        if (garageMain == null)
            garageMain = FindObjectOfType<PlayerGarage>();
    }

    private void OnEnable()
    {

        garageMain.onCarChanged += OnCarChange;
        garageMain.OnReset += OnGarageReset;
    }
    private void OnDisable()
    {
        garageMain.onCarChanged -= OnCarChange;
        garageMain.OnReset -= OnGarageReset;
    }

    public void OnCarChange(int carID)
    {
        // carID is the list index sent by PlayerGarage; with no data the bar keeps its last value.
        UpgradableCarData data = AppController.GetCarData(carID);

        if (data == null)
            return;

        switch (upgradeType)
        {
            case CarUpgrades.MAX_SPEED:
                // A value of 3 fills 3 / 5 = 60 percent.
                slider.UpdateValue(data.viewVel, 5);
                break;    
            case CarUpgrades.ACCELERATION:
                slider.UpdateValue(data.viewAcc, 5); 
                break;    
            case CarUpgrades.MASS:
                slider.UpdateValue(data.viewMass, 5); 
                break;
            default:
                break;
        }
    }

    public void OnGarageReset()
    {
        slider.UpdateValue(0, 1);
    }
}
