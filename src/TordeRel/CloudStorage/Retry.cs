/*
 * Runs an async operation up to the given number of attempts and stops at the first success. It
 * waits one frame at a time for each attempt to complete, then passes the last action to onSuccess
 * or onFailure.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TordeRel.CloudStorage {
  public static class Retry {
    public static IEnumerator Execute<A>(
        Func<A> operation,
        Action<A> onSuccess,
        Action<A> onFailure,
        int attempts) where A : class, IAsyncAction {
      // Because this is an iterator, the exception is thrown when the enumerator is first
      // advanced, not when Execute is called.
      if (attempts <= 0) {
        throw new ArgumentException("attempts");
      }

      var succeeded = false;
      A action = null;
      for (var i = 0; i < attempts; i++) {
        action = operation();
        while (!action.Completed) {
          yield return null;
        }
        if (action.Succeeded) {
          succeeded = true;
          break;
        }
        if (1 + i < attempts) {
          Debug.LogWarning("CloudStorage: An operation failed, retrying.");
        }
      }

      if (succeeded) {
        onSuccess(action);
      } else {
        onFailure(action);
      }
    }
  }
}
