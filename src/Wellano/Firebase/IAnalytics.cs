/*
 * Contract for sending analytics events: the AddParameter calls return IAnalytics so they can be
 * chained, and the Send methods report a login, a content selection or a custom named event.
 */
using UnityEngine;
using Firebase.Analytics;

namespace Wellano.Firebase
{
    public interface IAnalytics : ISemiSingletonGateway
    {
        IAnalytics AddParameterItemName(string itemName);
        IAnalytics AddParameterContentType(string contentName);

        
        /// <summary>
        /// ログイン
        /// </summary>
        void SendEventLogin();

        /// <summary>
        /// 何かに対してアクションがされた
        /// </summary>
        void SendEventSelectContent();

        /// <summary>
        /// カスタムイベント送信
        /// </summary>
        /// <param name="eventName"></param>
        void SendEventCustom(string eventName);
    }
}
