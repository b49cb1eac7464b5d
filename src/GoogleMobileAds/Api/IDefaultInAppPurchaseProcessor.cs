namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Default implementation for handling in-app purchases using the UnityEngine.IAP.Purchaser.
    /// </summary>
    public interface IDefaultInAppPurchaseProcessor
    {
        /// <summary>
        /// Called when the IAP plugin completes a purchase.
        /// </summary>
        /// <param name="result">Result of the purchase.</param>
        void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);

        /// <summary>
        /// Whether the purchase can be processed.
        /// </summary>
        /// <returns><c>true</c>, if the purchase for the specified SKU can be processed.</returns>
        /// <param name="sku">The Unique Product Identifier of the purchased item.</param>
        bool IsValidPurchase(string sku);

        /// <summary>
        /// Gets the IAP public key to be used to verify the receipt for
        /// purchases on Android. If you have already enabled Google Play
        /// IAP, this is the same value that you configured there.
        /// </summary>
        string AndroidPublicKey
        {
            // Getter only, so nothing in this interface can change the key.
            get;
        }
    }
}
