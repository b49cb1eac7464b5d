namespace GoogleMobileAds.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// Defines an interface for a client that presents a custom native template ad.
    /// </summary>
    internal interface ICustomNativeTemplateClient
    {

        /// <summary>
        /// Returns the ad's custom native template ad's ID.
        /// </summary>
        /// <returns>The template identifier.</returns>
        string GetTemplateId();

        /// <summary>
        /// Returns the ad's custom native template ad image asset.
        /// </summary>
        /// <returns>The image asset's bytes.</returns>
        /// <param name="key">The asset's name.</param>
        byte[] GetImageByteArray(string key);

        /// <summary>
        /// Returns a list of asset names available in the custom native ad.
        /// </summary>
        /// <returns>The available asset identifiers.</returns>
        List<string> GetAvailableAssetNames();

        /// <summary>
        /// Returns the text asset corresponding to the key provided.
        /// </summary>
        /// <returns>The text asset.</returns>
        /// <param name="key">The key for the asset.</param>
        string GetText(string key);

        /// <summary>
        /// Perform a click on the NativeAd.
        /// </summary>
        /// <param name="assetName">The asset to be clicked.</param>
        void PerformClick(string assetName);

        /// <summary>
        /// Record a single impression event on the NativeAd.
        /// </summary>
        void RecordImpression();
    }
}
