namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enumerates the different types of native ads.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Represents a custom native template ad type.
        /// </summary>
        CustomTemplate
    }
}
