namespace TordeRel.CloudStorage
{
    /// <summary>
    /// A cloud operation with a result, which is valid once it has completed with success.
    /// </summary>
    public interface IAsyncFunction<T> : IAsyncAction
    {
        T Result { get; }
    }
}
