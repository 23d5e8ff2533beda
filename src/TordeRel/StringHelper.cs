using System;

namespace TordeRel
{
    public static class StringHelper
    {
        /// <summary>
        /// Compares ordinally, so the result does not depend on the culture.
        /// </summary>
        public static bool StartsWithFast(string value, string prefix)
        {
            return value.StartsWith(prefix, StringComparison.Ordinal);
        }

        public static string Quoted(string value)
        {
            return "\"" + value + "\"";
        }
    }
}
