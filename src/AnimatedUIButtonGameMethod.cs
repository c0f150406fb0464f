/*
 * Turns a Button click into a pause, restart or resume on the scene's AnimatedGUIController,
 * chosen by the method field. Pause is called at once; restart and resume are passed as callbacks
 * to PopupController.IncreaseActionCount instead of being called directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedUIButtonGameMethod : MonoBehaviour
{
    public GameMethod method;
    private Button myButton;
    private AnimatedGUIController guiController;

    private void OnEnable()
    {
        if (guiController == null)
        {
            guiController = FindObjectOfType<AnimatedGUIController>();
        }
        if (myButton == null)
        {
            myButton = GetComponent<Button>();
        }
        // Paired with the removal in OnDisable so repeated enabling does not stack listeners.
        myButton.onClick.AddListener(OnClick);
    }

    private void OnDisable()
    {
        if (myButton != null)
        {
            myButton.onClick.RemoveListener(OnClick);
        }
    }

    private void OnClick()
    {
        AppController.PlayAudio(AppController.Instance.buttonPress, 0.7f);


        switch (method)
        {
            case GameMethod.PAUSE:
                guiController.Pause();
                break;
            case GameMethod.RESTART:
                PopupController.Instance.IncreaseActionCount(() => guiController.Restart());
                break;
            case GameMethod.RESUME:
                PopupController.Instance.IncreaseActionCount(() => guiController.Resume());
                break;
        }
    }
}
