/// <summary>
/// Kinds of animation: popup, fade in, and vertical or horizontal roll-up.
/// </summary>
public enum AnimationType
{
    POPUP,
    FADE_IN,
    ROLLUP_VERT,
    ROLLUP_HORI
}
