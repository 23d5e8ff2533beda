using System.Collections;
using TordeRel.Coroutines.CustomCoroutines;

namespace TordeRel
{
    /// <summary>
    /// A behaviour that the Initializer starts: its AwakeEx runs as a coroutine while it is
    /// disabled, and it is enabled once that has ended. The game's behaviours implement this.
    /// </summary>
    /// <seealso cref="TordeRel.Initializer"/>
    public interface IInitializingBehaviour : IYield
    {
        /// <summary>
        /// Sets the state; with sendStateYield the state is sent on at once through SendStateYield.
        /// </summary>
        void SetState(YieldState state, bool sendStateYield);

        bool IsEnabled { get; set; }
        bool IsEnabledInHierarchy { get; }

        void OnEnableEx();
        void OnDisableEx();

        IEnumerator AwakeEx();
        CoroutineEx CoroutineAwakeEx { get; set; }

        /// <summary>
        /// Calls the actions registered through WhenFinished, once, when the state is Done or Error.
        /// </summary>
        void SendStateYield();
    }
}
