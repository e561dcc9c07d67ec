/*
 * Class attribute carrying a category and the dependency types given as params, like
 * ExecutionOrderAfter.
 */
using System;

namespace Wellano
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExecutionOrderBefore : ExecutionOrderBase
    {
        public ExecutionOrderBefore(string category, params Type[] dependencies) :base(category)
        {
            Dependencies = dependencies;
        }
    }
}
