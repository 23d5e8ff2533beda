/*
 * Adapts Prime31's iCloud plugin to the ICloud interface. Writes, deletes and conflict resolution
 * call the plugin directly and return an action that is already complete and successful. Exists
 * and HasConflict call the plugin at once and wrap the value. Reads and file listings run as
 * coroutines on the Prime31ICloud singleton and poll each frame until pending downloads finish or
 * 30 seconds pass, so callers poll Completed before reading Succeeded, Result and Error.
 * Initialize must run before plugin events reach FileSystemChanged and
 * FileSystemAvailabilityChanged; OnDestroy unsubscribes.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Prime31;


namespace TordeRel.CloudStorage
{
	/// <summary>
	/// The iCloud container through Prime31's iCloud plugin. The container is the user's own, so
	/// paths stay as they are, and each file that another device changed is reported.
	/// </summary>
	public class Prime31ICloud : SingletonMonoBehaviour<Prime31ICloud>, ICloud
	{
		public event Action<List<CloudChange>> FileSystemChanged;
		public event Action<bool> FileSystemAvailabilityChanged;
		
		bool ICloud.FileSystemIsAvailable
		{
			get { return iCloud.isAvailable; }
		}
		
		bool ICloud.canDetectChangesPerFile
		{
			get { return true; }
		}
		
		IEnumerator ICloud.Initialize()
		{
			// Subscribes and finishes on its first step, without waiting for availability.
			iCloud.availabilityChangedEvent += OnAvailabilityChanged;
			iCloud.filesChangedEvent += OnFilesChanged;
			yield break;
		}
		
		protected override void OnDestroy()
		{
			iCloud.availabilityChangedEvent -= OnAvailabilityChanged;
			iCloud.filesChangedEvent -= OnFilesChanged;
			base.OnDestroy();
		}
		
		private void OnAvailabilityChanged(bool isAvailable)
		{
			if (FileSystemAvailabilityChanged != null)
				FileSystemAvailabilityChanged(isAvailable);
		}
		
		private void OnFilesChanged(List<string> files)
		{
			if (FileSystemChanged != null)
				FileSystemChanged(files.ConvertAll(file => new CloudChange(file)));
		}
		
		string ICloud.GetUserSpecificPath(string relativeOrAbsolutePath)
		{
			return relativeOrAbsolutePath;
		}
		
		IAsyncAction ICloud.WriteAllBytes(string relativePath, byte[] bytes)
		{
			iCloud.writeAllBytes(relativePath, bytes);
			// The returned action reports success whatever the plugin did, since no result is read
			// back.
			return new Prime31ICloudNoOpAsyncAction();
		}
		
		IAsyncFunction<byte[]> ICloud.ReadAllBytes(string relativePath)
		{
			return new Prime31ICloudAsyncRead(this, relativePath);
		}
		
		IAsyncAction ICloud.Delete(string relativePath)
		{
			iCloud.deleteFile(relativePath);
			return new Prime31ICloudNoOpAsyncAction();
		}
		
		IAsyncFunction<bool> ICloud.Exists(string relativePath)
		{
			// fileExists is evaluated now, so the result reflects the moment of this call.
			return new Prime31ICloudAsyncFunction<bool>(iCloud.fileExists(relativePath));
		}
		
		IAsyncFunction<bool> ICloud.HasConflict(string relativePath)
		{
			return new Prime31ICloudAsyncFunction<bool>(iCloud.hasConflict(relativePath));
		}
		
		IAsyncAction ICloud.ResolveConflictToNewestVersion(string relativePath)
		{
			iCloud.resolveConflictToNewestVersion(relativePath);
			return new Prime31ICloudNoOpAsyncAction();
		}
		
		IAsyncFunction<string[]> ICloud.GetAllFiles()
		{
			return new Prime31ICloudAsyncGetAllFilesFunction(this);
		}
	}
	
	/// <summary>
	/// Wraps a value that is already known, so it is complete and successful from construction.
	/// </summary>
	public class Prime31ICloudAsyncFunction<T> : IAsyncFunction<T>, IAsyncAction
	{
		private T value;
		
		public Prime31ICloudAsyncFunction(T value)
		{
			this.value = value;
		}
		
		T IAsyncFunction<T>.Result
		{
			get { return value; }
		}
		
		bool IAsyncAction.Completed
		{
			get { return true; }
		}
		
		bool IAsyncAction.Succeeded
		{
			get { return true; }
		}
		
		string IAsyncAction.Error
		{
			get { return null; }
		}
	}
	
	public class Prime31ICloudAsyncGetAllFilesFunction : IAsyncFunction<string[]>, IAsyncAction
	{
		private const string pendingFileExtension = ".icloud";
		
		private bool hasCompleted = false;
		private bool hasSucceeded = false;
		private static readonly char[] slashArray = new char[] { '/' };
		private static readonly TimeSpan thirtySeconds = TimeSpan.FromSeconds(30.0);
		private string[] files = null;
		
		private Prime31ICloud prime31ICloud;
		
		public Prime31ICloudAsyncGetAllFilesFunction(Prime31ICloud prime31ICloud)
		{
			this.prime31ICloud = prime31ICloud;
			// Unity runs the coroutine up to its first yield inside this constructor; with no
			// placeholder files, the listing is complete before the constructor returns.
			prime31ICloud.StartCoroutine(GetAllFiles());
		}
		
		/// <summary>
		/// A placeholder "dir/.name.icloud" stands for "dir/name", which is downloaded before the
		/// listing succeeds.
		/// </summary>
		private IEnumerator GetAllFiles()
		{
			DateTime startTime = DateTime.UtcNow;
			try
			{
				List<string> names = new List<string>();
				List<string> pending = new List<string>();
				foreach (string file in iCloud.getAllFiles())
				{
					// For "docs/.save.icloud", LastIndexOfAny gives 4, so nameStart is 5 and name
					// is ".save.icloud" (12 chars); Substring(1, 12 - 1 - 7) is "save", giving
					// pendingFile "docs/save". A path with no slash gives nameStart 0.
					int nameStart = file.LastIndexOfAny(slashArray) + 1;
					string name = file.Substring(nameStart);
					if (StringHelper.StartsWithFast(name, ".") && name.EndsWith(pendingFileExtension))
					{
						string pendingFile = file.Substring(0, nameStart)
							+ name.Substring(1, name.Length - 1 - pendingFileExtension.Length);
						iCloud.startDownloadingFile(pendingFile);
						pending.Add(pendingFile);
						// The real path, not the placeholder, is listed, so the result is the same
						// whether or not the file was already local.
						names.Add(pendingFile);
					}
					else
					{
						names.Add(file);
					}
				}
				
				// Rechecks every pending file each frame; elapsed time is measured from the start
				// of the coroutine.
				while (pending.Exists(file => !iCloud.isFileDownloaded(file)))
				{
					// On timeout the coroutine ends through finally: Completed is true, Succeeded
					// false, and both Result and Error are null.
					if (DateTime.UtcNow - startTime > thirtySeconds)
						yield break;
					yield return null;
				}
				files = names.ToArray();
				hasSucceeded = true;
			}
			finally
			{
				hasCompleted = true;
			}
		}
		
		string[] IAsyncFunction<string[]>.Result
		{
			get { return files; }
		}
		
		bool IAsyncAction.Completed
		{
			get { return hasCompleted; }
		}
		
		bool IAsyncAction.Succeeded
		{
			get { return hasSucceeded; }
		}
		
		string IAsyncAction.Error
		{
			get { return null; }
		}
	}
	
	public class Prime31ICloudAsyncRead : IAsyncFunction<byte[]>, IAsyncAction
	{
		private string filename;
		/// <summary>
		/// Limit for the download wait, measured from construction.
		/// </summary>
		private static readonly TimeSpan thirtySeconds = TimeSpan.FromSeconds(30.0);
		private byte[] bytes = null;
		private bool hasCompleted = false;
		private bool hasSucceeded = false;
		private string error;
		private DateTime startTime;
		
		public Prime31ICloudAsyncRead(Prime31ICloud prime31ICloud, string filename)
		{
			this.filename = filename;
			this.startTime = DateTime.UtcNow;
			prime31ICloud.StartCoroutine(Read());
		}

		/// <summary>
		/// Downloads a file that is only a placeholder, then reads it. Completed is set in every case.
		/// </summary>
		private IEnumerator Read()
		{
			try
			{
				// A path unknown to iCloud fails at once with Error set.
				if (!iCloud.fileExists(filename))
				{
					error = "File " + StringHelper.Quoted(filename) + " is neither downloaded nor waiting to download";
					yield break;
				}
				if (!iCloud.isFileDownloaded(filename))
				{
					// Requests the download only once; the loop below just polls.
					iCloud.startDownloadingFile(filename);
				}
				
				while (!iCloud.isFileDownloaded(filename))
				{
					if (DateTime.UtcNow - startTime > thirtySeconds)
					{
						error = "Timed out after " + thirtySeconds.TotalSeconds + " s downloading " + StringHelper.Quoted(filename);
						yield break;
					}
					yield return null;
				}
				bytes = iCloud.readAllBytes(filename);
				hasSucceeded = true;
			}
			finally
			{
				hasCompleted = true;
			}
		}
		
		byte[] IAsyncFunction<byte[]>.Result
		{
			get { return bytes; }
		}
		
		bool IAsyncAction.Completed
		{
			get { return hasCompleted; }
		}
		
		bool IAsyncAction.Succeeded
		{
			get { return hasSucceeded; }
		}
		
		string IAsyncAction.Error
		{
			get {
				return error;
			}
		}
	}
	
	/// <summary>
	/// Returned by the fire-and-forget operations; always reports a completed, successful action.
	/// </summary>
	public class Prime31ICloudNoOpAsyncAction : IAsyncAction
	{
		public Prime31ICloudNoOpAsyncAction()
		{
		}
		
		bool IAsyncAction.Completed
		{
			get { return true; }
		}
		
		bool IAsyncAction.Succeeded
		{
			get { return true; }
		}
		
		string IAsyncAction.Error
		{
			get { return null; }
		}
	}
}
