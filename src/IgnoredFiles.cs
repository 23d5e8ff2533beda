/// <summary>
/// Decides whether a storage path should be skipped by checking it against a fixed prefix list, and
/// optionally logs each path it skips.
/// </summary>
public static class IgnoredFiles {
  private static readonly string[] ignoredPrefixes = {
    ".", "temp/", "GA_archive", "SSACache", "Documents", "operations.db"
  };

  public static bool IsIgnoredFile(string path, bool logIfIgnored) {
    foreach (var ignoredPrefix in ignoredPrefixes) {
      if (TordeRel.StringHelper.StartsWithFast(path, ignoredPrefix)) {
        if (logIfIgnored) {
          UnityEngine.Debug.Log("CloudStorage: Ignoring file " + path);
        }
        return true;
      }
    }

    return false;
  }
}
