using System;
using System.Collections;
using UnityEngine;

namespace TordeRel.Coroutines.CustomCoroutines
{
    /// <summary>
    /// A coroutine that knows how it ended: Done, or Error when the routine threw.
    /// </summary>
    public class CoroutineEx
    {
        public MonoBehaviour Behaviour { get; private set; }
        public YieldState State { get; private set; }

        private Action<CoroutineEx> whenFinished;

        /// <summary>
        /// Runs routine on runner, or on behaviour when runner is null. A routine that never
        /// yields has finished when this returns.
        /// </summary>
        public static CoroutineEx Start(MonoBehaviour behaviour, IEnumerator routine, MonoBehaviour runner)
        {
            CoroutineEx coroutine = new CoroutineEx();
            coroutine.Behaviour = behaviour;
            coroutine.State = YieldState.Yielding;
            (runner != null ? runner : behaviour).StartCoroutine(coroutine.Run(routine));
            return coroutine;
        }

        /// <summary>
        /// Calls action once the coroutine has finished, at once when it already has.
        /// </summary>
        public void WhenFinished(Action<CoroutineEx> action)
        {
            if (State == YieldState.Done || State == YieldState.Error)
                action(this);
            else
                whenFinished += action;
        }

        private IEnumerator Run(IEnumerator routine)
        {
            while (true)
            {
                try
                {
                    if (!routine.MoveNext())
                        break;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    Finish(YieldState.Error);
                    yield break;
                }
                yield return routine.Current;
            }
            Finish(YieldState.Done);
        }

        private void Finish(YieldState state)
        {
            State = state;
            Action<CoroutineEx> action = whenFinished;
            whenFinished = null;
            if (action != null)
                action(this);
        }
    }
}
