namespace GoogleMobileAds.Common
{
    // Defines an interface shared by all SDK clients.
    public interface IMobileAdsClient
    {
        // Initialize the Google Mobile Ads SDK.
        void Initialize(string appId);

        // Set the application's volume.
        void SetApplicationVolume(float volume);

        // Mutes when set to `true`.
        void SetApplicationMuted(bool muted);
    }
}
