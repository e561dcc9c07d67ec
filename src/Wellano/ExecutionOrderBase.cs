/*
 * Shared base for the execution-order attributes. It holds the category and a list of dependency
 * types, which stays empty unless a subclass sets it.
 */
using System;
using System.Text;

namespace Wellano
{
    public abstract class ExecutionOrderBase : Attribute
    {
        public ExecutionOrderBase(string category)
        {
            Category = category;
        }

        public string Category { get; private set; }

        public Type[] Dependencies { get; protected set; } = Type.EmptyTypes;

        /// <summary>
        /// Renders the dependencies as full type names in brackets, for example
        /// "[Wellano.SemiSingletonContainer]", or "[]" when there are none.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder("[");

            for (int i = 0; i < Dependencies.Length; i++)
            {
                if (i > 0) sb.Append(",");
                sb.Append(Dependencies[i].FullName);
            }

            return sb.Append("]").ToString();
        }
    }
}
