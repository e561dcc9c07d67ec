/*
 * Empty base class for the use cases a CastDomain stores and retrieves.
 */
namespace Wellano 
{
    public abstract class CastUseCase : IUseCase 
    {
    }
}
