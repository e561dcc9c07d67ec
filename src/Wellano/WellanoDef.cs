/*
 * Shared constants: the core execution-order category and the base gateway interface type.
 */
using System;

namespace Wellano
{
    public static class WellanoDef
    {
        public const string CORE_EXECUTION_ORDER_KEY = "Core";

        public readonly static System.Type BASE_GATEWAY_INTERFACE_TYPE = typeof(ISemiSingletonGateway);
    }
}
