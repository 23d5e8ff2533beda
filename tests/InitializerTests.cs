/*
 * Defines Loader, a MonoBehaviour that implements IInitializingBehaviour. Its AwakeEx logs its
 * name, waits framesToLoad frames and can throw. The tests use it to check how Initializer handles
 * a behaviour: disabled while AwakeEx runs, then enabled when it finishes. They also check that
 * nested Initializer locks defer both initialization and ActivateOnUnlock activations until the
 * outermost lock is released, and that a throwing AwakeEx leaves the behaviour disabled in the
 * Error state. The shared static log records the order in which AwakeEx starts, and each test
 * clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using TordeRel.Coroutines.CustomCoroutines;
using UnityEngine;
using Xunit;

namespace TordeRelTests
{
    /// <summary>
    /// A game's behaviour, as the game would write it.
    /// </summary>
    public class Loader : MonoBehaviour, IInitializingBehaviour
    {
        /// <summary>
        /// Static, so it is shared across instances. The constructor clears it before every test.
        /// </summary>
        public static readonly List<string> log = new List<string>();
        public int framesToLoad;
        public bool fail;
        YieldState state;
        Action<IYield> whenFinished;

        public YieldState State { get { return state; } }
        public bool IsEnabled { get { return enabled; } set { enabled = value; } }
        public bool IsEnabledInHierarchy { get { return enabled && gameObject.activeSelf; } }
        public CoroutineEx CoroutineAwakeEx { get; set; }

        /// <summary>
        /// Enabling and disabling are reported to Initializer, which is how a newly enabled Loader
        /// gets initialized.
        /// </summary>
        void OnEnable() { Initializer.NotifyEnabled(this); }
        void OnDisable() { Initializer.NotifyDisabled(this); }
        public void OnEnableEx() { }
        public void OnDisableEx() { }

        /// <summary>
        /// Runs for framesToLoad frames after logging. With 0 it finishes without yielding, which
        /// is why a fresh Loader is already Done.
        /// </summary>
        public IEnumerator AwakeEx()
        {
            log.Add(name);
            for (int i = 0; i < framesToLoad; i++)
                yield return null;
            if (fail)
                throw new InvalidOperationException("loading " + name + " failed");
        }

        /// <summary>
        /// Callbacks accumulate until the next Done or Error state.
        /// </summary>
        public void WhenFinished(Action<IYield> action) { whenFinished += action; }

        public void SetState(YieldState state, bool sendStateYield)
        {
            this.state = state;
            if (sendStateYield)
                SendStateYield();
        }

        /// <summary>
        /// Fires only in Done or Error. whenFinished is cleared before the call, so each callback
        /// runs once, and callbacks added during the call wait for the next finish.
        /// </summary>
        public void SendStateYield()
        {
            if (state != YieldState.Done && state != YieldState.Error)
                return;
            Action<IYield> action = whenFinished;
            whenFinished = null;
            if (action != null)
                action(this);
        }
    }

    public class InitializerTests : IDisposable
    {
        public InitializerTests()
        {
            EngineLoop.Reset();
            Loader.log.Clear();
        }

        public void Dispose()
        {
            EngineLoop.Reset();
        }

        [Fact]
        public void AwakeExRunsWhileDisabledThenTheBehaviourIsDoneAndEnabled()
        {
            Loader loader = new GameObject("Loader").AddComponent<Loader>();
            // Zero frames to load, so initialization completes inside AddComponent.
            Assert.Equal(YieldState.Done, loader.State);
            Assert.True(loader.enabled);
            Assert.True(loader.IsInitialized());
            // Loading a level must leave the Initializer instance in place.
            Application.LoadLevel("Next");
            Assert.True(Initializer.Instance != null);

            List<IYield> finished = new List<IYield>();
            GameObject slowObject = new GameObject("Slow");
            // The object is inactive when the component is added, so OnEnable, and with it
            // initialization, only happens at SetActive(true).
            slowObject.SetActive(false);
            Loader slow = slowObject.AddComponent<Loader>();
            slow.framesToLoad = 3;
            slow.WhenInitialized(finished.Add);
            slowObject.SetActive(true);
            Assert.Equal(YieldState.Yielding, slow.State);
            // The behaviour stays disabled while AwakeEx is still yielding.
            Assert.False(slow.enabled);
            Assert.False(slow.IsInitialized());

            Assert.True(EngineLoop.RunFramesUntil(() => finished.Count == 1, 2));
            Assert.Same(slow, finished[0]);
            Assert.True(slow.enabled);
            Assert.True(slow.IsInitialized());
        }

        [Fact]
        public void LockDefersInitializationsThenActivationsAndSkipsDestroyedObjects()
        {
            GameObject deferred = new GameObject("Deferred");
            GameObject activated = new GameObject("Activated");
            GameObject destroyed = new GameObject("Destroyed");
            activated.SetActive(false);
            destroyed.SetActive(false);
            activated.AddComponent<Loader>();

            Loader loader;
            using (Initializer.Lock())
            {
                using (Initializer.Lock())
                {
                    loader = deferred.AddComponent<Loader>();
                    Initializer.ActivateOnUnlock(activated);
                    Initializer.ActivateOnUnlock(destroyed);
                    UnityEngine.Object.Destroy(destroyed);
                }
                // Releasing only the inner lock runs nothing: the outer lock still holds, so the
                // deferred work waits.
                Assert.True(Initializer.IsInitializing);
                Assert.Equal(YieldState.Yielding, loader.State);
                Assert.False(loader.enabled);
                Assert.False(activated.activeSelf);
                Assert.Empty(Loader.log);
            }

            Assert.False(Initializer.IsInitializing);
            // After the outer lock is released, initializations run before activations. "Deferred"
            // was added first, and then "Activated" initializes as it is switched on.
            Assert.Equal(new[] { "Deferred", "Activated" }, Loader.log);
            Assert.True(loader.IsInitialized());
            Assert.True(activated.activeSelf);
            // The destroyed object is skipped, so it is never activated.
            Assert.False(destroyed.activeSelf);

            // With no lock held, Unlock throws and the initializing flag stays false.
            Assert.Throws<InvalidOperationException>(() => Initializer.Unlock());
            Assert.False(Initializer.IsInitializing);
        }

        [Fact]
        public void AwakeExThatThrowsLeavesTheBehaviourDisabledInError()
        {
            GameObject gameObject = new GameObject("Broken");
            gameObject.SetActive(false);
            Loader loader = gameObject.AddComponent<Loader>();
            loader.framesToLoad = 1;
            loader.fail = true;
            List<IYield> finished = new List<IYield>();
            loader.WhenInitialized(finished.Add);
            gameObject.SetActive(true);

            // The WhenInitialized callback still fires when AwakeEx throws.
            Assert.True(EngineLoop.RunFramesUntil(() => finished.Count == 1, 2));
            Assert.Equal(YieldState.Error, loader.State);
            Assert.False(loader.enabled);
            Assert.False(loader.IsInitialized());
        }
    }
}
