/*
 * Unity coroutines that copy files between cloud storage and the local persistent data folder, or
 * delete them from the cloud. Each per-file coroutine sets its StructReference<bool> flag in a
 * finally block, so the flag turns true whether the operation succeeds, fails or throws. WaitAll
 * starts one such coroutine per file on the given MonoBehaviour, then polls the flags once per
 * frame until every one is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using TordeRel.WrappedSystemIO;
using UnityEngine;

namespace TordeRel.CloudStorage {
  internal static class CloudSyncOperations {
    [SuppressMessage("ReSharper", "IteratorNeverReturns")]
    internal static IEnumerator WaitAll(
        MonoBehaviour monoBehaviour, List<string> files,
        System.Func<string, StructReference<bool>, IEnumerator> action) {
      // With an empty list no coroutine starts and the enumerator ends at once.
      if (files.Count > 0) {
        var finishedList = new List<StructReference<bool>>(files.Count);
        foreach (var file in files) {
          var finished = new StructReference<bool>();
          monoBehaviour.StartCoroutine(action(file, finished));
          finishedList.Add(finished);
        }

        // Ends only when all flags are true, so a coroutine that never sets its flag keeps this
        // loop running.
        while (true) {
          var count = finishedList.Count(i => !i.value);
          if (count == 0) {
            yield break;
          }
          yield return null;
        }
      }
    }

    internal static IEnumerator CopyToLocal(
        CloudContext context, string persistentDataPath,
        string cloudFile, StructReference<bool> isFinished) {
      try {
        var readAllBytes = context.cloud.ReadAllBytes(cloudFile);
        yield return context.tasks.WaitUntilCompleted(readAllBytes);

        if (readAllBytes.Succeeded) {
          OnCopyToLocalReadSucceeded(readAllBytes, persistentDataPath, cloudFile);
        } else {
          Debug.LogError("CloudStorage: Failed to copy " + StringHelper.Quoted(cloudFile)
              + " to local, reason: " + readAllBytes.Error);
        }
      } finally {
        isFinished.value = true;
      }
    }

    private static void OnCopyToLocalReadSucceeded(
        IAsyncFunction<byte[]> readAllBytes, string persistentDataPath, string cloudFile) {
      var data = readAllBytes.Result;
      var path = persistentDataPath + "/" + cloudFile;
      var fileInfo = new FileInfo(path);
      // Rejects cloud names whose resolved path leaves the local folder, for example one
      // containing "../".
      if (!IsInsideFolder(persistentDataPath, fileInfo.FullName)) {
        Debug.LogError("CloudStorage: Failed to copy " + StringHelper.Quoted(cloudFile)
            + " to local, reason: path is outside of the local data folder");
        return;
      }
      // Creates any missing parent folders before writing.
      fileInfo.Directory.Create();
      WrappedSystemIO.File.WriteAllBytes(fileInfo.FullName, data);
    }

    private static bool IsInsideFolder(string folder, string fullPath) {
      // Compares the resolved path against the folder's full path with a trailing separator. For
      // folder "/data" the root is "/data/", so "/data/save" passes, while "/data2/save" and
      // "/etc/x" fail; the comparison is ordinal and therefore case-sensitive.
      var root = System.IO.Path.GetFullPath(folder + "/");
      if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())
          && !root.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString())) {
        root += System.IO.Path.DirectorySeparatorChar;
      }
      return fullPath.StartsWith(root, System.StringComparison.Ordinal);
    }

    internal static IEnumerator CopyToCloud(
        CloudContext context, string persistentDataPath,
        string localFile, StructReference<bool> isFinished) {
      try {
        byte[] data;

        var path = persistentDataPath + "/" + localFile;
        // A read exception propagates out of the coroutine, but the finally block still marks it
        // finished.
        data = WrappedSystemIO.File.ReadAllBytes(path);

        var writeAllBytes = context.cloud.WriteAllBytes(localFile, data);
        yield return context.tasks.WaitUntilCompleted(writeAllBytes);
        if (writeAllBytes.Failed) {
          Debug.LogError("CloudStorage: Failed to copy " + StringHelper.Quoted(localFile) + " to cloud, reason: " +
                         writeAllBytes.Error);
        }
      } finally {
        isFinished.value = true;
      }
    }

    internal static IEnumerator DeleteFromCloud(
        CloudContext context, string cloudFile, StructReference<bool> isFinished) {
      try {
        var delete = context.cloud.Delete(cloudFile);
        yield return context.tasks.WaitUntilCompleted(delete);
        if (delete.Failed) {
          Debug.LogError("CloudStorage: Failed to delete " + StringHelper.Quoted(cloudFile) +
                         " from cloud, reason: " + delete.Error);
        }
      } finally {
        isFinished.value = true;
      }
    }
  }
}
