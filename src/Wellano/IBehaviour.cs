/*
 * Reports how far a behaviour has come through its lifecycle.
 */
namespace Wellano
{
    public interface IBehaviour
    {
        bool IsReady();

        bool IsNotReady();

        BehaviourState GetCurrentBehaviourState();
    }
}
