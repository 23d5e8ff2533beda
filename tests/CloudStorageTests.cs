using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prime31;
using TordeRel.CloudStorage;
using UnityEngine;
using Xunit;

namespace TordeRelTests
{
    public class CloudStorageTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "TordeRelTests", Guid.NewGuid().ToString());
        readonly ICloud cloud;
        readonly CloudTasks tasks;

        public CloudStorageTests()
        {
            EngineLoop.Reset();
            iCloud.containerPath = Path.Combine(root, "cloud", "container");
            Directory.CreateDirectory(iCloud.containerPath);
            cloud = Prime31ICloud.Instance;
            tasks = new GameObject("Tasks").AddComponent<CloudTasks>();
            Run(cloud.Initialize());
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            iCloud.setAccountSignedIn(false);
            Directory.Delete(root, true);
        }

        void Run(IEnumerator routine)
        {
            Coroutine coroutine = tasks.StartCoroutine(routine);
            bool done = false;
            tasks.StartCoroutine(WaitFor(coroutine, () => done = true));
            Assert.True(EngineLoop.RunFramesUntil(() => done, 2));
        }

        static IEnumerator WaitFor(Coroutine coroutine, Action whenDone)
        {
            yield return coroutine;
            whenDone();
        }

        static T Completed<T>(T action) where T : IAsyncAction
        {
            Assert.True(EngineLoop.RunFramesUntil(() => action.Completed, 2));
            return action;
        }

        [Fact]
        public void ReadsDownloadedAndPendingFilesAndReportsChanges()
        {
            List<bool> availability = new List<bool>();
            List<string> changes = new List<string>();
            cloud.FileSystemAvailabilityChanged += availability.Add;
            cloud.FileSystemChanged += list => changes.AddRange(list.Select(change => change.relativePath));
            iCloud.setAccountSignedIn(true);
            Assert.True(cloud.FileSystemIsAvailable);
            Assert.True(cloud.canDetectChangesPerFile);

            Assert.True(cloud.WriteAllBytes("saves/a.dat", new byte[] { 1 }).Succeeded);
            IAsyncFunction<byte[]> read = Completed(cloud.ReadAllBytes("saves/a.dat"));
            Assert.True(read.Succeeded);
            Assert.Equal(new byte[] { 1 }, read.Result);

            iCloud.putFileFromOtherDevice("saves/b.dat", new byte[] { 2 });
            read = cloud.ReadAllBytes("saves/b.dat");
            Assert.False(read.Completed);
            Completed(read);
            Assert.True(read.Succeeded);
            Assert.Equal(new byte[] { 2 }, read.Result);
            Assert.Equal(new[] { true }, availability);
            Assert.Equal(new[] { "saves/b.dat" }, changes);

            read = Completed(cloud.ReadAllBytes("saves/missing.dat"));
            Assert.True(read.Failed);
            Assert.Contains("saves/missing.dat", read.Error);
        }

        [Fact]
        public void GetAllFilesListsPendingFilesUnderTheirNamesOnceDownloaded()
        {
            cloud.WriteAllBytes("a.dat", new byte[] { 1 });
            iCloud.putFileFromOtherDevice("dir/b.dat", new byte[] { 2 });

            IAsyncFunction<string[]> files = Completed(cloud.GetAllFiles());
            Assert.True(files.Succeeded);
            Assert.Equal(new[] { "a.dat", "dir/b.dat" }, files.Result.OrderBy(f => f, StringComparer.Ordinal));
            Assert.True(iCloud.isFileDownloaded("dir/b.dat"));
        }

        [Fact]
        public void WriteExistsDeleteAndConflictResolutionKeepTheNewestVersion()
        {
            cloud.WriteAllBytes("save.dat", new byte[] { 1 });
            Assert.True(cloud.Exists("save.dat").Result);
            Assert.False(cloud.HasConflict("save.dat").Result);

            iCloud.putConflictingVersion("save.dat", new byte[] { 0 }, new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            Assert.True(cloud.HasConflict("save.dat").Result);
            cloud.ResolveConflictToNewestVersion("save.dat");
            Assert.False(cloud.HasConflict("save.dat").Result);
            Assert.Equal(new byte[] { 1 }, Completed(cloud.ReadAllBytes("save.dat")).Result);

            iCloud.putConflictingVersion("save.dat", new byte[] { 3 }, DateTime.UtcNow.AddHours(1));
            cloud.ResolveConflictToNewestVersion("save.dat");
            Assert.Equal(new byte[] { 3 }, Completed(cloud.ReadAllBytes("save.dat")).Result);

            Assert.True(cloud.Delete("save.dat").Succeeded);
            Assert.False(cloud.Exists("save.dat").Result);
        }

        [Fact]
        public void SyncOperationsCopyBothWaysAndDelete()
        {
            CloudContext context = new CloudContext(cloud, tasks);
            string local = Path.Combine(root, "local", "data");
            Directory.CreateDirectory(local);
            File.WriteAllBytes(Path.Combine(local, "save.dat"), new byte[] { 4 });

            Run(CloudSyncOperations.WaitAll(tasks, new List<string> { "save.dat", "not-there.dat" },
                (file, finished) => CloudSyncOperations.CopyToCloud(context, local, file, finished)));
            Assert.Equal(new byte[] { 4 }, iCloud.readAllBytes("save.dat"));
            Assert.False(iCloud.fileExists("not-there.dat"));

            string restored = Path.Combine(root, "restored", "data");
            iCloud.putFileFromOtherDevice("saves/deep/b.dat", new byte[] { 5 });
            File.WriteAllBytes(Path.Combine(root, "cloud", "outside.dat"), new byte[] { 6 });
            Run(CloudSyncOperations.WaitAll(tasks, new List<string> { "saves/deep/b.dat", "../outside.dat" },
                (file, finished) => CloudSyncOperations.CopyToLocal(context, restored, file, finished)));
            Assert.Equal(new byte[] { 5 }, File.ReadAllBytes(Path.Combine(restored, "saves", "deep", "b.dat")));
            Assert.False(File.Exists(Path.Combine(root, "restored", "outside.dat")));

            StructReference<bool> deleted = new StructReference<bool>();
            Run(CloudSyncOperations.DeleteFromCloud(context, "save.dat", deleted));
            Assert.True(deleted.value);
            Assert.False(iCloud.fileExists("save.dat"));
        }

        [Fact]
        public void RetryExecuteRetriesUntilSuccessOrTheLastAttempt()
        {
            int calls = 0;
            IAsyncFunction<byte[]> succeeded = null;
            Func<IAsyncFunction<byte[]>> readLate = () =>
            {
                if (++calls == 2)
                    cloud.WriteAllBytes("late.dat", new byte[] { 7 });
                return cloud.ReadAllBytes("late.dat");
            };
            Run(Retry.Execute(readLate, action => succeeded = action, action => Assert.Fail("failed"), 3));
            Assert.Equal(2, calls);
            Assert.Equal(new byte[] { 7 }, succeeded.Result);

            calls = 0;
            IAsyncFunction<byte[]> failed = null;
            Func<IAsyncFunction<byte[]>> readMissing = () => { calls++; return cloud.ReadAllBytes("missing.dat"); };
            Run(Retry.Execute(readMissing, action => Assert.Fail("succeeded"), action => failed = action, 2));
            Assert.Equal(2, calls);
            Assert.True(failed.Failed);

            Assert.Throws<ArgumentException>(() => Retry.Execute(readMissing, null, null, 0).MoveNext());
        }

        [Fact]
        public void UnavailableCloudIsUnavailableAndRefusesFileCalls()
        {
            ICloud unavailable = new UnavailableCloud();
            Assert.False(unavailable.FileSystemIsAvailable);
            Assert.False(unavailable.canDetectChangesPerFile);
            Assert.Throws<InvalidOperationException>(() => unavailable.ReadAllBytes("save.dat"));
            Assert.Throws<InvalidOperationException>(() => unavailable.WriteAllBytes("save.dat", new byte[0]));
            Assert.Throws<InvalidOperationException>(() => unavailable.GetAllFiles());
        }
    }
}
