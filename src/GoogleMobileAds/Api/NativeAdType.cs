/*
 * Custom templates are the only native ad type listed.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Native ad type.
    /// </summary>
    public enum NativeAdType
    {
        CustomTemplate,
    }
}
