namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A collection of methods that define the callback method for in-app purchases for custom
    /// native mediation ads.
    /// </summary>
    public interface ICustomInAppPurchaseProcessor
    {
        /// <summary>
        /// Invoked by the Google Mobile Ads SDK when AdMob had initiated the purchase of an
        /// in-app purchase product.
        /// </summary>
        /// <param name="purchase">In-app purchase.</param>
        void ProcessInAppPurchase(ICustomInAppPurchase purchase);
    }
}
