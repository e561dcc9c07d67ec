/*
 * A domain that also holds a SemiSingletonMode and answers lifecycle-state checks.
 */
namespace Wellano
{
    public interface ISemiSingletonDomain : ICastDomain
    {
        void SetSemiSingletonMode(SemiSingletonMode semiSingletonMode);

        SemiSingletonMode GetSemiSingletonMode();

        bool IsBehaviourState(BehaviourState behaviourState);
    }
}
