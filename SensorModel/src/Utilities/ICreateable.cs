/*
 * Factory contract: an implementer returns a T from Create.
 */
namespace Utilities
{
    public interface ICreateable<T>
    {
        T Create();
    }
}
