/*
 * CoroutineEx sets Yielding when it starts, and Done or Error when it finishes.
 */
namespace TordeRel.Coroutines.CustomCoroutines
{
    public enum YieldState
    {
        None,
        Yielding,
        Done,
        Error,
    }
}
