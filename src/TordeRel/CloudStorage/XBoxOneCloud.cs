/*
 * Declares an empty class deriving from SingletonMonoBehaviour, adding no members.
 */
namespace TordeRel.CloudStorage
{
    public class XBoxOneCloud : SingletonMonoBehaviour<XBoxOneCloud>
    {
    }
}
