// Stand-in for Prime31's iCloud plugin and the iCloud service: a folder on disk, chosen by the host's part, is the user's iCloud container; a file not yet downloaded lies there as its placeholder "dir/.name.icloud".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public static class iCloud
    {
        /// <summary>
        /// The host's part: the folder that stands for the container.
        /// </summary>
        public static string containerPath;

        private static readonly Dictionary<string, KeyValuePair<DateTime, byte[]>> conflictingVersions =
            new Dictionary<string, KeyValuePair<DateTime, byte[]>>();

        public static bool isAvailable { get; private set; }

        public static event Action<bool> availabilityChangedEvent;
        /// <summary>
        /// The relative paths of the files that another device changed.
        /// </summary>
        public static event Action<List<string>> filesChangedEvent;

        /// <summary>
        /// The host's part: the user signs in to or out of iCloud.
        /// </summary>
        public static void setAccountSignedIn(bool signedIn)
        {
            if (isAvailable == signedIn)
                return;
            isAvailable = signedIn;
            EngineLoop.Post(() => availabilityChangedEvent?.Invoke(signedIn));
        }

        /// <summary>
        /// The host's part: another device writes the file; here it arrives as a placeholder.
        /// </summary>
        public static void putFileFromOtherDevice(string path, byte[] bytes)
        {
            string placeholder = PlaceholderPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(placeholder));
            File.WriteAllBytes(placeholder, bytes);
            File.Delete(FullPath(path));
            EngineLoop.Post(() => filesChangedEvent?.Invoke(new List<string> { path }));
        }

        /// <summary>
        /// The host's part: another device leaves a conflicting version of the file.
        /// </summary>
        public static void putConflictingVersion(string path, byte[] bytes, DateTime modifiedUtc)
        {
            conflictingVersions[path] = new KeyValuePair<DateTime, byte[]>(modifiedUtc, bytes);
        }

        /// <summary>
        /// Every file in the container, placeholders as they are, relative and with '/'.
        /// </summary>
        public static string[] getAllFiles()
        {
            string root = Path.GetFullPath(containerPath);
            return Directory.GetFiles(root, "*", SearchOption.AllDirectories)
                .Select(file => Path.GetRelativePath(root, file).Replace(Path.DirectorySeparatorChar, '/'))
                .ToArray();
        }

        /// <summary>
        /// True for a downloaded file and for one still waiting to download.
        /// </summary>
        public static bool fileExists(string path)
        {
            return File.Exists(FullPath(path)) || File.Exists(PlaceholderPath(path));
        }

        public static bool isFileDownloaded(string path)
        {
            return File.Exists(FullPath(path));
        }

        /// <summary>
        /// Turns the placeholder into the file on a later frame.
        /// </summary>
        public static void startDownloadingFile(string path)
        {
            EngineLoop.Post(() =>
            {
                if (File.Exists(PlaceholderPath(path)))
                    File.Move(PlaceholderPath(path), FullPath(path), true);
            });
        }

        public static byte[] readAllBytes(string path)
        {
            return File.ReadAllBytes(FullPath(path));
        }

        public static void writeAllBytes(string path, byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FullPath(path)));
            File.WriteAllBytes(FullPath(path), bytes);
        }

        public static void deleteFile(string path)
        {
            File.Delete(FullPath(path));
            File.Delete(PlaceholderPath(path));
            conflictingVersions.Remove(path);
        }

        public static bool hasConflict(string path)
        {
            return conflictingVersions.ContainsKey(path);
        }

        /// <summary>
        /// Keeps whichever version was modified last and drops the other.
        /// </summary>
        public static void resolveConflictToNewestVersion(string path)
        {
            KeyValuePair<DateTime, byte[]> version;
            if (!conflictingVersions.Remove(path, out version))
                return;
            if (!File.Exists(FullPath(path)) || version.Key > File.GetLastWriteTimeUtc(FullPath(path)))
            {
                writeAllBytes(path, version.Value);
                File.SetLastWriteTimeUtc(FullPath(path), version.Key);
            }
        }

        private static string FullPath(string path)
        {
            return Path.Combine(containerPath, path);
        }

        private static string PlaceholderPath(string path)
        {
            return Path.Combine(containerPath, Path.GetDirectoryName(path), "." + Path.GetFileName(path) + ".icloud");
        }
    }
}
