/// <summary>
/// Identifiers for menu and game screens, numbered from zero in the order listed.
/// </summary>
public enum ScreenID 
{
    SELECT_GAME = 0,
    SELECT_TRACK,
    MAIN_MENU,
    GARAGE,
    OPTIONS,
    GAME,
    END_RESULTS,
    PAUSE,
}
