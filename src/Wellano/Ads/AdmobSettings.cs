/*
 * ScriptableObject asset, created from the Wellano asset menu, that holds AdMob test device IDs,
 * app IDs per platform, and an enable flag plus Android and iOS unit IDs for each ad type.
 * GetUnitId maps an AdType to one of the stored unit IDs.
 */
using UnityEngine;

namespace Wellano.Ads {
    /// <summary>
    /// Admob の設定を保持する ScriptableObject
    /// </summary>
    [CreateAssetMenu (fileName = "AdmobSettings", menuName = "Wellano/Settings/AdmobSettings")]
    public class AdmobSettings : ScriptableObject {

        /// <summary>
        /// Header only groups the fields in the Unity inspector and does not change any values.
        /// </summary>
        [Header ("Test")]
        public string[] testDeviceIds;
        
        //-----
        [Header ("Common")]
        public string androidAppId;
        public string iOSAppId;
        //-----
        [Header ("Banner")]
        public bool useBanner;
        public string androidBannerUnitId;
        public string iOSBannerUnitId;
        //-----
        [Header ("Rectangle")]
        public bool useRectangle;
        public string androidRectangleUnitId;
        public string iOSRectangleUnitId;
        //-----
        [Header ("Interstitial")]
        public bool useInterstitial;
        public string androidInterstitialUnitId;
        public string iOSInterstitialUnitId;
        //-----
        [Header ("RewardBasedVideo")]
        public bool useRewardBasedVideo;
        public string androidRewardBasedVideoUnitId;
        public string iOSRewardBasedVideoUnitId;

        /// <summary>
        /// Returns only the Android unit IDs, and neither the iOS fields nor the use flags are read
        /// here.
        /// </summary>
        public string GetUnitId(AdType adType) {
            switch(adType) {
                case AdType.Banner:
                    return androidBannerUnitId;
                case AdType.Rectangle:
                    return androidRectangleUnitId;
                case AdType.Interstitial:
                    return androidInterstitialUnitId;
                case AdType.RewardBasedVideo:
                    return androidRewardBasedVideoUnitId;
            }
            // An AdType with no case yields an empty string instead of throwing.
            return string.Empty;
        }
    }    
}
