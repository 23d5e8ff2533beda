using System.Collections;
using UnityEngine;

namespace TordeRel.CloudStorage
{
    /// <summary>
    /// The cloud that the sync operations use, and the behaviour that runs their waits.
    /// </summary>
    public class CloudContext
    {
        public readonly ICloud cloud;
        public readonly CloudTasks tasks;

        public CloudContext(ICloud cloud, CloudTasks tasks)
        {
            this.cloud = cloud;
            this.tasks = tasks;
        }
    }

    public class CloudTasks : MonoBehaviour
    {
        /// <summary>
        /// Returns a coroutine that ends once the action has completed.
        /// </summary>
        public Coroutine WaitUntilCompleted(IAsyncAction action)
        {
            return StartCoroutine(WaitUntilCompletedRoutine(action));
        }

        private IEnumerator WaitUntilCompletedRoutine(IAsyncAction action)
        {
            while (!action.Completed)
            {
                yield return null;
            }
        }
    }
}
