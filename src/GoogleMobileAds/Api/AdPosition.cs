namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Specifies the positions where ads can be placed.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Implicit values 0 to 6 in listed order. Reordering changes the number behind each name.
        /// </summary>
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }
}
