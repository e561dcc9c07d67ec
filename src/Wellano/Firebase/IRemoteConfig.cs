/*
 * Remote config contract: AddDefault calls chain before CompleteAddDefault, and values are read by
 * key as a long, a string or a double.
 */
using UnityEngine;

namespace Wellano.Firebase
{
    public interface IRemoteConfig : ISemiSingletonGateway
    {
        IRemoteConfig AddDefault(string key, object value);
        void CompleteAddDefault();

        long GetLongValue(string key);
        string GetStringValue(string key);
        double GetDoubleValue(string key);

        CustomYieldInstruction RequestFetchAsync();
    }
}
