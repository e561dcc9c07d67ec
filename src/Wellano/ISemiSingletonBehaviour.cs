/*
 * Empty refinement of ICastBehaviour that tags semi-singleton behaviours.
 */
namespace Wellano
{
    public interface ISemiSingletonBehaviour : ICastBehaviour
    {
    }
}
