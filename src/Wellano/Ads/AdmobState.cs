/*
 * States for ad progress: load outcome, interstitial viewing outcome, and one combined state
 * running from loading through opening to the viewing result.
 */
using UnityEngine;

namespace Wellano.Ads
{
    public enum LoadingState
    {
        None,
        Loading,
        Loaded,
        Failed,
    }

    public enum ViewingInterstitialState
    {
        None,
        Viewing,
        Success,
    }

    public enum AdState
    {
        None,

        Loading,
        Ready,
        Failed,
        TryOpen,
        Opened,
        
        Looking,
        LookFailed,
        LookSuccess,
    }


}
