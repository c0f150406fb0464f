/*
 * Runs the track-selection carousel, in which each track has a GifFaker box whose sprite list
 * comes from a fixed table. Next and Previous slide the outgoing box out and the new one in with
 * DOTween. The currentTrackIndex setter wraps the index, raises OnTrackChanged and updates the
 * lock and the select button, so index moves should go through it. Open and close events from
 * AnimatedUIManager for the SELECT_TRACK screen start and end the carousel. Select hands the
 * chosen track to AppController and starts the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class PlayerTrackSelect : MonoBehaviour
{
    public Action<int> OnTrackChanged;
    int _currentTrackIndex;
    /// <summary>
    /// Wraps both ways: with five boxes, 4 + 1 becomes 0 and 0 - 1 becomes 4. Setting the same
    /// value again fires no event and does not recheck the lock.
    /// </summary>
    public int currentTrackIndex
    {
        get
        {
            return _currentTrackIndex;
        }

        set
        {

            if (value >= imageBox.Count)
            {

                value = 0;
            }

            else if (value < 0)
            {

                value = imageBox.Count - 1;
            }

            if (_currentTrackIndex != value)
            {

                _currentTrackIndex = value;
                if (OnTrackChanged != null)
                {

                    OnTrackChanged.Invoke(value);
                }

                // A locked track shows the lock overlay and makes the select button
                // non-interactable.
                if (PlayerSavedData.Instance.trackHighscores.GetTrackScore(AppController.Instance.trackContainer.GetTrackDataFromID(value).trackID).trackLocked)
                {

                    lockScript.ShowLock();
                    selectButton.interactable = false;
                }

                else
                {

                    lockScript.HideLock();
                    selectButton.interactable = true;
                }
            }
        }
    }
    RaceTrackData currentTrack;

    public Button nextButton, previousButton, selectButton;
    public Transform trackSelectionParent;
    public AppController appController;
    public AnimatedUIManager uiManager;
    public ScreenInfoChangeLock lockScript;

    public float animationTime = 0.5f;
    public Ease easeIn = Ease.InSine;
    public Ease easeOut = Ease.OutSine;
    /// <summary>
    /// One box per track; its position in this list is the track index and the key into
    /// tracksImages.
    /// </summary>
    public List<GifFaker> imageBox = new List<GifFaker>();
    public List<Sprite> track0_1 = new List<Sprite>();
    public List<Sprite> track0 = new List<Sprite>();
    public List<Sprite> track1 = new List<Sprite>();
    public List<Sprite> track2 = new List<Sprite>();
    public List<Sprite> track3 = new List<Sprite>();

    /// <summary>
    /// Keys 0 to 4 map to the five sprite lists in field order. CreateTracksImages therefore needs
    /// at most five boxes and at least one sprite in each list.
    /// </summary>
    Dictionary<int, List<Sprite>> tracksImages = new Dictionary<int, List<Sprite>>();

    private void Awake()
    {

        if (trackSelectionParent == null)
        {

            trackSelectionParent = new GameObject("TrackSelectionParent").transform;
            trackSelectionParent.parent = transform;
            trackSelectionParent.localPosition = Vector3.zero;
            trackSelectionParent.localRotation = Quaternion.Euler(Vector3.zero);
        }

        if (lockScript == null)
        {
            lockScript = FindObjectOfType<ScreenInfoChangeLock>();
        }

        tracksImages.Add(0, track0_1);
        tracksImages.Add(1, track0);
        tracksImages.Add(2, track1);
        tracksImages.Add(3, track2);
        tracksImages.Add(4, track3);
    }

    private void OnEnable()
    {

        if (uiManager == null)
        {

            uiManager = FindObjectOfType<AnimatedUIManager>();
        }

        if (appController == null)
        {

            appController = FindObjectOfType<AppController>();
        }

        uiManager.OnScreenOpen += EnableTrackSelection;
        uiManager.OnScreenClose += DisableTrackSelection;

        // Runs on every enable: each box shrinks to zero scale and is parked half a screen to the
        // right, so the carousel stays hidden until the screen opens.
        CreateTracksImages();
    }

    private void OnDisable()
    {

        uiManager.OnScreenOpen -= EnableTrackSelection;
        uiManager.OnScreenClose -= DisableTrackSelection;
    }

    void CreateTracksImages()
    {

        for (int i = 0; i < imageBox.Count; i++)
        {

            imageBox[i].sprites = tracksImages[i];
            imageBox[i].GetComponentInChildren<Image>().sprite = tracksImages[i][0];
            imageBox[i].transform.localScale = Vector3.zero;
            imageBox[i].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(Screen.width / 2, 0);
        }
    }

    #region Operators
    IEnumerator SwitchSelected(bool value)
    {

        // Removes the button listeners for the whole switch so presses during the animation cannot
        // start overlapping switches; SetListeners restores them at the end.
        RemoveListeners();

        // The outgoing box is captured before the setter changes the index.
        int previousTrack = currentTrackIndex;
        GifFaker lastFaker = imageBox[previousTrack];

        lastFaker.StopAnimate();

        lastFaker.transform.DOScale(0, animationTime).SetEase(easeOut).Play().OnComplete(() =>
        {
            lastFaker.ResetSprite();
        });

        if (value)
        {

            // Going through the property wraps the index, fires OnTrackChanged and updates the
            // lock before any animation runs.
            currentTrackIndex++;
            imageBox[currentTrackIndex].transform.DOScale(1, animationTime).SetEase(easeOut).Play();
            // The coroutine waits only for the incoming slide; the outgoing box's scale and slide
            // run alongside it.
            yield return AnimateRightToLeft(imageBox[previousTrack].transform as RectTransform);
        }

        else
        {

            currentTrackIndex--;
            imageBox[currentTrackIndex].transform.DOScale(1, animationTime).SetEase(easeOut).Play();
            yield return AnimateLeftToRight(imageBox[previousTrack].transform as RectTransform);
        }

        // Locked tracks stay on their first sprite instead of animating.
        if (!PlayerSavedData.Instance.trackHighscores.GetTrackScore(AppController.Instance.trackContainer.tracksList[currentTrackIndex].trackID).trackLocked)
        {

            AnimateTrack();
        }

        yield return null;

        SetListeners();
    }

    IEnumerator AnimateRightToLeft(RectTransform previous)
    {

        // The incoming box starts one screen width to the right and settles at (0, -40), while the
        // outgoing box slides half a screen to the left.
        imageBox[currentTrackIndex].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(Screen.width, 0);
        previous.DOAnchorPos(new Vector2(-Screen.width / 2, 0), animationTime).SetEase(easeOut).Play();
        yield return ((RectTransform)imageBox[currentTrackIndex].transform).DOAnchorPos(new Vector2(0, -40), animationTime).SetEase(easeOut).Play().WaitForCompletion();
    }

    IEnumerator AnimateLeftToRight(RectTransform previous)
    {

        imageBox[currentTrackIndex].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-Screen.width / 2, 0);
        previous.DOAnchorPos(new Vector2(Screen.width, 0), animationTime).SetEase(easeOut).Play();
        yield return ((RectTransform)imageBox[currentTrackIndex].transform).DOAnchorPos(new Vector2(0, -40), animationTime).SetEase(easeOut).Play().WaitForCompletion();
    }

    #endregion

    private void EnableTrackSelection(ScreenID ID)
    {

        if (ID != ScreenID.SELECT_TRACK)
        {

            return;
        }

        // ResetTrackSelection sets the backing field to the last index without firing events.
        // SwitchSelected(true) then wraps it to 0 through the setter, so track 0 opens with
        // OnTrackChanged(0); with a single box the index is already 0 and no event fires.
        ResetTrackSelection();
        SetObjects(true);

        StartCoroutine(SwitchSelected(true));

        // SwitchSelected changes the index before its first yield, so this check already sees the
        // newly shown track.
        if (PlayerSavedData.Instance.trackHighscores.GetTrackScore(AppController.Instance.trackContainer.tracksList[currentTrackIndex].trackID).trackLocked)
        {

            lockScript.ShowLock();
        }

        else
        {

            lockScript.HideLock();
        }
    }

    private void DisableTrackSelection(ScreenID ID)
    {

        if (ID != ScreenID.SELECT_TRACK)
        {

            return;
        }

        RemoveListeners();

        selectButton.interactable = true;
        GifFaker currentFaker = imageBox[currentTrackIndex];

        // The scale-out and the upward slide run in parallel over animationTime, and the sprite
        // resets when the slide ends.
        currentFaker.transform.DOScale(0, animationTime).SetEase(easeOut).Play().OnComplete(() =>
        {
            SetObjects(false);
        });

        currentFaker.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, Screen.height / 2), animationTime).SetEase(easeOut).Play().OnComplete(() =>
        {
            currentFaker.ResetSprite();
        });

        currentFaker.StopAnimate();
    }

    private void ResetTrackSelection()
    {

        _currentTrackIndex = imageBox.Count - 1;

        for (int i = 0; i < imageBox.Count; i++)
        {

            imageBox[i].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(Screen.width, 0);
        }
    }

    private void AnimateTrack()
    {

        imageBox[currentTrackIndex].Animate();
    }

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

    private void Next()
    {

        AppController.PlayAudio(AppController.Instance.buttonPress, 0.7f);
        StartCoroutine(SwitchSelected(true));
    }

    private void Previous()
    {

        AppController.PlayAudio(AppController.Instance.buttonPress, 0.7f);
        StartCoroutine(SwitchSelected(false));
    }

    private void Select()
    {

        AppController.PlayAudio(AppController.Instance.buttonPress, 0.7f);
        // The chosen track's data and ID go into AppController's static fields before StartGame.
        AppController.currentTrackData = AppController.Instance.trackContainer.tracksList[currentTrackIndex];
        AppController.currentTrackID = AppController.currentTrackData.trackID;
        AppController.StartGame();
    }

    private void SetObjects(bool value)
    {

    }
}
