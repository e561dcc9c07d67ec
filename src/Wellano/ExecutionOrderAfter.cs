/*
 * Class attribute carrying a category and a params list of dependency types, stored through the
 * base class.
 */
using System;

namespace Wellano
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExecutionOrderAfter : ExecutionOrderBase
    {
        public ExecutionOrderAfter(string category, params Type[] dependencies) : base(category)
        {
            Dependencies = dependencies;
        }
    }
}
