/// <summary>
/// Choices for when an animation starts: after a delay, when the previous one completes, or at
/// once.
/// </summary>
public enum AnimationDelay
{
    DELAY_BASED,
    ON_COMPLETION,
    IMMEDIATE
}
