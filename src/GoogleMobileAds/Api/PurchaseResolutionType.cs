namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Defines enum values for the processing of in-app purchases for custom native mediation ads.
    /// </summary>
    public enum PurchaseResolutionType
    {
        /// <summary>
        /// Implicit values from 0 in this order, so Failure is the default value.
        /// </summary>
        Failure,
        Success,
        Cancelled,
        InvalidProduct
    }
}
