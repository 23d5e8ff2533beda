// Stand-in for the Unity engine's frame loop: the host's part (a test, the example) runs the frames that Unity would.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<Component> notStarted = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<float, Action>> invokes = new List<KeyValuePair<float, Action>>();
        private static List<Action> posted = new List<Action>();

        /// <summary>
        /// Plugin stand-ins answer through this, on the next frame, as a device's answer would arrive.
        /// </summary>
        internal static void Post(Action callback)
        {
            posted.Add(callback);
        }

        /// <summary>
        /// One frame: Start for new enabled components, due Invokes, one step of each running
        /// coroutine, then the callbacks posted before this frame.
        /// </summary>
        public static void RunFrame()
        {
            foreach (Component component in notStarted.ToArray())
            {
                if (component.destroyed)
                {
                    notStarted.Remove(component);
                }
                else if (component.isEnabled && component.gameObject.activeSelf)
                {
                    notStarted.Remove(component);
                    component.Send("Start");
                }
            }

            float now = Time.realtimeSinceStartup;
            foreach (KeyValuePair<float, Action> invoke in invokes.ToArray())
            {
                if (invoke.Key <= now)
                {
                    invokes.Remove(invoke);
                    invoke.Value();
                }
            }

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                coroutine.Step();
            }
            coroutines.RemoveAll(c => c.done);

            List<Action> due = posted;
            posted = new List<Action>();
            foreach (Action callback in due)
            {
                callback();
            }
        }

        /// <summary>
        /// Runs frames until the condition holds or the given real time has passed; returns the condition.
        /// </summary>
        public static bool RunFramesUntil(Func<bool> condition, float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds;
            while (!condition() && Time.realtimeSinceStartup < end)
            {
                RunFrame();
                Thread.Sleep(1);
            }
            return condition();
        }

        /// <summary>
        /// Quits the game: destroys every object, kept ones too, and drops what was pending.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in GameObject.all.ToArray())
            {
                Object.Destroy(gameObject);
            }
            notStarted.Clear();
            coroutines.Clear();
            invokes.Clear();
            posted.Clear();
        }
    }
}
