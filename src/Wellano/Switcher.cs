/*
 * Dictionary-based switch over actions: SetCase registers each key once and throws on a duplicate,
 * and DoCase runs the action, throwing KeyNotFoundException for an unknown key.
 */
using System;
using System.Collections.Generic;

namespace Wellano
{
    public class Switcher<T>
    {
        private Dictionary<T, Action> caseDict;

        public Switcher()
        {
            this.caseDict = new Dictionary<T, Action>();
        }

        public void SetCase(T key, Action action)
        {
            this.caseDict.Add(key, action);
        }

        public void DoCase(T key)
        {
            this.caseDict[key]();
        }
    }
}
