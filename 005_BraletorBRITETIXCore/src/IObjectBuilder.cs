/*
 * Factory that creates an object from a variable argument list.
 */
namespace Braletor.BRITETIX.Core
{
    public interface IObjectBuilder
    {
        object Create(params object[] args);
    }
}
