/*
 * Enabling and disabling call the virtual SetListeners and RemoveListeners hooks, ShowPopup only
 * stores the close callback, and HidePopup fades the canvas group and shrinks firstBox over 0.45
 * seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class PopupBase : MonoBehaviour
{
    public Transform firstBox;
    public CanvasGroup myCG;
    Action OnPopupClose;
    // Use this for initialization
    void Awake()
    {
    }

    private void OnEnable()
    {

        SetListeners();

    }
    private void OnDisable()
    {
        RemoveListeners();
    }
    public virtual void SetListeners()
    {

    }
    public virtual void RemoveListeners()
    {

    }

    public virtual void ShowPopup(Action OnCompleteAction)
    {
        OnPopupClose = OnCompleteAction;
    }
    public virtual void HidePopup()
    {
        myCG.DOFade(0, .45f).Play();

        // The stored callback runs when the scale tween completes, not when the fade ends, and it
        // is not cleared afterwards.
        firstBox.DOScale(0, .45f).Play().OnComplete(() =>
        {
            if (OnPopupClose != null)
            {
                OnPopupClose();
            }
        });
    }
}
