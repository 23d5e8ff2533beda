/*
 * Tests the TordeRel helper extensions and static helpers: UTC date formatting, random picks,
 * duplicate checks, IndexOf, GenericEqualityComparer, PlatformHelper, IgnoredFiles,
 * WWWHelper.FromUri and DebugHelper drawing. Most tests call a helper and compare its result
 * directly. The platform test changes Application.platform and restores it in a finally block. The
 * DebugHelper test captures Console output through ConsoleLines and checks the printed DrawLine
 * lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TordeRel;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TordeRelTests
{
    public class HelperTests
    {
        /// <summary>
        /// These enums have underlying types other than int. High needs more than 32 bits.
        /// </summary>
        enum SmallEnum : byte { A, B }
        enum LongEnum : long { Low = 1, High = 1L << 32 }

        /// <summary>
        /// Has only a static Equals, which treats values as equal when their last decimal digit
        /// matches: 1 and 11 are equal.
        /// </summary>
        struct WithStaticEquals
        {
            public int value;
            public static bool Equals(WithStaticEquals a, WithStaticEquals b) { return a.value % 10 == b.value % 10; }
        }

        /// <summary>
        /// Equals(object) always returns false, so a passing check between 2 and 12 shows that the
        /// comparer used operator == (last digit) for this type.
        /// </summary>
        struct WithOperator
        {
            public int value;
            public static bool operator ==(WithOperator a, WithOperator b) { return a.value % 10 == b.value % 10; }
            public static bool operator !=(WithOperator a, WithOperator b) { return !(a == b); }
            public override bool Equals(object other) { return false; }
            public override int GetHashCode() { return 0; }
        }

        /// <summary>
        /// Has no equality members, so only the default field-by-field value equality can compare
        /// it.
        /// </summary>
        struct Plain
        {
            public int value;
        }

        /// <summary>
        /// Sends Console output to a StringWriter while the action runs. The finally block restores
        /// the previous writer even if the action throws. Returns the non-empty output lines.
        /// </summary>
        static List<string> ConsoleLines(Action action)
        {
            StringWriter writer = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return new List<string>(writer.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void ToSortableUtcStringFastPadsSingleDigitFields()
        {
            // Single-digit fields are zero-padded, the date and time are separated by a space, and
            // a Z is appended.
            Assert.Equal("2024-03-05 07:08:09Z", new DateTime(2024, 3, 5, 7, 8, 9, DateTimeKind.Utc).ToSortableUtcStringFast());
            Assert.Equal("2024-12-25 17:48:59Z", new DateTime(2024, 12, 25, 17, 48, 59, DateTimeKind.Utc).ToSortableUtcStringFast());
        }

        [Fact]
        public void TakeRandomPicksAMatchAndHandlesEmptySequences()
        {
            int[] values = { 1, 2, 3, 4 };
            Assert.Contains(values.TakeRandom(), values);
            Assert.Contains(values.TakeRandomOrDefault(), values);
            // Only 4 passes the filter, so the random pick has a single possible result.
            Assert.Equal(4, values.TakeRandom(v => v > 3));
            Assert.Equal(2, values.TakeRandomOrDefault(v => v == 2));

            // TakeRandom throws when there is nothing to pick, whether the sequence is empty or
            // nothing passes the filter. TakeRandomOrDefault returns the type's default instead:
            // null for string, 0 for int.
            Assert.Throws<InvalidOperationException>(() => new int[0].TakeRandom());
            Assert.Throws<InvalidOperationException>(() => values.TakeRandom(v => v > 9));
            Assert.Null(new string[0].TakeRandomOrDefault());
            Assert.Equal(0, values.TakeRandomOrDefault(v => v > 9));
        }

        [Fact]
        public void HasDuplicatesUsesTheComparerAndChecksItsArguments()
        {
            string[] values = { "a", "A" };
            // The default comparison is case-sensitive, so "a" and "A" are distinct.
            Assert.False(values.HasDuplicates());
            Assert.True(values.HasDuplicates(StringComparer.OrdinalIgnoreCase));
            Assert.Throws<ArgumentNullException>(() => ((string[])null).HasDuplicates());
            Assert.Throws<ArgumentNullException>(() => values.HasDuplicates(null));
        }

        [Fact]
        public void IndexOfFindsTheFirstMatchOrMinusOne()
        {
            IEnumerable<string> values = new[] { "a", "bb", "cc" };
            // "bb" is the first element of length 2, at index 1.
            Assert.Equal(1, values.IndexOf(v => v.Length == 2));
            Assert.Equal(-1, values.IndexOf(v => v.Length == 3));

            string found;
            Assert.Equal(2, values.IndexOf(v => v.StartsWith("c"), out found));
            Assert.Equal("cc", found);
            Assert.Equal(-1, values.IndexOf(v => v == "x", out found));
            // On no match, the out value is the default for string, which is null.
            Assert.Null(found);
        }

        [Fact]
        public void GenericEqualityComparerPicksTheComparisonForEachKindOfType()
        {
            // The second string is built from chars, so it is a separate object and must be
            // compared by value.
            Assert.True(GenericEqualityComparer.Equals("ab", new string(new[] { 'a', 'b' })));
            Assert.False(GenericEqualityComparer.Equals<string>("ab", null));

            Assert.True(GenericEqualityComparer.Equals(3, 3));
            // float.NaN.Equals(float.NaN) is true, so a false result here shows the comparison
            // follows == for floats.
            Assert.False(GenericEqualityComparer.Equals(float.NaN, float.NaN));
            // A null nullable equals only another null.
            Assert.False(GenericEqualityComparer.Equals<int?>(null, 0));
            Assert.True(GenericEqualityComparer.Equals<int?>(null, null));

            Assert.False(GenericEqualityComparer.Equals(SmallEnum.A, SmallEnum.B));
            Assert.True(GenericEqualityComparer.Equals(SmallEnum.B, SmallEnum.B));
            Assert.False(GenericEqualityComparer.Equals(LongEnum.Low, LongEnum.High));
            Assert.False(GenericEqualityComparer.Equals<SmallEnum?>(null, SmallEnum.A));
            Assert.True(GenericEqualityComparer.Equals<SmallEnum?>(SmallEnum.A, SmallEnum.A));

            // Both values end in 1, so the type's static Equals treats them as equal.
            Assert.True(GenericEqualityComparer.Equals(new WithStaticEquals { value = 1 }, new WithStaticEquals { value = 11 }));
            Assert.True(GenericEqualityComparer.Equals(new WithOperator { value = 2 }, new WithOperator { value = 12 }));
            Assert.True(GenericEqualityComparer.Equals(new Plain { value = 5 }, new Plain { value = 5 }));
            Assert.False(GenericEqualityComparer.Equals(new Plain { value = 5 }, new Plain { value = 15 }));

            // IntPtr has no supported comparison and throws.
            Assert.Throws<NotImplementedException>(() => GenericEqualityComparer.Equals(IntPtr.Zero, IntPtr.Zero));
        }

        [Fact]
        public void PlatformHelperMapsAndQueriesTheRunningPlatform()
        {
            // An editor runtime maps to Editor whatever the host system is. A runtime with no
            // mapping throws.
            Assert.Equal(PlatformHelper.Platform.Editor, PlatformHelper.GetPlatform(RuntimePlatform.OSXEditor));
            Assert.Equal(PlatformHelper.Platform.Ios, PlatformHelper.GetPlatform(RuntimePlatform.IPhonePlayer));
            Assert.Equal(PlatformHelper.Platform.Mac, PlatformHelper.GetPlatform(RuntimePlatform.OSXPlayer));
            Assert.Equal(PlatformHelper.Platform.Linux, PlatformHelper.GetPlatform(RuntimePlatform.LinuxPlayer));
            Assert.Throws<NotImplementedException>(() => PlatformHelper.GetPlatform(RuntimePlatform.WindowsWebPlayer));

            // Application.platform is saved here and restored in finally, so later tests see the
            // original platform.
            RuntimePlatform running = Application.platform;
            try
            {
                // Android counts as mobile and touch with no mouse. The Windows editor is the
                // reverse and also counts as the editor.
                Application.platform = RuntimePlatform.Android;
                Assert.True(PlatformHelper.IsMobilePlatform());
                Assert.True(PlatformHelper.IsPlatformWithTouchPad());
                Assert.False(PlatformHelper.IsPlatformWithMouse());

                Application.platform = RuntimePlatform.WindowsEditor;
                Assert.False(PlatformHelper.IsMobilePlatform());
                Assert.False(PlatformHelper.IsPlatformWithTouchPad());
                Assert.True(PlatformHelper.IsPlatformWithMouse());
                Assert.True(PlatformHelper.IsEditorPlatform());
            }
            finally
            {
                Application.platform = running;
            }
        }

        [Fact]
        public void IgnoredFilesSkipsDotFilesAndTheTempFolder()
        {
            Assert.True(IgnoredFiles.IsIgnoredFile(".DS_Store", false));
            // Only a folder named exactly temp is ignored. "temporary" shares the prefix but is
            // kept.
            Assert.True(IgnoredFiles.IsIgnoredFile("temp/save.dat", false));
            Assert.False(IgnoredFiles.IsIgnoredFile("temporary/save.dat", false));
            Assert.False(IgnoredFiles.IsIgnoredFile("saves/game.dat", true));
        }

        [Fact]
        public void FromUriKeepsAFileUriAndFixesAUncOne()
        {
            // The space is escaped as %20, and a local file URI keeps its three slashes.
            Assert.Equal("file:///tmp/a%20b.txt", WWWHelper.FromUri(new Uri("file:///tmp/a b.txt")).url);
            // A URI with a host, such as a network share, gets four slashes so the host stays part
            // of the path.
            Assert.Equal("file:////server/share/save.dat", WWWHelper.FromUri(new Uri("file://server/share/save.dat")).url);
        }

        [Fact]
        public void DebugHelperDrawsTheSegments()
        {
            Color red = new Color(1, 0, 0, 1);
            // DrawX with centre (1, 2) and size 2 reaches 1 unit out on each side. That gives the
            // two diagonals (0,1)-(2,3) and (0,3)-(2,1). The last field, 0, is the duration.
            Assert.Equal(new[]
            {
                "DrawLine (0, 1, 0) (2, 3, 0) RGBA(1, 0, 0, 1) 0",
                "DrawLine (0, 3, 0) (2, 1, 0) RGBA(1, 0, 0, 1) 0",
            }, ConsoleLines(() => DebugHelper.DrawX(new Vector3(1, 2, 0), 2, red)));

            // DrawLines joins each point to the next: three points give two segments, each drawn
            // with the given duration of 2.
            Assert.Equal(new[]
            {
                "DrawLine (0, 0, 0) (1, 0, 0) RGBA(1, 0, 0, 1) 2",
                "DrawLine (1, 0, 0) (1, 1, 0) RGBA(1, 0, 0, 1) 2",
            }, ConsoleLines(() => DebugHelper.DrawLines(red, 2, new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0))));
            // A single point has no next point, so nothing is drawn.
            Assert.Empty(ConsoleLines(() => DebugHelper.DrawLines(red, 2, new Vector3(0, 0, 0))));
        }
    }
}
