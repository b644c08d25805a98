using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common {
    // Defines the client-object interactions required to support the publically available utility methods in
    // IBannerView.
    public interface IBannerClient {
        // An event that is called when an ad is received successfully.
        event EventHandler<EventArgs> OnAdLoaded;

        // An event that is called when an ad request failed.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // An event that is called when an ad is clicked.
        event EventHandler<EventArgs> OnAdOpening;

        // An event that is called when the user returns from the ad's
        // click handler.
        event EventHandler<EventArgs> OnAdClosed;

        // An event that is called when the ad click caused the user to
        // leave the application.
        event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// There are two overloads: one places the banner at a preset AdPosition, the other at x
        /// and y coordinates.
        /// </summary>
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        /// <summary>
        /// x and y take the place of a preset AdPosition.
        /// </summary>
        void CreateBannerView(string adUnitId, AdSize adSize, int x, int y);

        void LoadAd(AdRequest request);

        /// <summary>
        /// Show and Hide are separate from DestroyBannerView, which has its own call.
        /// </summary>
        void ShowBannerView();

        void HideBannerView();

        void DestroyBannerView();
    }
}
