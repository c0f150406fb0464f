/*
 * Shows the cars on a ring under garageParent and lets the player step through them, showing a
 * lock and disabling selection for locked cars. Player-data loading builds the ring and hides it.
 * When the garage screen opens, the ring is reset, grown and spun toward the saved car, and the
 * buttons attach once the spin ends. Closing the screen removes the buttons and spins and shrinks
 * the ring away. Listeners on onCarChanged and OnReset, such as the stat bars, follow the current
 * index and the reset.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayerGarage : MonoBehaviour
{
    #region Init
    private float deltaAngle;
    public Ease easing = Ease.Linear;
    public float circleRadius = 2;
    public float rotationSpeed = 1;
    public float rotationOffset = 25;
    [Tooltip("In %")]
    public float scaleIncrease = 25;
    /// <summary>
    /// Normal car scale; the highlight multiplies it by 1 + scaleIncrease/100, so baseScale 2 with
    /// 25 percent gives 2.5.
    /// </summary>
    public float baseScale = 1;
    public float highlightDuration = 0.75f;

    [Header("Show / Hide animation")]
    public float showTime = 1.3f;
    public float hideTime = 1f;
    public Vector3 garageScale = Vector3.one;

    /// <summary>
    /// Raised with the list index of the current car, not its id.
    /// </summary>
    public System.Action<int> onCarChanged;
    public System.Action OnReset;

    int _currentCarIndex = 0;

    /// <summary>
    /// Raises onCarChanged only when the value actually changes.
    /// </summary>
    public int currentCarIndex { get { return _currentCarIndex; } set { if(_currentCarIndex != value) { _currentCarIndex = value; onCarChanged?.Invoke(value); } } }

    public Button nextButton;
    public Button previousButton;
    public Button selectButton;
    public Transform garageParent;

    public List<Vector3> carPositions;
    public List<Transform> spawnedCars;

    public AppController appController;
    public AnimatedUIManager uiManager;

    ScreenInfoChangeLock lockScript;
    #endregion

    #region Events & Initialize
    private void Awake()
    {
        if (garageParent == null)
            garageParent = transform;
        if (lockScript == null)
            lockScript = FindObjectOfType<ScreenInfoChangeLock>();
    }
    private void OnEnable()
    {
        if (uiManager == null)
        {
            uiManager = FindObjectOfType<AnimatedUIManager>();
        }
        PlayerSavedData.OnPlayerDataLoadComplete += OnDataLoaded;
        uiManager.OnScreenOpen += EnableGarage;
        uiManager.OnScreenClose += DisableGarage;
    }

    private void OnDisable()
    {
        PlayerSavedData.OnPlayerDataLoadComplete -= OnDataLoaded;
        uiManager.OnScreenOpen -= EnableGarage;
        uiManager.OnScreenClose -= DisableGarage;
    }
    #endregion

    #region Initialize
    void OnDataLoaded(PlayerData playerData)
    {
        // The setter raises onCarChanged here if the saved car differs from the current index.
        currentCarIndex = GetPositionFromID(playerData);

        spawnedCars = new List<Transform>();
        carPositions = new List<Vector3>();
        InitializeGarage();
    }

    private void InitializeGarage()
    {
        if (appController == null)
            appController = AppController.Instance;

        CalculateCirclePositions();
        PopulateGarage();
        ResetGarage();
    } 

    private void CalculateCirclePositions()
    {
        int numBodies = appController.playerCars.Length;
        deltaAngle = (1f / numBodies) * 360f;
        // Places one point per car at angle i/n of a turn, with x = sin and z = cos at
        // circleRadius and the parent's height. The list is then reversed so index 0 is the point
        // at a full turn, straight along +z.
        for (int i = 1; i < numBodies + 1; i++)
        {
            float rad = i * (1 / (float)numBodies) * Mathf.PI * 2;
            carPositions.Add(new Vector3(Mathf.Sin(rad) * circleRadius, garageParent.position.y, Mathf.Cos(rad) * circleRadius));
        }
        carPositions.Reverse();
    }
    private void PopulateGarage()
    {
        for (int i = 0; i < carPositions.Count; i++)
        {
            GameObject go = new GameObject();

            go.transform.parent = garageParent;
            go.name = appController.playerCars[i].carName;

            GameObject body = Instantiate<GameObject>(appController.playerCars[i].bodyData.body, garageParent);
            // Lifts the body 0.062 units above the parent before it moves into its holder.
            body.transform.localPosition = Vector3.up * 0.062f;
            spawnedCars.Add(body.transform);

            body.transform.parent = go.transform;
            body.transform.localScale = Vector3.one * baseScale;

            go.transform.position = carPositions[i];
            // Points the holder's forward axis out from the ring centre, then yaws it by
            // rotationOffset degrees around the body's own position, so the car turns in place.
            Vector3 direction = go.transform.position - garageParent.position;
            if (direction != Vector3.zero){
                go.transform.rotation = Quaternion.LookRotation(direction);
                go.transform.RotateAround(spawnedCars[i].position, Vector3.up, rotationOffset);
            }
        }
        // Cars stay hidden until EnableGarage runs.
        SetObjects(false);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Index of the car matching the saved carID, or 0 if none matches.
    /// </summary>
    private int GetPositionFromID(PlayerData data)
    {
        int carID = data.carID;

        for (int i = 0; i < AppController.Instance.playerCars.Length; i++)
        {
            if (carID == AppController.Instance.playerCars[i].id)
                return i;
        }
        return 0;
    }

    IEnumerator HighlightSelected(bool value)
    {
        // Scales the current car to baseScale, or to baseScale × (1 + scaleIncrease/100) when
        // highlighted, and ends with the tween.
        yield return spawnedCars[currentCarIndex].DOScale(Vector3.one * (baseScale + (value ? (scaleIncrease / 100) * baseScale : 0)), highlightDuration).Play().WaitForCompletion();
    }
    /// <summary>
    /// Same scaling without waiting, so a shrink and a grow can start in the same frame.
    /// </summary>
    void HighlightSelectedNoDelay(bool value)
    {
        spawnedCars[currentCarIndex].DOScale(Vector3.one * (baseScale + (value ? (scaleIncrease / 100) * baseScale : 0)), highlightDuration).Play();
    }

    IEnumerator SwitchSelected(bool increase)
    {
        // Detaching the buttons blocks further clicks until this switch finishes.
        // StopAllCoroutines in DisableGarage may end it early, and EnableGarage then attaches the
        // buttons again.
        RemoveListeners();

        // Shrinks the car being left, before the index changes.
        HighlightSelectedNoDelay(false);

        // Each change goes through the property setter, so stepping past an end raises
        // onCarChanged twice: with 4 cars, next from 3 reports 4 and then 0.
        if (increase){
            currentCarIndex++;
        }else{
            currentCarIndex--;
        }

        if (currentCarIndex > spawnedCars.Count - 1)
            currentCarIndex = 0;

        if (currentCarIndex < 0)
            currentCarIndex = spawnedCars.Count - 1;



        // Locked cars show the lock and cannot be selected; IsCarLocked takes the list index.
        selectButton.interactable = (PlayerSavedData.Instance.IsCarLocked(currentCarIndex) == false);
        if (PlayerSavedData.Instance.IsCarLocked(currentCarIndex))
        {
            lockScript.ShowLock();
        }
        else
        {
            lockScript.HideLock();
        }

        // For this speed-based tween, DOTween reads rotationSpeed / car count as a speed and works
        // out the duration itself. That is why the coroutine waits for the tween to start before
        // reading Duration().
        Tween rotationTween = garageParent.DORotate(garageParent.rotation.eulerAngles + Vector3.up * deltaAngle * (increase ? 1 : -1), rotationSpeed * (1f / spawnedCars.Count)).SetEase(easing).SetSpeedBased().Play();

        HighlightSelectedNoDelay(true);

        yield return rotationTween.WaitForStart();
        // Waits for whichever ends later, the turn or the highlight, before attaching the buttons
        // again.
        yield return new WaitForSeconds(Mathf.Max(rotationTween.Duration(), highlightDuration));


        SetListeners();
    }
    private void GoToSelectedCar()
    {
        garageParent.Rotate(Vector3.up, currentCarIndex * deltaAngle);
        selectButton.interactable = (PlayerSavedData.Instance.IsCarLocked(currentCarIndex) == false);
    }

    /// <summary>
    /// Runs only for the garage screen. ResetGarage sets the ring to zero rotation and scale, so
    /// the added spin of 180 plus currentCarIndex steps starts from the same place each time; with
    /// 4 cars and index 1 that is 270 degrees. The ring grows to scale 10 and the buttons attach
    /// when the spin completes. onCarChanged is raised directly because the setter stays silent
    /// when the index has not changed.
    /// </summary>
    public void EnableGarage(ScreenID id)
    {
        if (id != ScreenID.GARAGE)
            return;

        SetObjects(true);
        StopAllCoroutines();
        garageParent.DOKill();
        ResetGarage();
        garageParent.DOScale(10, showTime).SetEase(Ease.OutSine).SetDelay(0.1f).Play();
        garageParent.DORotate(Vector3.up * (180 + currentCarIndex * deltaAngle), showTime, RotateMode.LocalAxisAdd).SetEase(Ease.OutSine).SetDelay(0.1f).Play().OnComplete(() =>
        {
            SetListeners();
        });

        onCarChanged?.Invoke(currentCarIndex);

        if (PlayerSavedData.Instance.IsCarLocked(currentCarIndex))
        {
            lockScript.ShowLock();
        }
        else
        {
            lockScript.HideLock();
        }

        StartCoroutine(HighlightSelected(true));
    }
    /// <summary>
    /// Hides the lock and detaches the buttons at once, then spins back by the opposite amount,
    /// shrinks to zero and hides the cars when the spin ends.
    /// </summary>
    public void DisableGarage(ScreenID id)
    {
        if (id != ScreenID.GARAGE)
            return;

        lockScript.HideLock();

        RemoveListeners();
        StopAllCoroutines();
        garageParent.DOKill();
        garageParent.DOScale(0, hideTime).SetEase(Ease.InSine).SetDelay(0.1f).Play();
        garageParent.DORotate(-Vector3.up * (180 + currentCarIndex * deltaAngle), hideTime, RotateMode.LocalAxisAdd).SetEase(Ease.InSine).SetDelay(0.1f).Play().OnComplete(() =>
        {
            SetObjects(false);
        });
    }
    private void ResetGarage()
    {
        // Listeners such as the stat bars reset before the ring does.
        OnReset?.Invoke();

        garageParent.rotation = Quaternion.Euler(Vector3.zero);
        garageParent.transform.localScale = Vector3.zero;
    }

    #region listener methods
    private void SetListeners()
    {
        nextButton.onClick.AddListener(Next);
        previousButton.onClick.AddListener(Previous);
        selectButton.onClick.AddListener(Select);
    }
    private void RemoveListeners()
    {
        nextButton.onClick.RemoveListener(Next);
        previousButton.onClick.RemoveListener(Previous);
        selectButton.onClick.RemoveListener(Select);
    }
    void Next()
    {
        AppController.PlayAudio(AppController.Instance.buttonPress, 0.7f, false);
        StartCoroutine(SwitchSelected(true));
    }
    void Previous()
    {
        AppController.PlayAudio(AppController.Instance.buttonPress, 0.7f, false);
        StartCoroutine(SwitchSelected(false));
    }
    /// <summary>
    /// Stores the list index in AppController.Instance.currentCarID, passes the car's id field to
    /// PlayerSavedData.ChangeCar and moves to the track selection screen.
    /// </summary>
    void Select()
    {
        AppController.PlayAudio(AppController.Instance.buttonPress, 0.7f, false);
        AppController.Instance.currentCarID = currentCarIndex;
        PlayerSavedData.ChangeCar(appController.playerCars[currentCarIndex].id);
        AnimatedUIManager.ChangeScreen(ScreenID.SELECT_TRACK);
    }
    #endregion

    void SetObjects(bool value)
    {
        foreach (var item in spawnedCars)
        {
            item.gameObject.SetActive(value);
        }
    }
    #endregion
}
