/*
 * Joins IBehaviour and ICastDomainOwner, so one object reports state and gives its domain.
 */
namespace Wellano
{
    public interface ICastBehaviour : IBehaviour, ICastDomainOwner
    {
    }
}
