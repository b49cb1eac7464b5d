namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Interface for presenting the Product Indentifier for the in-app purchase to the IDefaultInAppPurchaseProcessor.
    /// </summary>
    public interface IInAppPurchaseResult
    {
        /// <summary>
        /// Gets the Product Identifier for the purchased product.
        /// </summary>
        /// <value>The Product Identifier.</value>
        string ProductId
        {
            // Getter only; the id is read, not set, through this interface.
            get;
        }

        /// <summary>
        /// Finish processing the purchase.
        /// </summary>
        void FinishPurchase();

    }
}
