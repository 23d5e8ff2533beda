namespace TordeRel.WrappedSystemIO
{
    /// <summary>
    /// The file calls that the code makes, in one place.
    /// </summary>
    public static class File
    {
        public static byte[] ReadAllBytes(string path)
        {
            return System.IO.File.ReadAllBytes(path);
        }

        public static void WriteAllBytes(string path, byte[] bytes)
        {
            System.IO.File.WriteAllBytes(path, bytes);
        }
    }
}
