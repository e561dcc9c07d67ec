/*
 * Declares no members, so implementing it adds only a type tag.
 */
namespace Wellano
{
    public interface ICastBehaviourElement
    {
    }
}
