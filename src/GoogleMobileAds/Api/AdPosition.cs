/*
 * A banner can be anchored to the top or bottom edge, to one of four corners, or to the screen
 * centre.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Positions used for banner ads.
    /// </summary>
    public enum AdPosition
    {
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center,
    }
}
