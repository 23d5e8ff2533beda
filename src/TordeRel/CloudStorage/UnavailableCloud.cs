/*
 * Implements ICloud for when no cloud storage is available. It reports the file system as
 * unavailable and without per-file change detection, and it drops every event subscription, so
 * neither event is ever raised. Initialize finishes without waiting and paths come back unchanged.
 * Every file operation throws InvalidOperationException, so callers must check
 * FileSystemIsAvailable before using one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TordeRel.CloudStorage
{
    public class UnavailableCloud : ICloud
    {
        public UnavailableCloud() { }
        public event Action<List<CloudChange>> FileSystemChanged
        {
            // Handlers are discarded, so removing a handler that was never stored does nothing.
            add { }
            remove { }
        }

        public event Action<bool> FileSystemAvailabilityChanged
        {
            add { }
            remove { }
        }

        bool ICloud.FileSystemIsAvailable
        {
            get { return false; }
        }

        bool ICloud.canDetectChangesPerFile
        {
            get { return false; }
        }

        IEnumerator ICloud.Initialize()
        {
            yield break;
        }

        string ICloud.GetUserSpecificPath(string relativeOrAbsolutePath)
        {
            return relativeOrAbsolutePath;
        }

        IAsyncAction ICloud.WriteAllBytes(string relativePath, byte[] bytes)
        {
            // Throws before any work, whatever the path and bytes.
            throw new InvalidOperationException();
        }

        IAsyncFunction<byte[]> ICloud.ReadAllBytes(string relativePath)
        {
            throw new InvalidOperationException();
        }

        IAsyncAction ICloud.Delete(string relativePath)
        {
            throw new InvalidOperationException();
        }

        IAsyncFunction<bool> ICloud.Exists(string relativePath)
        {
            throw new InvalidOperationException();
        }

        IAsyncFunction<bool> ICloud.HasConflict(string relativePath)
        {
            throw new InvalidOperationException();
        }

        IAsyncAction ICloud.ResolveConflictToNewestVersion(string relativePath)
        {
            throw new InvalidOperationException();
        }

        IAsyncFunction<string[]> ICloud.GetAllFiles()
        {
            throw new InvalidOperationException();
        }
    }
}
