/*
 * Dictionary-based switch that returns a value: SetCase maps a key to a function, and DoCase runs
 * that function afresh on each call.
 */
using System;
using System.Collections.Generic;

namespace Wellano
{
    public class ReturnedValueSwitcher<T1,T2>
    {
        /// <summary>
        /// ディクショナリ.
        /// Key: ケース条件.
        /// Value: Key が一致した際に実行されるアクション.
        /// </summary>
        private Dictionary<T1,Func<T2>> caseDict;

        public ReturnedValueSwitcher()
        {
            this.caseDict = new Dictionary<T1,Func<T2>>();
        }

        public void SetCase(T1 key,Func<T2> func)
        {
            // A duplicate key throws ArgumentException from Dictionary.Add.
            this.caseDict.Add(key,func);
        }

        public T2 DoCase(T1 key)
        {
            // An unregistered key throws KeyNotFoundException.
            return this.caseDict[key]();
        }
    }
}
