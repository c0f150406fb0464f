/*
 * Builds a ring of car models around this object and lets the player spin the ring to pick one.
 * When player data finishes loading, OnDataLoaded finds the saved car's index, lays out one point
 * per car on a circle, spawns each body under its own holder object and hides them all. Opening
 * the garage screen shows the cars, grows and spins the ring to face the saved car, and wires the
 * next, previous and select buttons. Closing the screen reverses the spin and shrinks the ring.
 * SwitchSelected turns the ring by one step per click and moves the enlarged highlight to the new
 * car.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GarageController : MonoBehaviour
{
    /// <summary>
    /// Angle in degrees between neighbouring cars, 360 / car count; 4 cars give 90.
    /// </summary>
    private float deltaAngle;
    public Ease easing = Ease.Linear;
    public int currentCarIndex = 0;
    public float circleRadius = 2;
    public float rotationSpeed = 1;
    public float rotationOffset = 25;
    /// <summary>
    /// Extra size of the highlighted car as a percent of normal scale; 25 makes it 1.25 times as
    /// large.
    /// </summary>
    [Tooltip("In %")]
    public float scaleIncrease = 25;
    public float highlightDuration = 0.75f;

    /// <summary>
    /// Static events shared by every instance; both pass the holder object of the chosen car, which
    /// is the spawned body's parent, not the body itself.
    /// </summary>
    public static System.Action<Transform> OnCarSelected;
    public static System.Action<Transform> OnGarageOpened;


    public Button next;
    public Button previous;
    public Button select;

    Tween rotationTween;

    AppController controller;

    public Camera cam;
    Transform carParent;
    List<Transform> spawnedCars = new List<Transform>();
    List<Vector3> circlePositions = new List<Vector3>();
    /// <summary>
    /// Set while SwitchSelected turns the ring, so clicks arriving during a turn are ignored.
    /// </summary>
    bool isRotating;

    #region Initialize
    /// <summary>
    /// Fills the camera and AppController only when they are not already set. It also runs on
    /// AppController.OnDataCollected and again before the garage is built, because
    /// CalculateCirclePositions reads controller.playerCars.
    /// </summary>
    private void FindReferences( ){

        if (cam == null)
        {
            cam = Camera.main;
        }

        if(controller == null){
            controller = FindObjectOfType<AppController>();
        }

    }
    private void OnDataLoaded(PlayerData playerData)
    {
        // Uses AppController.Instance rather than controller, so it works before FindReferences
        // has run.
        currentCarIndex = GetPositionFromID(playerData);

        FindReferences();
        // Fresh lists mean a repeated load lays out positions from empty rather than appending to
        // the last layout.
        spawnedCars = new List<Transform>();
        circlePositions = new List<Vector3>();
        InitializeGarage();
    }
    private void SetListeners()
    {
        next.onClick.AddListener(Forward);
        previous.onClick.AddListener(Backward);
        select.onClick.AddListener(OnSelectClicked);
    }
    private void RemoveListeners()
    {
        next.onClick.RemoveListener(Forward);
        previous.onClick.RemoveListener(Backward);
        select.onClick.RemoveListener(OnSelectClicked);
    }

    #endregion

    #region Events

    private void OnEnable()
    {
        PlayerSavedData.OnPlayerDataLoadComplete += OnDataLoaded;
        AppController.OnDataCollected += FindReferences;

        if (uiManager == null)
        {
            uiManager = FindObjectOfType<AnimatedUIManager>();
        }
        uiManager.OnScreenOpen += EnableGarage;
        uiManager.OnScreenClose += DisableGarage;
        // Buttons stay disabled until the opening spin in EnableGarage completes.
        SetButtonsInteractable(false);
    }

    private void OnDisable()
    {
        PlayerSavedData.OnPlayerDataLoadComplete -= OnDataLoaded;
        AppController.OnDataCollected -= FindReferences;
        if (uiManager != null)
        {
            uiManager.OnScreenOpen -= EnableGarage;
            uiManager.OnScreenClose -= DisableGarage;
        }
    }

    private void SetButtonsInteractable(bool value)
    {
        select.interactable = next.interactable = previous.interactable = value;
    }

    #endregion

    #region Prefab
    private void InitializeGarage()
    {
        CreateCarParent();
        CalculateCirclePositions();
        PopulateGarage();
        ResetGarage();
    }
    private void CreateCarParent()
    {
        carParent = transform;
    }
    private void CalculateCirclePositions()
    {
        int numBodies = controller.playerCars.Length;
        deltaAngle = (1f / numBodies) * 360f;
        // Places car i at angle i/n of a full turn, with sine for x and cosine for z at the
        // parent's height. For 4 cars the loop gives 90, 180, 270 and 360 degrees. Reverse then
        // puts the 360-degree point, straight along +z at circleRadius, at index 0, followed by
        // 270, 180 and 90, so index order follows decreasing angle.
        for (int i = 1; i < numBodies + 1; i++)
        {
            float rad = i * (1 / (float)numBodies) * Mathf.PI * 2;
            circlePositions.Add(new Vector3(Mathf.Sin(rad) * circleRadius, carParent.position.y, Mathf.Cos(rad) * circleRadius));
            
        }
        circlePositions.Reverse();
    }
    private void PopulateGarage()
    {
        for (int i = 0; i < circlePositions.Count; i++)
        {
            // Each car gets an empty holder named after the car. The body is instantiated under
            // carParent, then moved into the holder, and its scale is reset to one after the move.
            GameObject go = new GameObject();

            go.transform.parent = transform;
            go.name = controller.playerCars[i].carName;

            GameObject body = Instantiate<GameObject>(controller.playerCars[i].bodyData.body, carParent);
            spawnedCars.Add(body.transform);

            body.transform.parent = go.transform;
            body.transform.localScale = Vector3.one;

            // Moving the holder carries the body with it, so the direction below runs from the
            // ring centre out to the body and LookRotation turns the body's forward axis away from
            // the centre. A body sitting exactly at the centre keeps its prefab rotation.
            go.transform.position = circlePositions[i];
            Vector3 direction = spawnedCars[i].position - carParent.position;
            if (direction != Vector3.zero)
                spawnedCars[i].rotation = Quaternion.LookRotation(direction);


            // Miro hacia el centro y le añado x offset
            spawnedCars[i].RotateAround(spawnedCars[i].position, Vector3.up, rotationOffset);
        }

        // Raised before the cars are hidden, with the holder of the car at currentCarIndex.
        if(OnGarageOpened != null)
            OnGarageOpened(spawnedCars[currentCarIndex].parent);

        SetObjects(false);
    }

    /// <summary>
    /// Returns the list index of the car whose id matches the saved carID, or 0 when none matches
    /// or the list is empty.
    /// </summary>
    private int GetPositionFromID(PlayerData data)
    {
        int carID = data.carID;

        for (int i = 0; i < AppController.Instance.playerCars.Length; i++)
        {

            if (carID == AppController.Instance.playerCars[i].id)
            {
                return i;
            }
        }
        return 0;
    }
    /// <summary>
    /// Tweens the current car to 1 + scaleIncrease/100 when value is true and back to 1 when false,
    /// and finishes when the tween completes. The car is read when the coroutine begins running, so
    /// callers must set currentCarIndex first.
    /// </summary>
    IEnumerator HighlightSelected(bool value)
    {
        yield return spawnedCars[currentCarIndex].DOScale(Vector3.one * (1 + (value ? (scaleIncrease / 100) : 0)), highlightDuration).Play().WaitForCompletion();
    }

    #endregion

    #region Movement

    private void Forward()
    {
        StartCoroutine(SwitchSelected(true));
    }
    private void Backward()
    {
        StartCoroutine(SwitchSelected(false));
    }
    IEnumerator SwitchSelected(bool increase)
    {
        if (isRotating)
            yield break;
        isRotating = true;


        // Started before the index changes, so the shrink targets the car being left.
        StartCoroutine(HighlightSelected(false));
        if (increase){
            currentCarIndex++;
        }
        else{
            currentCarIndex--;
        }

        // Wraps the index both ways: with 4 cars, next from 3 goes to 0 and previous from 0 goes
        // to 3.
        if (currentCarIndex > spawnedCars.Count - 1)
            currentCarIndex = 0;

        if (currentCarIndex < 0)
            currentCarIndex = spawnedCars.Count - 1;

        // Adds one step of deltaAngle to the parent's yaw, with the sign set by direction, after a
        // 0.1 s delay. SetSpeedBased makes DOTween read rotationSpeed / car count as a speed
        // rather than a duration. The coroutine waits for this turn and then for the new car's
        // highlight before clearing isRotating.
        yield return carParent.DORotate(carParent.rotation.eulerAngles + Vector3.up * deltaAngle * (increase ? 1 : -1), rotationSpeed * (1f / spawnedCars.Count)).SetEase(easing).SetDelay(0.1f).SetSpeedBased().Play().WaitForCompletion();
        yield return HighlightSelected(true);
        isRotating = false;
    }
    private void GoToSelectedCar()
    {
        carParent.Rotate(Vector3.up, currentCarIndex * deltaAngle);
    }

    #endregion

    #region UI
    /// <summary>
    /// Runs only for the garage screen. Stopping coroutines and clearing isRotating keeps an
    /// interrupted switch from leaving the guard set, and DOKill cancels the parent's running show
    /// or hide tweens before new ones start. The spin adds 180 plus currentCarIndex steps to the
    /// local yaw, for example 180 + 2 × 90 = 360 degrees with 4 cars and index 2.
    /// </summary>
    [ContextMenu("Enable Garage")]
    public void EnableGarage(ScreenID id)
    {
        if (id != ScreenID.GARAGE)
            return;

        SetListeners();
        SetObjects(true);
        StopAllCoroutines();
        isRotating = false;
        carParent.DOKill();
        carParent.DOScale(1, showTime).SetEase(Ease.OutSine).SetDelay(0.1f).Play();
        carParent.DORotate(Vector3.up * (180 + currentCarIndex * deltaAngle), showTime, RotateMode.LocalAxisAdd).SetEase(Ease.OutSine).SetDelay(0.1f).Play().OnComplete(() =>
        {
            SetButtonsInteractable(true);
        });
        StartCoroutine(HighlightSelected(true));
    }
    void SetObjects(bool value)
    {
        foreach (var item in spawnedCars)
        {
            item.gameObject.SetActive(value);
        }
    }
    /// <summary>
    /// Zero rotation and zero scale give the opening animation a known start, growing the ring from
    /// nothing.
    /// </summary>
    private void ResetGarage()
    {
        carParent.rotation = Quaternion.Euler(Vector3.zero);
        carParent.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Adds the opposite of the opening spin for the current index, shrinks the ring to zero and
    /// hides the cars once the spin ends.
    /// </summary>
    [ContextMenu("Disable Garage")]
    public void DisableGarage(ScreenID id)
    {
        if (id != ScreenID.GARAGE)
            return;

        RemoveListeners();
        StopAllCoroutines();
        carParent.DOKill();
        carParent.DOScale(0, hideTime).SetEase(Ease.InSine).SetDelay(0.1f).Play();
        carParent.DORotate(-Vector3.up * (180 + currentCarIndex * deltaAngle), hideTime, RotateMode.LocalAxisAdd).SetEase(Ease.InSine).SetDelay(0.1f).Play().OnComplete(() => {
            SetObjects(false);
        });
    }



    /// <summary>
    /// AppController.Instance.currentCarID receives the list index, while PlayerSavedData.ChangeCar
    /// receives that car's id field. Subscribers to OnCarSelected get the car's holder.
    /// </summary>
    private void OnSelectClicked()
    {
        AppController.Instance.currentCarID = currentCarIndex;
        PlayerSavedData.ChangeCar(controller.playerCars[currentCarIndex].id);


        if (OnCarSelected != null)
        {
            OnCarSelected(spawnedCars[currentCarIndex].parent);
        }
        
    }


        #region Menu UI

        public AnimatedUIManager uiManager;

        /// <summary>
        /// Durations in seconds of the opening and closing tweens in EnableGarage and
        /// DisableGarage.
        /// </summary>
        [Header("Show / Hide animation")]
        public float showTime = 1.3f;
        public float hideTime = 1f;

        #endregion
    #endregion
}
