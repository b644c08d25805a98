namespace GoogleMobileAds.Common {
    /// <summary>
    /// This single entry point takes the application id, not an ad unit id.
    /// </summary>
    public interface IMobileAdsClient {
        // Initialize the SDK with the given application id.
        void Initialize(string appId);
    }
}
