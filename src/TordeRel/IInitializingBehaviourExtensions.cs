/*
 * Helpers for IInitializingBehaviour. WhenInitialized forwards a callback to WhenFinished, and
 * IsInitialized is true only when State is YieldState.Done; null counts as not initialized.
 */
using System;
using TordeRel.Coroutines.CustomCoroutines;

namespace TordeRel
{
    public static class IInitializingBehaviourExtensions
    {
        public static void WhenInitialized(this IInitializingBehaviour behaviour, Action<IYield> action)
        {
            behaviour.WhenFinished(action);
        }

        public static bool IsInitialized(this IInitializingBehaviour behaviour)
        {
            if (behaviour == null)
                return false;

            return behaviour.State == YieldState.Done;
        }
    }
}
