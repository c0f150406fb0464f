/*
 * Shows a car's mass, acceleration and top speed on three sliders and, for upgradable cars, also
 * fills the upgrade texts and wires the mass button, which simply redraws from the stored car
 * data.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarInfo : MonoBehaviour
{
    public Slider massSlider;
    public Slider accSlider;
    public Slider speedSlider;
    public Text massUpgradeText;
    public Text accUpgradeText;
    public Text speedUpgradeText;
    public Button massUpgradeButton;
    public Button accUpgradeButton;
    public Button speedUpgradeButton;
    private CarData currentCarData;

    void UpgradeMass()
    {
        UpdateInfo(currentCarData);
    }

    internal void UpdateInfo(CarData carData)
    {
        // Clearing first keeps repeated calls from stacking UpgradeMass handlers on the button.
        massUpgradeButton.onClick.RemoveAllListeners();

        currentCarData = carData;

        // The raw stats are divided by 2, 20 and 40 respectively before they go to the sliders.
        massSlider.value = carData.bodyData.mass/2;
        accSlider.value = carData.motorData.acceleration/20;
        speedSlider.value = carData.motorData.maxVelocity/40;

        if (carData is UpgradableCarData data)
        {
            massUpgradeButton.onClick.AddListener(UpgradeMass);

            massUpgradeText.text = data.bodyData.mass.ToString();
            accUpgradeText.text = data.motorData.acceleration.ToString();
            speedUpgradeText.text = data.motorData.maxVelocity.ToString();
        }
        else
        {
            // Non-upgradable cars get blank texts, and the mass button is left with no listener.
            massUpgradeText.text = string.Empty;
            accUpgradeText.text = string.Empty;
            speedUpgradeText.text = string.Empty;
        }

        
    }
}
