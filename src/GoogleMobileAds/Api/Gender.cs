namespace GoogleMobileAds.Api {
    /// <summary>
    /// Specifies the gender of an advertisement recipient.
    /// </summary>
    public enum Gender {
        /// <summary>
        /// An unknown gender.
        /// </summary>
        Unknown,

        /// <summary>
        /// A male gender.
        /// </summary>
        Male,

        /// <summary>
        /// A female gender.
        /// </summary>
        Female
    }
}
