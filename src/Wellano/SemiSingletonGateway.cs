/*
 * Gateway base bound to one domain. Init stores the domain and builds the list of types the
 * gateway can be looked up by. Readiness queries pass through the domain to the behaviour's state.
 */
using System;
using System.Collections.Generic;

namespace Wellano
{
    public abstract class SemiSingletonGateway<T> :
        ISemiSingletonGateway
        where T : class, ISemiSingletonDomain, new()
    {
        protected T domain;

        private List<Type> gatewayKeys;

        protected void CreateGatewayKeys()
        {
            var classType = GetType();

            // The list holds the concrete type plus each interface derived from
            // ISemiSingletonGateway, excluding that base interface itself; for NoahGateway, INoah
            // is added only if it extends ISemiSingletonGateway.
            gatewayKeys.Add(classType);

            foreach (var interfaceType in GetType().GetInterfaces())
            {
                if (interfaceType == WellanoDef.BASE_GATEWAY_INTERFACE_TYPE)
                {
                    continue;
                }
                else if (WellanoDef.BASE_GATEWAY_INTERFACE_TYPE.IsAssignableFrom(interfaceType))
                {
                    gatewayKeys.Add(interfaceType);
                }
            }
        }

        public void Init(ISemiSingletonDomain domain)
        {
            this.domain = (T)domain;
            // A fresh list on every Init stops a repeated Init, as happens on domain reuse, from
            // duplicating keys.
            this.gatewayKeys = new List<Type>();
            CreateGatewayKeys();
        }

        public ISemiSingletonDomain GetDomain()
        {
            return domain;
        }

        public List<Type> GetInterfaceKeys()
        {
            return gatewayKeys;
        }

        public bool IsReady()
        {
            // True only once the owning behaviour has finished StartInternal.
            return IsBehaviourState(BehaviourState.Ready);
        }

        public bool IsBehaviourState(BehaviourState behaviourState)
        {
            return domain.IsBehaviourState(behaviourState);
        }
    }
}
