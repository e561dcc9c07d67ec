/*
 * Gives access to the ICastDomain that an object owns.
 */
namespace Wellano
{
    public interface ICastDomainOwner
    {
        ICastDomain GetDomain();
    }
}
