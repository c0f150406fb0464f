/*
 * Unknown is listed first, so it is the default value 0.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Gender constants.
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }
}
