namespace TordeRel
{
    public static class TordeRelSettings
    {
        /// <summary>
        /// Turns on detailed profiling of the initialization. Off by default.
        /// </summary>
        public static bool DetailedProfiling = false;
    }
}
