using System;
using System.Collections;
using System.Collections.Generic;

namespace TordeRel.CloudStorage
{
    /// <summary>
    /// A cloud file system. Paths are relative to the user's cloud folder.
    /// </summary>
    public interface ICloud
    {
        event Action<List<CloudChange>> FileSystemChanged;
        event Action<bool> FileSystemAvailabilityChanged;

        bool FileSystemIsAvailable { get; }
        /// <summary>
        /// Whether FileSystemChanged names each changed file.
        /// </summary>
        bool canDetectChangesPerFile { get; }

        IEnumerator Initialize();
        string GetUserSpecificPath(string relativeOrAbsolutePath);

        IAsyncAction WriteAllBytes(string relativePath, byte[] bytes);
        IAsyncFunction<byte[]> ReadAllBytes(string relativePath);
        IAsyncAction Delete(string relativePath);
        IAsyncFunction<bool> Exists(string relativePath);
        IAsyncFunction<bool> HasConflict(string relativePath);
        IAsyncAction ResolveConflictToNewestVersion(string relativePath);
        IAsyncFunction<string[]> GetAllFiles();
    }
}
