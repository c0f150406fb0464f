/*
 * Makes the Escape key act as a back button: on the main menu it quits, elsewhere it switches to
 * the target screen of a referenced button. Each time a screen opens, ScreenHandler rewrites that
 * target to the screen one step back.
 */
using UnityEngine;

public class BackButtonHandler : MonoBehaviour
{
    public AnimatedUIManager uiManager;
    public AnimatedUIButton button;

    void Awake()
    {
        
    }

    private void OnEnable()
    {
        uiManager.OnScreenOpen += ScreenHandler;
    }


    private void OnDisable()
    {
        if (uiManager != null)
        {
            uiManager.OnScreenOpen -= ScreenHandler;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackClicked();
        }
    }

    void OnBackClicked()
    {
        if (uiManager == null)
        {
            return;
        }

        // Application.Quit has no effect in the editor, so this branch only ends a built player.
        if (uiManager.currentScreen.ID == ScreenID.MAIN_MENU)
        {
            Application.Quit();
            return;
        }
        else
        {
            AnimatedUIManager.ChangeScreen(button.targetScreen);
        }
    }

    private void SwitchDestination(ScreenID nextScreen)
    {
        button.targetScreen = nextScreen;
    }

    private void ScreenHandler(ScreenID nextScreen)
    {
        // Screens not listed, such as GAME or END_RESULTS, keep whatever target the previous
        // screen set.
        switch (nextScreen)
        {
            case ScreenID.SELECT_GAME:
                SwitchDestination(ScreenID.MAIN_MENU);
                break;
            case ScreenID.GARAGE:
                SwitchDestination(ScreenID.SELECT_GAME);
                break;
            case ScreenID.SELECT_TRACK:
                SwitchDestination(ScreenID.GARAGE);
                break;
            case ScreenID.OPTIONS:
                SwitchDestination(ScreenID.SELECT_GAME);
                break;
        }
    }
}
