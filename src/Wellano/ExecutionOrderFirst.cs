/*
 * Class attribute adding an integer base order to the category; it declares no dependencies, so
 * Dependencies stays empty.
 */
using System;

namespace Wellano
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExecutionOrderFirst : ExecutionOrderBase
    {
        public ExecutionOrderFirst(string category, int baseOrder) : base(category)
        {
            BaseOrder = baseOrder;
        }

        public int BaseOrder { get; private set; }
    }
}
