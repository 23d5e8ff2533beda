/*
 * A heap-held struct value that lets coroutines share and update one flag.
 */
namespace TordeRel.CloudStorage {
  public class StructReference<T> where T : struct {
    public T value;
  }
}
