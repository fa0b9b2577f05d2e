namespace GoogleMobileAds.Api {
    /// <summary>
    /// Specifies where a banner advertisement is placed on the screen.
    /// </summary>
    public enum AdPosition {
        /// <summary>
        /// Explicit values keep the numbering fixed even if members are reordered.
        /// </summary>
        Top = 0,
        Bottom = 1,
        TopLeft = 2,
        TopRight = 3,
        BottomLeft = 4,
        BottomRight = 5
    }
}
