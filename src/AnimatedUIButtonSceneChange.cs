/*
 * On click, hands PopupController.IncreaseActionCount a callback that raises OnGoToMenu, then
 * covers the screen with the fading curtain and loads the menu once it has closed.
 */
using UnityEngine;

public class AnimatedUIButtonSceneChange : AnimatedUIButtonBase
{
    public static System.Action OnGoToMenu;


    protected override void OnClick()
    {
        base.OnClick();

        PopupController.Instance.IncreaseActionCount(() =>
        {
            if (OnGoToMenu != null)
            {
                OnGoToMenu();
            }
            FindObjectOfType<FadeCurtainGUI>().ShowCurtain(() =>
            {
                AppController.GoToMenu();
            }, 0.1f, true);
        });
    }

}
