/*
 * Holds a typed reference to the owning behaviour and a table of use cases keyed by the type
 * argument used at registration. Init must run first, since it creates the table; calling it again
 * drops every registered use case.
 */
using System;
using System.Collections.Generic;

namespace Wellano
{
    public abstract class CastDomain<T> : ICastDomain
        where T : ICastBehaviour 
    {
        protected T behaviour;

        public void Init(ICastBehaviour behaviour)
        {
            this.behaviour = (T)behaviour;
            useCaseBox = new Dictionary<Type, IUseCase>();
        }

        public abstract void ClearOnAwake();

        public abstract void ClearOnWarmUp();

        public T GetBehaviour()
        {
            return behaviour;
        }

        protected Dictionary<Type, IUseCase> useCaseBox;

        /// <summary>
        /// The key is the static TUseCase, not the object's runtime type: after
        /// AddUseCase&lt;Base&gt;(derived), GetUseCase&lt;Base&gt; finds it but
        /// GetUseCase&lt;Derived&gt; throws.
        /// </summary>
        public void AddUseCase<TUseCase>(TUseCase useCase)
            where TUseCase : CastUseCase
        {
            var type = typeof(TUseCase);

            // A second registration for the same type throws instead of replacing the first.
            if (useCaseBox.ContainsKey(type))
            {
                throw new InvalidOperationException($"[{type.Name}] は既に存在します.");
            }
            
            useCaseBox.Add(type, useCase);
        }

        public TUseCase GetUseCase<TUseCase>()
            where TUseCase : CastUseCase
        {
            var type = typeof(TUseCase);

            if (useCaseBox.ContainsKey(type))
            {
                return (TUseCase)useCaseBox[type];
            }

            throw new InvalidOperationException($"[{type.Name}] が登録されていません.");
        }
    }
}
