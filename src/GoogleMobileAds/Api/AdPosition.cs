namespace GoogleMobileAds.Api
{
    // Designates a position on the screen to show the ad.
    public enum AdPosition
    {
        /// <summary>
        /// Top is 0, and values follow declaration order through Center at 6.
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
