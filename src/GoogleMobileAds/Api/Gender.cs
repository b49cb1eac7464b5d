namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enumerates all the gender types of users.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown comes first, so it is 0 and the default value.
        /// </summary>
        Unknown,
        Male,
        Female
    }
}
