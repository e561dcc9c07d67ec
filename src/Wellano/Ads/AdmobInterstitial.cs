/*
 * Wraps one interstitial ad and tracks its progress in adStateCurrent. The SDK event handlers move
 * it from Loading to Ready or Failed, and after Show sets TryOpen, on to Opened and LookSuccess.
 * Each Load throws the old ad away and builds a new one with fresh handlers. ShowAsync runs a
 * coroutine on the owning behaviour, and callers poll WaitReady or WaitFinishLooking to follow the
 * result.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections;
using UnityEngine;

namespace Wellano.Ads
{
    public class AdmobInterstitial
    {
        private AdmobDomain domain;
        public InterstitialAd interstitial;
        public AdState adStateCurrent;
        public string unitId;
        public IEnumerator coroutineShowAsync;

        public AdmobInterstitial(AdmobDomain domain, string unitId)
        {
            this.domain = domain;
            this.unitId = unitId;
            // On a new instance Clear finds no ad and does nothing; Setup then builds the ad so it
            // exists before the first Load.
            Clear();
            Setup();
        }

        public void Clear()
        {
            // Handlers are detached before Destroy so events from the old ad no longer reach this
            // wrapper; unlike the reward-video wrapper, adStateCurrent is left unchanged.
            if (interstitial != null)
            {
                interstitial.OnAdLoaded -= OnLoaded;
                interstitial.OnAdFailedToLoad -= OnFailedToLoad;
                interstitial.OnAdOpening -= OnOpened;
                interstitial.OnAdClosed -= OnClosed;
                interstitial.OnAdLeavingApplication -= OnLeftApplication;
                interstitial.Destroy();
                interstitial = null;
            }
        }

        public void Setup()
        {
            interstitial = new InterstitialAd(unitId);
            interstitial.OnAdLoaded += OnLoaded;
            interstitial.OnAdFailedToLoad += OnFailedToLoad;
            interstitial.OnAdOpening += OnOpened;
            interstitial.OnAdClosed += OnClosed;
            interstitial.OnAdLeavingApplication += OnLeftApplication;
        }

        public void Load()
        {
            // A new request starts only from an idle or finished state; during Loading, Ready,
            // TryOpen or Opened the call does nothing, so ShowAsync on an already loaded ad shows
            // it without reloading.
            if (adStateCurrent == AdState.None || adStateCurrent == AdState.Failed || adStateCurrent == AdState.LookFailed || adStateCurrent == AdState.LookSuccess)
            {
                Clear();
                Setup();
                interstitial.LoadAd(domain.CreateAdRequest());
                adStateCurrent = AdState.Loading;
            }
        }

        public bool Show()
        {
            if ( interstitial == null || adStateCurrent != AdState.Ready ) { throw new InvalidOperationException("Banner が存在しない状態で表示非表示を変更しようとしました。"); }
            interstitial.Show();
            adStateCurrent = AdState.TryOpen;
            return false;
        }

        public void ShowAsync()
        {
            Load();
            coroutineShowAsync = ShowAsyncInternal();
            // The coroutine runs on the Admob behaviour, so it stops if that object is destroyed
            // or its GameObject is deactivated.
            domain.GetBehaviour().StartCoroutine(coroutineShowAsync);
        }

        private IEnumerator ShowAsyncInternal()
        {
            // A load failure ends the view as LookFailed without Show, so WaitFinishLooking
            // completes.
            yield return new WaitUntil(() => adStateCurrent == AdState.Ready || adStateCurrent == AdState.Failed);
            if (adStateCurrent == AdState.Failed)
            {
                adStateCurrent = AdState.LookFailed;
            }
            else
            {
                Show();
            }
            // Cleared when the coroutine ends, so a non-null field means a show is still waiting
            // for its load.
            coroutineShowAsync = null;
        }

        public CustomYieldInstruction WaitReady()
        {
            return new WaitUntil(() =>
            {
                return adStateCurrent == AdState.Ready;
            });
        }

        public CustomYieldInstruction WaitFinishLooking()
        {
            return new WaitUntil(() =>
            {
                return adStateCurrent == AdState.LookFailed || adStateCurrent == AdState.LookSuccess;
            });
        }

        public void OnLoaded(object sender, EventArgs args)
        {
            adStateCurrent = AdState.Ready;
        }
        public void OnFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            adStateCurrent = AdState.Failed;
        }
        public void OnOpened(object sender, EventArgs args)
        {
            adStateCurrent = AdState.Opened;
        }
        /// <summary>
        /// Closing and leaving the app both count as a completed view, which ends
        /// WaitFinishLooking.
        /// </summary>
        public void OnClosed(object sender, EventArgs args)
        {
            adStateCurrent = AdState.LookSuccess;
        }
        public void OnLeftApplication(object sender, EventArgs args)
        {
            adStateCurrent = AdState.LookSuccess;
        }
    }
}
