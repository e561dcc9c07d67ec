/*
 * A domain that Init binds to a behaviour, with two clearing hooks.
 */
namespace Wellano
{
    public interface ICastDomain
    {
        void Init(ICastBehaviour behaviour);

        void ClearOnAwake();

        void ClearOnWarmUp();
    }
}
