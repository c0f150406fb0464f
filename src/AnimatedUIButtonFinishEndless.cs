/*
 * Button shown only in endless mode; clicking plays the click sound and calls Complete on the GUI
 * controller's game.
 */
using UnityEngine;

public class AnimatedUIButtonFinishEndless : AnimatedUIButtonBase
{
    GameType type;
    AnimatedGUIController guiController;
    protected override void Awake()
    {
        base.Awake();
        // The game type is read once in Awake, so a later change neither shows nor hides the
        // button.
        type = AppController.currentGameType;

        if (type != GameType.ENDLESS)
        {
            myButton.gameObject.SetActive(false);
        }
        else
        {
            myButton.gameObject.SetActive(true);
            guiController = FindObjectOfType<AnimatedGUIController>();
        }
    }

    protected override void OnClick()
    {

        // Null outside endless mode because the lookup only runs there, so clicks do nothing, not
        // even the sound.
        if (guiController == null)
            return;

        base.OnClick();
        guiController.game.Complete();
    }
}
