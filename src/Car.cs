/*
 * Builds a racing car from two parts: a motor that rides the track polyline and a physics body
 * joined to it by a configurable joint. InstantiateCar creates the host object and calls SpawnCar.
 * SpawnCar must spawn the motor before the body, because the body is placed at the motor and
 * jointed to it. The motor's segment-pitch event drives CheckForce, which decides when the car
 * breaks off the track. The body's back-to-track event re-attaches it through JoinBodyWithEngine.
 * Engine sounds fade in after a short random delay and then follow the motor's normalized
 * velocity.
 */
using DG.Tweening;
using UnityEngine;

public class Car : MonoBehaviour
{
    /// <summary>
    /// Spring strength for the joint's angular X limit, copied from the body data in SpawnCar and
    /// applied again on every re-join.
    /// </summary>
    private float springValue = 0;
    /// <summary>
    /// Scales the pitch threshold in CheckForce; taken from the body data in SpawnBody.
    /// </summary>
    private float deltaRotationValue = 0;
    /// <summary>
    /// Scales the yaw threshold in CheckForce; taken from the body data in SpawnBody.
    /// </summary>
    private float tiltAngleDelta = 0;

    private CarData data;
    public MotorController_2 motor;
    public CarBody_2 body;
    private Polyline polyline;
    private ConfigurableJoinData configurableJointData;

    public AudioSource motorIdleAudio;
    public AudioSource motorWorkAudio;


    /// <summary>
    /// Volume caps for the idle and race sounds: taken from the body in SpawnBody, scaled by
    /// SetInput, and read on every SetMotorAudio call.
    /// </summary>
    private float bodyIdleVolume = 0.1f;
    private float bodyRaceVolume = 0.1f;

    /// <summary>
    /// The Car component lives on a fresh GameObject, and data and polyline must be set before
    /// SpawnCar because the spawn methods read both fields.
    /// </summary>
    public static Car InstantiateCar(CarData carData, Polyline polyline, bool chase)
    {
        Car newCar = new GameObject().AddComponent<Car>();
        newCar.name = "Car";

        newCar.data = carData;
        newCar.polyline = polyline;

        newCar.SpawnCar(chase);
        
        return newCar;
    }

    public void SpawnMotor(CarData currentCarData)
    {
        MotorData motorData = currentCarData.motorData;

        GameObject motorGameObject = Instantiate(currentCarData.motorData.motorPrefab);
        motorGameObject.transform.parent = transform;

        motor = motorGameObject.GetComponent<MotorController_2>();

        motor.ApplyData(motorData);
        
        motor.polyline = this.polyline;
        // CheckForce is subscribed after Initialize and BackToTrack have placed the motor; it then
        // receives the segment's pitch on each motor step.
        motor.flagChange += OnFlagChange;
        motor.mass = currentCarData.bodyData.mass;

        motor.Initialize();
        motor.BackToTrack();
        motor.OnSegmentPositionUpdate += CheckForce;
    }

    public void SpawnBody(CarData currentCarData, bool chase)
    {
        // Body settings come from the data field, while the prefab and sounds come from the
        // argument; InstantiateCar passes the same object for both.
        CarBodyData bodyData = data.bodyData;

        GameObject bodyGameObject = Instantiate(currentCarData.bodyData.carBody);

        bodyGameObject.transform.parent = transform;
        // The body starts at the motor's pose, so the joint added below connects it without an
        // initial offset.
        bodyGameObject.transform.rotation = motor.transform.rotation;
        bodyGameObject.transform.localPosition = motor.transform.localPosition;

        body = bodyGameObject.GetComponent<CarBody_2>();

        body.OnBackToTrackEvent += OnBackToTrack;

        configurableJointData = AppController.Instance.defaultConfigurableJointData;

        tiltAngleDelta = bodyData.tiltAngleDelta;
        deltaRotationValue = bodyData.deltaRotationValue;

        motorIdleAudio = body.motorIdleAudio;
        motorWorkAudio = body.motorWorkAudio;

        motorIdleAudio.clip = currentCarData.motorData.motorIdleSound;
        motorWorkAudio.clip = currentCarData.motorData.motorRaceSound;

        bodyIdleVolume = body.bodyAudioIdleLevel;
        bodyRaceVolume = body.bodyAudioRaceLevel;

        // Both sources start silent: the idle one is faded in by RandomDelay, and the race one
        // stays at zero until SetMotorAudio first runs.
        motorIdleAudio.volume = 0;
        motorWorkAudio.volume = 0;

        StartCoroutine(RandomDelay(motorIdleAudio, bodyIdleVolume));

        motorWorkAudio.Play();

        // A joint is added here and again inside JoinBodyWithEngine, which also resets the body
        // and sets the limit spring.
        body.AddJoint(configurableJointData).connectedBody = motor.GetComponent<Rigidbody>();
        body.ApplyData(bodyData);

        JoinBodyWithEngine();
    }

    /// <summary>
    /// Waits 0 to 0.2 seconds, starts the source from silence and fades it to targetVolume over
    /// 0.25 seconds. SetMotorAudio is subscribed only when that fade completes, so velocity-driven
    /// volume does not compete with the fade; with a target of zero it is never subscribed.
    /// </summary>
    private System.Collections.IEnumerator RandomDelay (AudioSource target, float targetVolume)
    {
        yield return new WaitForSeconds(Random.Range(0, 0.2f));
        target.volume = 0;
        target.Play();

        if (targetVolume != 0)
        {
            target.DOFade(targetVolume, 0.25f).Play().OnComplete(() => motor.OnVelocityUpdate += SetMotorAudio);
        }
    }

    private void SetMotorAudio(float value)
    {
        // No volume or pitch updates while the motor is off track, so the break fade-out is left
        // alone.
        if (motor.offtrack) return;

        float noiseValue = Random.Range(0.98f, 1.02f);

        // Idle fades out as speed rises: at value 0 the raw 1.2 is capped to bodyIdleVolume, and
        // from value 0.4 upward it is 0.
        motorIdleAudio.volume = Mathf.Clamp((1-value/0.4f) * 1.2f, 0f, bodyIdleVolume) * OptionsControl.sfxVolume;
        // Race sound rises quickly: at value 0.06 the raw 0.1 already meets the default cap of
        // 0.1.
        motorWorkAudio.volume = Mathf.Clamp((value - 0.01f) * 2f, 0f, bodyRaceVolume) * OptionsControl.sfxVolume;

        // Pitch eases a quarter of the way toward 0.8 plus half the speed fraction (0.8 at rest,
        // about 1.3 at full speed), starting from the current pitch jittered by up to 2 percent,
        // then is clamped to 0.8–1.3.
        motorWorkAudio.pitch = Mathf.Clamp(Mathf.Lerp(motorWorkAudio.pitch * noiseValue, value * 0.49999994f + 0.8f, 0.25f), 0.8f, 1.3f);
    }

    private void AudioOnJointBreak()
    {
        motorWorkAudio.DOFade(0, 1.5f).Play().SetEase(Ease.Linear);
        motorIdleAudio.DOFade(0, 1.5f).Play().SetEase(Ease.Linear);
    }
    /// <summary>
    /// Adds the input component to this object and hands it the motor; call after spawning so motor
    /// is set.
    /// </summary>
    public T SetInput<T>() where T : AbstractVehicleInput
    {
        var result = gameObject.AddComponent<T>();

        if (result is InputVehicleController)
        {
            // InputVehicleController cars get 70 percent of the volume caps. SetMotorAudio reads
            // the scaled fields, but a fade already started by RandomDelay keeps the value it was
            // given.
            bodyIdleVolume *= 0.7f;
            bodyRaceVolume *= 0.7f;
        }

        result.motor = motor;

        return result;
    }
    
    internal float GetDistance()
    {
        return motor.GetDistance();
    }

    private void SpawnCar(bool chase)
    {
        springValue = data.bodyData.horizontalSpringValue;

        SpawnMotor(data);
        SpawnBody(data, chase);
    }

    /// <summary>
    /// The re-join is delayed 0.05 seconds, after body and motor are reset and unpaused. The idle
    /// sound fades in again, which subscribes SetMotorAudio once more when the fade ends.
    /// </summary>
    public void Restart()
    {
        body.Restart();
        motor.Restart(polyline);
        
        Resume();

        Invoke(nameof(JoinBodyWithEngine), 0.05f);
        StartCoroutine(RandomDelay(motorIdleAudio, bodyIdleVolume));
    }
    
    public void End()
    {
        motor.End();
        // Clearing the event drops every subscriber, including SetMotorAudio, so the fades below
        // are not overridden.
        motor.OnVelocityUpdate = null;


        motorWorkAudio.DOFade(0, 0.3f).Play();
        motorIdleAudio.DOFade(0, 0.3f).Play();
    }

    public void StartRace()
    {
        motor.StartRace();
    }

    public void Pause()
    {
        motor.paused = true;
        body.paused = true;

        motorIdleAudio.Pause();
        motorWorkAudio.Pause();
    }

    public void Resume()
    {
        motor.paused = false;
        body.paused = false;

        motorIdleAudio.UnPause();
        motorWorkAudio.UnPause();
    }

    private void OnFlagChange(RouteFlag newFlag)
    {
    }

    private void OnBackToTrack()
    {
        JoinBodyWithEngine();
    }

    /// <summary>
    /// Puts the motor back in its on-track state, then stops the body, sets it to its ghost state
    /// and snaps it onto the motor's connect point and rotation before jointing it again. The body
    /// therefore arrives at rest.
    /// </summary>
    private void JoinBodyWithEngine()
    {
        motor.BackToTrack();
        
        body.myRigid.Sleep();
        body.myRigid.velocity = Vector3.zero;
        body.myRigid.angularVelocity = Vector3.zero;
        body.GhostState();

        body.transform.localPosition = motor.connectPosition;
        body.transform.rotation = motor.transform.rotation;

        body.AddJoint(configurableJointData).connectedBody = motor.GetComponent<Rigidbody>();

        // Only the angular X limit spring is customised; the damper stays fixed at 1.
        SoftJointLimitSpring limitSpring = new SoftJointLimitSpring();
        limitSpring.spring = springValue;
        limitSpring.damper = 1;

        body.GetComponent<ConfigurableJoint>().angularXLimitSpring = limitSpring;
    }

    /// <summary>
    /// Maps an Euler angle from 0–360 to roughly −180–180 with a single wrap, e.g. 350 becomes −10.
    /// </summary>
    private float ClampRotation(float value)
    {
        if (value > 180)        value -= 360;
        else if (value < -180)  value += 360;

        return value;
    }

    /// <summary>
    /// Flattens a direction onto the horizontal plane, so the angle measured from it ignores pitch.
    /// </summary>
    private Vector3 SetTiltVector(Vector3 baseVector)
    {
        baseVector.y = 0;
        return baseVector;
    }

    /// <summary>
    /// Runs on each motor step with the new segment's pitch. It breaks the car off when the track
    /// pitches up faster than the motor can follow, when the body swings too far sideways, or,
    /// inside a loop, when the car is slow and tipped over.
    /// </summary>
    private void CheckForce(float futureRotation)
    {
        if (motor == null) return;
        if (body.offTrack) return;
        
        futureRotation = ClampRotation(futureRotation);

        // Negative when the segment's pitch exceeds the motor's current pitch, e.g. current 2 and
        // segment 5 give −3.
        float value = ClampRotation(motor.transform.localEulerAngles.x) - futureRotation;

        // Yaw difference between motor and body, in degrees.
        float tiltAngle = Vector3.Angle(SetTiltVector(motor.transform.forward), SetTiltVector(body.transform.forward));

        // Ghost bodies are never broken off, although both angles are computed first.
        if (body.GetGhostStatus()) return;

        if (motor.flag != RouteFlag.Loop)
        {
            // With deltaRotationValue 1 the threshold is −1.35, so the −3 example breaks; values
            // under 0.9 still use 0.9 (−1.215).
            if (value < -1.35f * Mathf.Max(0.9f, deltaRotationValue))
            {
                ForceBreak(); 
            }

            // With tiltAngleDelta 1 the body may swing 30 degrees sideways before breaking.
            if(tiltAngle > 30 * tiltAngleDelta)
            {
                ForceBreak();
            }
        }
        else if(motor.velocityValue < 0.5f && Vector3.Angle(motor.transform.up, Vector3.up) > 85)
        {
            // Inside a loop, only a car below half of max speed whose motor is tipped more than 85
            // degrees from world up is broken off.
            ForceBreak();
        }
    }

    /// <summary>
    /// Marks the motor off track first, so the zero-speed report from OffTrack is ignored by
    /// SetMotorAudio. Then it breaks the body joint and fades both sounds out over 1.5 seconds.
    /// </summary>
    public void ForceBreak(bool collision = false)
    {
        motor.OffTrack();
        body.BreakJoint(collision); 
        AudioOnJointBreak();
    }
}
