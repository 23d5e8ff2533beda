using System;

namespace TordeRel.AdProvider
{
    /// <summary>
    /// The events that ad provider implementations raise for the game.
    /// </summary>
    public static class AdProvider
    {
        /// <summary>
        /// Raised when a rewarded video has earned the player a reward.
        /// </summary>
        public static Action<PlayerReward> _OnRewardPlayerEvent;
        /// <summary>
        /// Raised when no ad could be shown at the location.
        /// </summary>
        public static Action<IAdProviderImplementation, AdLocation> _OnInterstitialNotAvailableEvent;

        public class InAppPurchase
        {
        }

        public enum InAppPurchaseState
        {
        }
    }
}
