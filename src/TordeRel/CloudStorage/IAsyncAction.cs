namespace TordeRel.CloudStorage
{
    /// <summary>
    /// A cloud operation that completes later. Poll Completed, then read Succeeded and Error.
    /// </summary>
    public interface IAsyncAction
    {
        bool Completed { get; }
        bool Succeeded { get; }
        string Error { get; }

        /// <summary>
        /// True once the operation has completed without success.
        /// </summary>
        bool Failed
        {
            get { return Completed && !Succeeded; }
        }
    }
}
