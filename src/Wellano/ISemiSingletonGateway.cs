/*
 * Bound to a domain by Init; SemiSingletonContainer files it under each GetInterfaceKeys type and
 * polls its state.
 */
using System;
using System.Collections.Generic;

namespace Wellano
{
    public interface ISemiSingletonGateway
    {
        void Init(ISemiSingletonDomain domain);

        ISemiSingletonDomain GetDomain();

        List<Type> GetInterfaceKeys();

        bool IsReady();

        bool IsBehaviourState(BehaviourState behaviourState);
    }
}
