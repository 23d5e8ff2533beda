using System;

namespace TordeRel.Coroutines.CustomCoroutines
{
    /// <summary>
    /// Something that runs over several frames and ends Done or in Error.
    /// </summary>
    public interface IYield
    {
        YieldState State { get; }

        void WhenFinished(Action<IYield> action);
    }
}
