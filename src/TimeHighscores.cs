/// <summary>
/// Which time a highscore records: a single lap or the whole race.
/// </summary>
public enum TimeHighscores
{
    LAP,
    TOTAL
}
