/// <summary>
/// Commands a running game can receive: pause, resume or restart.
/// </summary>
public enum GameMethod
{
    PAUSE,
    RESUME,
    RESTART
}
