/*
 * Lists the four ad formats that callers use to choose which ad a call targets, and keeps shared
 * error text for changing visibility when no banner exists.
 */
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace Wellano.Ads
{
    public enum AdType
    {
        Banner,
        Rectangle,
        Interstitial,
        RewardBasedVideo
    }

    public static class AdmobDef
    {
        #region エラーメッセージ
        public const string ERROR_SET_VISIBLE_WITHOUT_BANNER = "Banner が存在しない状態で表示非表示を変更しようとしました。";
        #endregion
    }
}
