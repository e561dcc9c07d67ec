/*
 * Implements IAdmob by forwarding each call to the ad objects held in the domain. Banner load and
 * show calls go through Switcher tables keyed by AdType, which the constructor builds with a
 * Banner case only, while the state table has only Interstitial and RewardBasedVideo cases.
 * Rectangle calls pick their slot from the global ads index, so LoadRectangles must have prepared
 * that index. Interstitial and reward-video calls start the work and return a yield instruction
 * that a coroutine waits on.
 */
using GoogleMobileAds.Api;
using UnityEngine;

namespace Wellano.Ads
{
    public class AdmobGateway : SemiSingletonGateway<AdmobDomain>, IAdmob
    {
        private Switcher<AdType> switcherLoad;
        private Switcher<AdType> switcherShowAsync;
        private Switcher<AdType> switcherShow;
        private ReturnedValueSwitcher<AdType, AdState> switcherAdStateCurrent;

        public AdmobGateway()
        {
            switcherLoad = new Switcher<AdType>();
            // The lambdas read domain when they run, not here, so they reach the objects Setup
            // creates later.
            switcherLoad.SetCase(AdType.Banner, () => { domain.admobBanner.Load(); });

            switcherShowAsync = new Switcher<AdType>();
            switcherShowAsync.SetCase(AdType.Banner, () => { domain.admobBanner.ShowAsync(); });

            switcherShow = new Switcher<AdType>();
            switcherShow.SetCase(AdType.Banner, () => { domain.admobBanner.Show(); });

            switcherAdStateCurrent = new ReturnedValueSwitcher<AdType, AdState>();
            switcherAdStateCurrent.SetCase(AdType.Interstitial, () => { return domain.admobInterstitial.adStateCurrent; });
            switcherAdStateCurrent.SetCase(AdType.RewardBasedVideo, () => { return domain.admobRewardBasedVideo.adStateCurrent; });
        }

        public AdState GetAdStateCurrent(AdType adType)
        {
            return switcherAdStateCurrent.DoCase(adType);
        }

        // Rectangle

        public void LoadRectangles(int index, AdPosition firstAdPosition, AdPosition trapAdPosition, AdPosition secondAdPosition)
        {
            // All three views at this index are cleared, recreated as medium rectangles at their
            // own positions, loaded and then hidden, so the set is requested but stays invisible
            // until a Show call; with two-slot arrays the index must be 0 or 1.
            domain.admobFirstRectangles[index].Clear();
            domain.admobTrapRectangles[index].Clear();
            domain.admobSecondRectangles[index].Clear();
            domain.admobFirstRectangles[index].Create(AdSize.MediumRectangle, firstAdPosition);
            domain.admobTrapRectangles[index].Create(AdSize.MediumRectangle, trapAdPosition);
            domain.admobSecondRectangles[index].Create(AdSize.MediumRectangle, secondAdPosition);
            domain.admobFirstRectangles[index].Load();
            domain.admobTrapRectangles[index].Load();
            domain.admobSecondRectangles[index].Load();
            domain.admobFirstRectangles[index].Hide();
            domain.admobTrapRectangles[index].Hide();
            domain.admobSecondRectangles[index].Hide();
        }
        public void HideFirstRectangle()
        {
            // The slot is the global ads index at call time, which must match an index passed to
            // LoadRectangles for its views to exist.
            domain.admobFirstRectangles[Seco.Get<IGlobalData>().GetAdsIndex()].Hide();
        }
        public void ShowFirstRectangle()
        {
            domain.admobFirstRectangles[Seco.Get<IGlobalData>().GetAdsIndex()].ShowAsync();
        }
        public void HideTrapRectangle()
        {
            domain.admobTrapRectangles[Seco.Get<IGlobalData>().GetAdsIndex()].Hide();
        }
        public void ShowTrapRectangle()
        {
            domain.admobTrapRectangles[Seco.Get<IGlobalData>().GetAdsIndex()].ShowAsync();
        }
        public void HideSecondRectangle()
        {
            domain.admobSecondRectangles[Seco.Get<IGlobalData>().GetAdsIndex()].Hide();
        }
        public void ShowSecondRectangle()
        {
            domain.admobSecondRectangles[Seco.Get<IGlobalData>().GetAdsIndex()].ShowAsync();
        }

        // バナー

        public void RequestLoadBanner(AdType adType)
        {
            switcherLoad.DoCase(adType);
        }

        public void ShowBannerAsync(AdType adType)
        {
            switcherShowAsync.DoCase(adType);
        }

        public void ShowBanner(AdType adType)
        {
            switcherShow.DoCase(adType);
        }

        public void HideBanner(AdType adType)
        {
            switch (adType)
            {
                case AdType.Banner:
                    domain.admobBanner.Hide();
                    break;
                case AdType.Rectangle:
                    // Rectangle hides all three views of the current slot; types with no case here
                    // fall through the switch and nothing happens.
                    domain.admobFirstRectangles[Seco.Get<IGlobalData>().GetAdsIndex()].Hide();
                    domain.admobTrapRectangles[Seco.Get<IGlobalData>().GetAdsIndex()].Hide();
                    domain.admobSecondRectangles[Seco.Get<IGlobalData>().GetAdsIndex()].Hide();
                    break;
            }
        }

        public void SetPosition(AdType adType,AdPosition adPosition)
        {
            switch (adType)
            {
                case AdType.Banner:
                    domain.admobBanner.SetPosition(adPosition);
                    break;
                // Positioning applies to the bottom banner only; every other type is ignored.
                default:
                    break;
            }
        }

        public void SetPosition(int x,int y)
        {
            // This overload takes no type and always moves the bottom banner.
            domain.admobBanner.SetPosition(x, y);
        }

        public CustomYieldInstruction LoadInterstitial()
        {
            domain.admobInterstitial.Load();
            // Load does nothing unless the interstitial is idle or finished; the returned wait
            // ends once OnLoaded sets Ready.
            return domain.admobInterstitial.WaitReady();
        }
        public CustomYieldInstruction ShowInterstitial()
        {
            domain.admobInterstitial.ShowAsync();
            // ShowAsync loads if needed and shows once loaded; the wait ends at LookSuccess or
            // LookFailed, so a failed load also releases the caller.
            return domain.admobInterstitial.WaitFinishLooking();
        }
        public AdState GetAdStateCurrent()
        {
            return domain.admobInterstitial.adStateCurrent;
        }

        public CustomYieldInstruction LoadRewardBasedVideo()
        {
            domain.admobRewardBasedVideo.Load();
            return domain.admobRewardBasedVideo.WaitReady();
        }
        public CustomYieldInstruction ShowRewardBasedVideo()
        {
            domain.admobRewardBasedVideo.ShowAsync();
            // The wait ends at LookSuccess only if a reward fired; a close without a reward or
            // leaving the app ends it at LookFailed.
            return domain.admobRewardBasedVideo.WaitFinishLooking();
        }
    }
}
