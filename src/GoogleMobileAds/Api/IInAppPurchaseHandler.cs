namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Implemented by users to dictate how in-app purchase advertisements are handled.
    /// </summary>
    public interface IInAppPurchaseHandler
    {
        /// <summary>
        /// Called immediately after a purchase has been completed.
        /// </summary>
        /// <param name="result">
        /// A token that, when consumed by the API, finishes the purchase.
        /// </param>
        void OnInAppPurchaseFinished(IInAppPurchaseResult result);

        /// <summary>
        /// Called to determine the validity of an in-app purchase advertisement.
        /// </summary>
        /// <param name="sku">The product ID of the item to be retrieved.</param>
        /// <returns>
        /// <c>true</c> if the in-app purchase is valid; <c>false</c>otherwise.
        /// </returns>
        bool IsValidPurchase(string sku);

        /// <summary>
        /// Android developer's public key used for verifying signatures of received purchase.
        /// </summary>
        string AndroidPublicKey { get; }
    }
}
