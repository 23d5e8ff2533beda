namespace TordeRel.CloudStorage
{
    /// <summary>
    /// A file that changed in the cloud.
    /// </summary>
    public class CloudChange
    {
        public readonly string relativePath;

        public CloudChange(string relativePath)
        {
            this.relativePath = relativePath;
        }
    }
}
