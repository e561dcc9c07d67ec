/*
 * Contract for the ad gateway: callers pass an AdType to pick a format and read its AdState, and
 * show or hide banners and rectangles directly, while interstitial and reward video load and show
 * calls return a CustomYieldInstruction that a coroutine can yield on.
 */
using UnityEngine;
using GoogleMobileAds.Api;

namespace Wellano.Ads
{
    public interface IAdmob : ISemiSingletonGateway
    {
        
        /// <summary>
        /// 現在のステート取得
        /// </summary>
        AdState GetAdStateCurrent(AdType adType);
        #region rectangle
        /// <summary>
        /// Sets up three rectangles in one call, each with its own AdPosition; the Show and Hide
        /// pairs below then act on each one separately.
        /// </summary>
        void LoadRectangles(int index , AdPosition firstAdPosition,AdPosition trapAdPosition,AdPosition secondAdPosition);
        void HideFirstRectangle();
        void ShowFirstRectangle();
        void HideTrapRectangle();
        void ShowTrapRectangle();
        void HideSecondRectangle();
        void ShowSecondRectangle();
        #endregion

        #region Banner

        void SetPosition(AdType adType,AdPosition adPosition);
        void SetPosition(int x, int y);

        /// <summary>
        /// バナー読み込みリクエスト
        /// </summary>
        void RequestLoadBanner(AdType adType);
        
        /// <summary>
        /// バナー表示
        /// </summary>
        void ShowBanner(AdType adType);
        void ShowBannerAsync(AdType adType);
        /// <summary>
        /// バナー非表示
        /// </summary>
        void HideBanner(AdType adType);
        #endregion
        #region Intertitial
        CustomYieldInstruction LoadInterstitial();
        CustomYieldInstruction ShowInterstitial();
        /// <summary>
        /// Unlike the overload above, this takes no AdType, so which ad's state it reports is left
        /// to the implementation.
        /// </summary>
        AdState GetAdStateCurrent();
        #endregion

        #region Reward
        CustomYieldInstruction LoadRewardBasedVideo();
        CustomYieldInstruction ShowRewardBasedVideo();
        #endregion
    }

}
