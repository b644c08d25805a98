using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common {
    /// <summary>
    /// This exposes only a failure event and a custom native template load event.
    /// </summary>
    public interface IAdLoaderClient {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs>
            OnCustomNativeTemplateAdLoaded;

        // Load an ad using the given AdRequest.
        void LoadAd(AdRequest request);
    }
}
