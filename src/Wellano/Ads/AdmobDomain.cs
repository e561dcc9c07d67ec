/*
 * Holds the loaded settings and every ad object that the gateway and ad wrappers share.
 * ClearOnAwake destroys views left from an earlier awake and makes fresh two-slot rectangle
 * arrays. Setup must follow it, because it fills those arrays: it loads the settings, initializes
 * the ads SDK with the app id, then builds only the ad kinds whose use flag is set. The wrappers
 * call CreateAdRequest for each load.
 */
using DG.Tweening;
using GoogleMobileAds.Api;
using System.Collections;

namespace Wellano.Ads
{
    public class AdmobDomain : SemiSingletonDomain<Ads.Admob>
    {
        public ResourceHandle<AdmobSettings> admobSettings;
        public AdmobBanner admobBanner;
        /// <summary>
        /// Slot i of this array goes with slot i of the trap and second arrays; Setup and
        /// LoadRectangles always fill and reload the three at the same index.
        /// </summary>
        public AdmobBanner[] admobFirstRectangles;
        public AdmobBanner[] admobTrapRectangles;
        public AdmobBanner[] admobSecondRectangles;
        public AdmobInterstitial admobInterstitial;
        public AdmobRewardBasedVideo admobRewardBasedVideo;

        public override void ClearOnAwake()
        {
            if (admobBanner != null)
            {
                admobBanner.Clear();
                admobBanner = null;
            }
            // Views from an earlier awake are destroyed before the slots are rebuilt.
            foreach (var rectangles in new[] { admobFirstRectangles, admobTrapRectangles, admobSecondRectangles })
            {
                // A null array before the first Setup counts as empty, and ?. skips slots left
                // null when rectangles are disabled.
                foreach (var rectangle in rectangles ?? new AdmobBanner[0])
                {
                    rectangle?.Clear();
                }
            }
            // Setup sizes its loop by the first array's length, so all three lengths must match.
            admobFirstRectangles = new AdmobBanner[2];
            admobTrapRectangles = new AdmobBanner[2];
            admobSecondRectangles = new AdmobBanner[2];
            if (admobInterstitial != null)
            {
                admobInterstitial.Clear();
                admobInterstitial = null;
            }
            if (admobRewardBasedVideo != null)
            {
                admobRewardBasedVideo.Clear();
                admobRewardBasedVideo = null;
            }
            if (admobSettings != null) { admobSettings.Dispose(); }
        }

        public override void ClearOnWarmUp()
        {
            
        }

        public IEnumerator Setup()
        {
            // ロード
            admobSettings = Seco.Get<INoah>().Load("Wellano/AdmobSettings", new ResourcesLoader<AdmobSettings>());
            // Every flag and unit id below is read from this resource, so it must be ready first.
            yield return admobSettings.WaitReady();

            // Adsの初期化
            MobileAds.Initialize(GetAppId());

            // 作成
            if (admobSettings.GetResource().useBanner)
            {
                admobBanner = new AdmobBanner(this, admobSettings.GetResource().GetUnitId(AdType.Banner));
                // Only the bottom banner gets a view here; rectangle slots are constructed without
                // one until the gateway's LoadRectangles creates them.
                admobBanner.Create(AdSize.Banner, AdPosition.Bottom);
            }
            // 長方形
            if (admobSettings.GetResource().useRectangle)
            {
                for (int i = 0; i < admobFirstRectangles.Length; i++)
                {
                    admobFirstRectangles[i] = new AdmobBanner(this, admobSettings.GetResource().GetUnitId(AdType.Rectangle));
                    admobTrapRectangles[i] = new AdmobBanner(this, admobSettings.GetResource().GetUnitId(AdType.Rectangle));
                    admobSecondRectangles[i] = new AdmobBanner(this, admobSettings.GetResource().GetUnitId(AdType.Rectangle));
                }
            }
            if (admobSettings.GetResource().useInterstitial)
            {
                admobInterstitial = new AdmobInterstitial(this, admobSettings.GetResource().GetUnitId(AdType.Interstitial));
            }
            if (admobSettings.GetResource().useRewardBasedVideo)
            {
                admobRewardBasedVideo = new AdmobRewardBasedVideo(this, admobSettings.GetResource().GetUnitId(AdType.RewardBasedVideo));
                admobRewardBasedVideo.Create();
            }
        }

        public AdRequest CreateAdRequest()
        {
            return new AdRequest.Builder().Build();
        }

        private string GetAppId()
        {
            return admobSettings.GetResource().androidAppId;
        }
    }
}
