/*
 * Runs each IInitializingBehaviour's AwakeEx coroutine and keeps the behaviour disabled until it
 * ends; it is then marked Done and enabled, or marked Error. All state is static. The first
 * NotifyEnabled creates a persistent Initializer GameObject, and later calls route each behaviour
 * by its state. While Lock has been called more often than Unlock, new initializations and
 * GameObject activations are queued. The Unlock that brings the count back to zero runs the queued
 * initializations first, then the activations.
 */
using System;
using System.Collections.Generic;
using TordeRel.Coroutines.CustomCoroutines;
using UnityEngine;

namespace TordeRel
{
    public class Initializer : MonoBehaviour
    {
        /// <summary>
        /// Set only when NotifyEnabled creates the GameObject, and cleared in OnDestroy; it is
        /// passed to every AwakeEx coroutine.
        /// </summary>
        private static Initializer instance;
        public static Initializer Instance { get { return instance; } }

        private static bool hasInstance = false;


        /// <summary>
        /// Nesting depth of Lock calls; initialization is deferred while it is above zero.
        /// </summary>
        private static int lockCount = 0;
        public static bool IsInitializing { get { return lockCount > 0; } }


        // Pool the list instances to reuse them.
        private static Stack<List<GameObject>> activateAfterUnlockBuffer = 
            new Stack<List<GameObject>>(128);

        /// <summary>
        /// Current queue of GameObjects to activate. Unlock swaps it for a pooled list before
        /// processing it.
        /// </summary>
        private static List<GameObject> activateAfterUnlock = new List<GameObject>(10);

        /// <summary>
        /// Holds emptied lists so that each Unlock reuses one instead of allocating.
        /// </summary>
        private static Stack<List<IInitializingBehaviour>> initializeAfterUnlockBuffer =
            new Stack<List<IInitializingBehaviour>>(128);

        private static List<IInitializingBehaviour> initializeAfterUnlock =
            new List<IInitializingBehaviour>(10);


        /// <summary>
        /// Initializes the Behaviour. This can't be done when the Behaviour itself isn't loaded!
        /// </summary>
        /// <seealso cref="TordeRel.IInitializingBehaviour"/>
        public static void StartInitialization(IInitializingBehaviour initializingBehaviour)
        {
            // Null input is ignored rather than thrown.
            if (initializingBehaviour == null)
            {
                return;
            }

            // Only a behaviour that has never started is initialized, so repeated calls do
            // nothing.
            if (initializingBehaviour.State == YieldState.None)
            {
                initializingBehaviour.SetState(YieldState.Yielding, true);
                initializingBehaviour.IsEnabled = false;
                // Unlocked means the coroutine starts now; otherwise it is queued for the Unlock
                // that reaches zero.
                if (lockCount <= 0)
                {
                    _Initialize(initializingBehaviour);
                }
                else
                {
                    initializeAfterUnlock.Add(initializingBehaviour);
                }
            }
        }

        #region Unity Lifecycle

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
                hasInstance = false;
            }
        }

        #endregion

        #region Internal Methods

        public static void NotifyEnabled(IInitializingBehaviour initializingBehaviour)
        {
            // Lazy creation: the first call builds the Initializer, survives scene loads, then
            // re-enters with hasInstance set so the switch below handles the behaviour.
            if (!hasInstance)
            {
                GameObject initializerGameObject = new GameObject(
                    GameObjectHelper.GetInstanceName("Initializer"));
                instance = initializerGameObject.AddComponent<Initializer>();
                hasInstance = true;
                DontDestroyOnLoad(initializerGameObject);

                NotifyEnabled(initializingBehaviour);
            }
            else
            {
                switch (initializingBehaviour.State)
                {
                    case YieldState.Done:
                        // A finished behaviour gets OnEnableEx only if it isn't already enabled in
                        // the hierarchy, which avoids a second enable.
                        if (!initializingBehaviour.IsEnabledInHierarchy)
                        {
                            initializingBehaviour.OnEnableEx();
                        }
                        break;

                    case YieldState.None:
                        StartInitialization(initializingBehaviour);
                        break;

                    // Still initializing or failed: the behaviour is forced back to disabled until
                    // FinishInitialize enables it.
                    case YieldState.Yielding:
                        initializingBehaviour.IsEnabled = false;
                        break;

                    default:
                        initializingBehaviour.IsEnabled = false;
                        break;
                }
            }
        }

        public static void NotifyDisabled(IInitializingBehaviour initializingBehaviour)
        {
            // Calls OnDisableEx only when the behaviour counts as enabled, pairing it with the
            // OnEnableEx above.
            if (initializingBehaviour.IsEnabledInHierarchy)
            {
                initializingBehaviour.OnDisableEx();
            }
        }

        /// <summary>
        /// Meant for a using block: disposing the returned struct calls Unlock once.
        /// </summary>
        public static UnlockOnDispose Lock()
        {
            ++lockCount;
            return new UnlockOnDispose();
        }
        public static void Unlock()
        {
            --lockCount;
            // An unmatched Unlock resets the count to zero before throwing, so later Lock/Unlock
            // pairs still balance.
            if (lockCount < 0)
            {
                lockCount = 0;
                throw new InvalidOperationException("Tried to unlock initialization, but it wasn't locked.");
            }
            else if (lockCount == 0)
            {
                try
                {
                    if (TordeRelSettings.DetailedProfiling)
                    {
                    }

                    // Fresh lists are swapped in before the loops run, so anything queued
                    // meanwhile, for example after a nested Lock, goes into the new list and not
                    // the one being iterated.
                    List<IInitializingBehaviour> deferredInitializeList = initializeAfterUnlock;
                    if (initializeAfterUnlockBuffer.Count > 0)
                    {
                        initializeAfterUnlock = initializeAfterUnlockBuffer.Pop();
                    }
                    else
                    {
                        initializeAfterUnlock = new List<IInitializingBehaviour>(10);
                    }

                    List<GameObject> deferredActivateList = activateAfterUnlock;
                    if (activateAfterUnlockBuffer.Count > 0)
                    {
                        activateAfterUnlock = activateAfterUnlockBuffer.Pop();
                    }
                    else
                    {
                        activateAfterUnlock = new List<GameObject>(10);
                    }

                    // Deferred initializations start before any deferred GameObject is activated.
                    for (int i = 0; i < deferredInitializeList.Count; i++)
                    {
                        _Initialize(deferredInitializeList[i]);
                    }
                    deferredInitializeList.Clear();
                    initializeAfterUnlockBuffer.Push(deferredInitializeList);

                    for (int i = 0; i < deferredActivateList.Count; i++)
                    {
                        GameObject gameObject = deferredActivateList[i];
                        // Unity's null check also skips GameObjects destroyed since they were
                        // queued.
                        if (gameObject != null)
                        {
                            gameObject.SetActive(true);
                        }
                    }
                    deferredActivateList.Clear();
                    activateAfterUnlockBuffer.Push(deferredActivateList);
                }
                finally
                {
                    if (TordeRelSettings.DetailedProfiling)
                    {
                    }
                }
            }
        }
        public static void ActivateOnUnlock(GameObject gameObject)
        {
            // When unlocked, an already active GameObject is left alone; while locked the same
            // object may be queued twice, which only repeats SetActive(true).
            if (lockCount <= 0)
            {
                if (!gameObject.activeSelf)
                    gameObject.SetActive(true);
            }
            else
            {
                activateAfterUnlock.Add(gameObject);
            }
        }

        private static void _Initialize(IInitializingBehaviour initializingBehaviour)
        {
            // The behaviour is passed as its MonoBehaviour so that FinishInitialize can read it
            // back from coroutine.Behaviour.
            initializingBehaviour.CoroutineAwakeEx = CoroutineEx.Start(
                    initializingBehaviour as MonoBehaviour, 
                    initializingBehaviour.AwakeEx(), 
                    instance);
            
            initializingBehaviour.CoroutineAwakeEx.WhenFinished(delegate_FinishInitialize);
        }

        /// <summary>
        /// One cached delegate is reused for every coroutine instead of a new one per call.
        /// </summary>
        private static readonly Action<CoroutineEx> delegate_FinishInitialize = FinishInitialize;
        private static void FinishInitialize(CoroutineEx coroutine)
        {
            // The cast holds because _Initialize started the coroutine with the behaviour itself.
            var behaviour = (IInitializingBehaviour)coroutine.Behaviour;
            behaviour.CoroutineAwakeEx = null;

            // Any end other than Done, such as an error, leaves the behaviour disabled in the
            // Error state.
            if (coroutine.State == YieldState.Done)
            {
                behaviour.SetState(YieldState.Done, false);
                behaviour.IsEnabled = true;
                behaviour.SendStateYield();
            }
            else
            {
                behaviour.SetState(YieldState.Error, true);
            }
        }

        #endregion
    }

    /// <summary>
    /// The flag lives in the struct value, so it stops a second Dispose on the same variable from
    /// unlocking twice.
    /// </summary>
    public struct UnlockOnDispose : IDisposable
    {
        private Boolean _isDisposed;
        public void Dispose()
        {
            if (!_isDisposed)
            {
                _isDisposed = true;
                Initializer.Unlock();
            }
        }
    }
}
