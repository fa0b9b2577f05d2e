using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// In-app purchase event listener.
    /// </summary>
    internal interface IInAppPurchaseListener
    {
        /// <summary>
        /// Finishes an in-app purchase.
        /// Calls the user-implemented OnInAppPurchaseFinished method.
        /// </summary>
        /// <param name="result">A token that, when consumed, finishes the purchase.</param>
        void FireOnInAppPurchaseFinished(IInAppPurchaseResult result);

        /// <summary>
        /// Determines whether an in-app purchase is valid.
        /// </summary>
        /// <param name="sku">The product ID of the item to be retrieved.</param>
        /// <returns>True if the in-app purchase is valid, false otherwise.</returns>
        bool FireIsValidPurchase(string sku);
    }
}
