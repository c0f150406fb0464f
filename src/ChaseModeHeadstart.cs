/*
 * When the countdown starts, waits headstartDelay seconds and then starts the motor controller
 * found among this object's children.
 */
using UnityEngine;

public class ChaseModeHeadstart : MonoBehaviour {

    MotorController_2 moto;
    /// <summary>
    /// Static, so ChaseMode.Prepare sets it once for every instance.
    /// </summary>
    public static float headstartDelay = 0.5f;

    void OnEnable()
    {
        if(moto == null)
            moto = GetComponentInChildren<MotorController_2>();

        AnimatedCountdown.OnCountdownStart += StartEarly;
    }

    void OnDisable()
    {
        AnimatedCountdown.OnCountdownStart -= StartEarly;
    }

    void StartEarly()
    {
        Invoke("MotoStart", headstartDelay);
    }

    void MotoStart()
    {
        moto.StartRace();
    }



}
