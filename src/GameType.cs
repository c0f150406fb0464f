/// <summary>
/// The game modes: arcade, endless and chase.
/// </summary>
public enum GameType
{
    ARCADE,
    ENDLESS,
    CHASE
}
