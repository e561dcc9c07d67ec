/*
 * Class attribute with only a category; Dependencies stays empty.
 */
using System;

namespace Wellano
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExecutionOrderLast : ExecutionOrderBase
    {
        public ExecutionOrderLast(string category) : base(category)
        {
        }
    }
}
