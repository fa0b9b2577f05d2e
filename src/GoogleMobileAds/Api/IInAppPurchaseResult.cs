namespace GoogleMobileAds.Api
{
    /// <summary>
    /// An interface for finishing an in-app purchase.
    /// </summary>
    public interface IInAppPurchaseResult
    {
        /// <summary>
        /// Gets a value indicating the product ID.
        /// Used to identify an in-app purchase advertisement.
        /// </summary>
        string ProductId
        {
            // This is read-only. The result reports which product was bought but cannot change it.
            get;
        }

        /// <summary>
        /// Finishes the in-app purchase.
        /// This method should be called only after the purchase attempt has fully concluded.
        /// </summary>
        void FinishPurchase();
    }
}
