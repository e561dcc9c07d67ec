/*
 * Domain base that stores the mode deciding what happens to its gateway when the behaviour is
 * destroyed, and reports the owning behaviour's lifecycle state.
 */
using UnityEngine;

namespace Wellano
{
    public abstract class SemiSingletonDomain<T> :
        CastDomain<T>,
        ISemiSingletonDomain
        where T : ISemiSingletonBehaviour
    {
        protected SemiSingletonMode semiSingletonMode;

        public void SetSemiSingletonMode(SemiSingletonMode semiSingletonMode)
        {
            this.semiSingletonMode = semiSingletonMode;
        }

        public SemiSingletonMode GetSemiSingletonMode()
        {
            return this.semiSingletonMode;
        }

        public bool IsBehaviourState(BehaviourState behaviourState)
        {
            // Requires Init to have set behaviour first.
            return behaviour.GetCurrentBehaviourState() == behaviourState;
        }
    }
}
