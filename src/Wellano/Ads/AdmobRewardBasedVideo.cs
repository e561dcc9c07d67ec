/*
 * Wraps the SDK's shared reward-based video object and tracks its progress in adStateCurrent
 * through the attached event handlers. The constructor only resets state, so Create must run
 * before Load or Show, because Create takes RewardBasedVideoAd.Instance and subscribes the
 * handlers. A view ends as LookSuccess only when OnRewarded fires; closing without a reward or
 * leaving the app ends it as LookFailed. ShowAsync loads if needed and shows from a coroutine on
 * the owning behaviour.
 */
using System;
using System.Collections;
using UnityEngine;
using GoogleMobileAds.Api;

namespace Wellano.Ads
{
    public class AdmobRewardBasedVideo
    {
        private AdmobDomain domain;
        public RewardBasedVideoAd rewardBasedVideo;
        public AdState adStateCurrent;
        public string unitId;
        public IEnumerator coroutineShowAsync;

        public AdmobRewardBasedVideo(AdmobDomain domain, string unitId)
        {
            this.domain = domain;
            this.unitId = unitId;
            // Clear has nothing to detach yet but resets the state to None, which lets the first
            // Load through.
            Clear();
        }

        public void Clear()
        {
            // The shared instance is not destroyed, only unsubscribed and dropped, and the state
            // goes back to None.
            if (rewardBasedVideo != null)
            {
                rewardBasedVideo.OnAdLoaded -= OnLoaded;
                rewardBasedVideo.OnAdFailedToLoad -= OnFailedToLoad;
                rewardBasedVideo.OnAdOpening -= OnOpened;
                rewardBasedVideo.OnAdStarted -= OnStarted;
                rewardBasedVideo.OnAdRewarded -= OnRewarded;
                rewardBasedVideo.OnAdClosed -= OnClosed;
                rewardBasedVideo.OnAdLeavingApplication -= OnLeftApplication;
                rewardBasedVideo = null;
            }
            adStateCurrent = AdState.None;
        }

        public void Create()
        {
            // Instance is the SDK's single shared object, not a new ad per load, which is why Load
            // passes the unit id with each request.
            rewardBasedVideo = RewardBasedVideoAd.Instance;
            rewardBasedVideo.OnAdLoaded += OnLoaded;
            rewardBasedVideo.OnAdFailedToLoad += OnFailedToLoad;
            rewardBasedVideo.OnAdOpening += OnOpened;
            rewardBasedVideo.OnAdStarted += OnStarted;
            rewardBasedVideo.OnAdRewarded += OnRewarded;
            rewardBasedVideo.OnAdClosed += OnClosed;
            rewardBasedVideo.OnAdLeavingApplication += OnLeftApplication;
        }

        public void Load()
        {
            // Only idle or finished states start a request; Loading, Ready, TryOpen and Opened
            // ignore the call.
            if (adStateCurrent == AdState.None || adStateCurrent == AdState.Failed || adStateCurrent == AdState.LookFailed || adStateCurrent == AdState.LookSuccess)
            {
                rewardBasedVideo.LoadAd(domain.CreateAdRequest(), unitId);
                adStateCurrent = AdState.Loading;
            }
        }

        public void Show()
        {
            if ( rewardBasedVideo == null || adStateCurrent != AdState.Ready ) { throw new InvalidOperationException("Banner が存在しない状態で表示非表示を変更しようとしました。"); }
            rewardBasedVideo.Show();
            adStateCurrent = AdState.TryOpen;
        }

        public void ShowAsync()
        {
            // Load comes first, so an idle or finished video is requested, while a Ready one is
            // shown without a new request.
            Load();
            coroutineShowAsync = ShowAsyncInternal();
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

        private void OnLoaded(object sender, EventArgs args)
        {
            adStateCurrent = AdState.Ready;
        }
        private void OnFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            adStateCurrent = AdState.Failed;
        }
        private void OnOpened(object sender, EventArgs args)
        {
            adStateCurrent = AdState.Opened;
        }
        private void OnStarted(object sender, EventArgs args)
        {
            // Playback start moves the state back to Loading, which keeps both Wait methods
            // waiting and makes Load ignore new requests until the view ends.
            adStateCurrent = AdState.Loading;
        }
        /// <summary>
        /// Closing ends the view as LookFailed unless OnRewarded has already set LookSuccess.
        /// </summary>
        private void OnClosed(object sender, EventArgs args)
        {
            // Example: Opened, Started (Loading), Rewarded (LookSuccess), Closed keeps
            // LookSuccess; Opened, Started (Loading), Closed gives LookFailed.
            if (adStateCurrent != AdState.LookSuccess)
            {
                adStateCurrent = AdState.LookFailed;
            }
        }
        private void OnRewarded(object sender, Reward args)
        {
            string type = args.Type;
            double amount = args.Amount;
            adStateCurrent = AdState.LookSuccess;
        }
        private void OnLeftApplication(object sender, EventArgs args)
        {
            // Leaving the app counts as a failed view here, even if a reward has already set
            // LookSuccess.
            adStateCurrent = AdState.LookFailed;
        }
    }
}
