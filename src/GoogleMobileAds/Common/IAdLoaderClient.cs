namespace GoogleMobileAds.Common
{
    using System;
    using Api;

    // An interface for communicating with native clients.
    internal interface IAdLoaderClient
    {
        // Triggered when an ad fails to load.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Triggered when a native custom template ad is loaded.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        // Loads an ad.
        void LoadAd(AdRequest request);
    }
}
