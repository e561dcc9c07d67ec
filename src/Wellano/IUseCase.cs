/*
 * Empty interface, so implementing it adds only a type to check against.
 */
namespace Wellano
{
    public interface IUseCase
    {
    }
}
