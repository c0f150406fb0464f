/*
 * Base for UI buttons that keeps OnClick subscribed to the button's onClick only while enabled and
 * by default plays the buttonPress clip.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedUIButtonBase : MonoBehaviour
{

    public Button myButton;
    // Use this for initialization

    protected virtual void Awake()
    {
        // Falls back to a Button on the same GameObject; Unity runs Awake before OnEnable, so
        // overrides must call base.Awake before the listener is added.
        if (myButton == null)
        {
            myButton = GetComponent<Button>();
        }
    }

    protected virtual void OnEnable()
    {
        myButton.onClick.AddListener(OnClick);
    }
    protected virtual void OnDisable()
    {
        myButton.onClick.RemoveListener(OnClick);
    }


   protected virtual  void OnClick()
    {
        AppController.PlayAudio(AppController.Instance.buttonPress,.7f);
    }
}
