/*
 * On click, stores the configured game type through AppController.SetGameMode.
 */
using UnityEngine;

public class AnimatedUIGameSelect : AnimatedUIButtonBase
{
    public GameType gameType;

    protected override void OnClick()
    {
        base.OnClick();

        AppController.SetGameMode(gameType);
    }
}
