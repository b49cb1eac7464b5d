namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A collection of methods that define the initial configuration of an in-app purchase you are
    /// using to fill custom native mediation ads.
    /// </summary>
    public interface ICustomInAppPurchase
    {
        /// <summary>
        /// Gets the in-app purchase product id for this purchase.
        /// </summary>
        /// <value>The product identifier.</value>
        string ProductId { get; }

        /// <summary>
        /// Informs AdMob of the in-app purchase processing resolution.
        /// </summary>
        /// <param name="resolution">Purchase processing resolution type.</param>
        void RecordResolution(PurchaseResolutionType resolution);
    }
}
