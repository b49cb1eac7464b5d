namespace GoogleMobileAds.Common
{
    using System;
    using Api;

    // An interface for communicating banner events with native clients.
    internal interface IBannerClient
    {
        // Triggered when an ad is loaded successfully.
        event EventHandler<EventArgs> OnAdLoaded;

        // Triggered when an ad loading fails.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Triggered when a determination is made to present an ad.
        event EventHandler<EventArgs> OnAdOpening;

        // Triggered when the clicked ad closes and the user returns to the application.
        event EventHandler<EventArgs> OnAdClosed;

        // Triggered when the ad click caused the user to leave the application.
        event EventHandler<EventArgs> OnAdLeavingApplication;

        // Creates a banner view at a preset position.
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        // Creates a banner view at a custom position.
        void CreateBannerView(string adUnitId, AdSize adSize, int x, int y);

        // Loads an ad on the banner client.
        void LoadAd(AdRequest request);

        // Shows the banner client.
        void ShowBannerView();

        // Hides the banner client.
        void HideBannerView();

        // Destroy the banner view.
        void DestroyBannerView();
    }
}
