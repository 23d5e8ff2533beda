using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


namespace TordeRel.CloudStorage
{
	/// <summary>
	/// Wraps a value already in hand as a finished result: Completed and Succeeded are always true
	/// and Error always null, so a caller polling it sees it done on the first check.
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
	
	/// <summary>
	/// Error is always null here, so callers must read Succeeded, not Error, to tell whether the
	/// listing failed.
	/// </summary>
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
			throw new InvalidOperationException();
		}
		
		private IEnumerator GetAllFiles()
		{
			throw new InvalidOperationException();
		}
		
		/// <summary>
		/// Stays null until the listing has completed successfully; check Completed and Succeeded
		/// before reading it.
		/// </summary>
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
		private static readonly TimeSpan thirtySeconds = TimeSpan.FromSeconds(30.0);
		private byte[] bytes = null;
		private bool hasCompleted = false;
		private bool hasSucceeded = false;
		private string error;
		private DateTime startTime;
		
		public Prime31ICloudAsyncRead(Prime31ICloud prime31ICloud, string filename)
		{
			throw new InvalidOperationException();
		}

		private IEnumerator Read()
		{
			throw new InvalidOperationException();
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
	/// Result for an action with nothing to wait on: it reports success at once, with no error.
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
