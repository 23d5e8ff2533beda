namespace TordeRel
{
    public static class GameObjectHelper
    {
        /// <summary>
        /// The name for a GameObject that code creates at run time, so it stands apart from the
        /// scene's own objects.
        /// </summary>
        public static string GetInstanceName(string name)
        {
            return "[" + name + "]";
        }
    }
}
