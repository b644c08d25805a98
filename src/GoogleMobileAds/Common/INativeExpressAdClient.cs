/*
 * Declares the native express ad view contract: a view is created for an ad unit id and size,
 * placed at a preset AdPosition or at x and y coordinates, then loaded, shown, hidden or
 * destroyed, with the same five events as the banner client.
 */
using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common {
    public interface INativeExpressAdClient {
        event EventHandler<EventArgs> OnAdLoaded;
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        event EventHandler<EventArgs> OnAdOpening;
        event EventHandler<EventArgs> OnAdClosed;
        event EventHandler<EventArgs> OnAdLeavingApplication;

        void CreateNativeExpressAdView(string adUnitId, AdSize adSize, AdPosition position);

        void CreateNativeExpressAdView(string adUnitId, AdSize adSize, int x, int y);

        void LoadAd(AdRequest request);

        void ShowNativeExpressAdView();

        void HideNativeExpressAdView();

        void DestroyNativeExpressAdView();
    }
}
