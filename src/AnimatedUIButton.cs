/*
 * Button that plays the shared click sound, then asks AnimatedUIManager to switch to targetScreen.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedUIButton : AnimatedUIButtonBase
{

    public ScreenID targetScreen;

    protected override void OnClick()
    {
        AppController.PlayAudio(AppController.Instance.buttonPress, .7f);
        AnimatedUIManager.ChangeScreen(targetScreen);
    }
}
