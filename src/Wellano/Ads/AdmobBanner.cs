/*
 * Wraps one GoogleMobileAds BannerView and tracks its load state in adStateCurrent, which the
 * view's load events move to Ready or Failed. Create must run before Load, SetPosition, Show or
 * Hide, because they all use bannerView. Load sends a request only from None or Failed and sets
 * Loading. ShowAsync calls Load and then starts a coroutine on the domain's behaviour that waits
 * for Ready and shows the banner. Hide stops that wait and marks the state Failed, and Clear
 * destroys the view and resets the state to None.
 */
using System;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;

namespace Wellano.Ads {
    /// <summary>
    /// Banner Domain
    /// </summary>
    public class AdmobBanner {
        // Membership
        /// <summary>
        /// 親 Domain
        /// </summary>
        private AdmobDomain domain;
        /// <summary>
        /// Admob の バナーView
        /// </summary>
        public BannerView bannerView;
        /// <summary>
        /// 広告の状態
        /// </summary>
        public AdState adStateCurrent;
        /// <summary>
        /// 非同期表示処理
        /// </summary>
        public IEnumerator coroutineShowAsync;
        /// <summary>
        /// 広告ユニットID
        /// </summary>
        public string unitId;

        //-------
        public AdmobBanner (AdmobDomain domain, string unitId) {
            this.domain = domain;
            this.unitId = unitId;

            // 初期化
            Clear();
        }

        /// <summary>
        /// 広告が残っていたらすべてクリアする
        /// </summary>
        public void Clear() {
            // 一度削除する
            if (bannerView != null) {
                bannerView.Destroy();
                // With bannerView null, Show and Hide throw until Create builds a new view.
                bannerView = null;
            }
            // None lets the next Load send a fresh request.
            adStateCurrent = AdState.None;
        }

        /// <summary>
        /// ビューを生成
        /// </summary>
        public void Create(AdSize adSize, AdPosition adPosition) {
            bannerView = new BannerView (this.unitId, adSize, adPosition);
            // The handlers only set adStateCurrent, and ShowAsyncInternal polls that field to
            // decide when to show.
            bannerView.OnAdLoaded += (sender, e) => this.OnLoaded(sender, e);
            bannerView.OnAdFailedToLoad += (sender, e) => this.OnFailedToLoad(sender, e);
        }

        /// <summary>
        /// Needs Create first, because bannerView is not null-checked here.
        /// </summary>
        public void SetPosition(int x, int y) {
            bannerView.SetPosition(x, y);
        }

        /// <summary>
        /// 表示する位置を設定する
        /// </summary>
        public void SetPosition(AdPosition adPosition) {
            bannerView.SetPosition(adPosition);
        }

        /// <summary>
        /// 広告 Requestを追加して、表示準備ができるまで待機
        /// </summary>
        public void Load()
        {
            // Loading and Ready skip the request, so repeated ShowAsync calls send no second
            // request, while a Failed load is retried.
            if(this.adStateCurrent == AdState.None || this.adStateCurrent == AdState.Failed) {
                // Requestを追加
                this.bannerView.LoadAd(domain.CreateAdRequest());
                // Set after LoadAd is called; OnLoaded or OnFailedToLoad later moves it to Ready
                // or Failed.
                this.adStateCurrent = AdState.Loading;
            }
        }

        /// <summary>
        /// 準備できたら表示する
        /// </summary>
        public void Show() {
            // Throws unless a load has finished with Ready, so callers that cannot wait should use
            // ShowAsync.
            if (this.bannerView == null || this.adStateCurrent != AdState.Ready) {
                throw new InvalidOperationException("Banner が存在しない状態で表示非表示を変更しようとしました。");
            }
            this.bannerView.Show();
        }

        /// <summary>
        /// Load・Show という順番で処理
        /// Showはロードが終わったら行われるので、そのタイミングを見計らって Show する
        /// </summary>
        public void ShowAsync() {
            Load();
            // A wait still running from an earlier call is stopped, so Hide can stop the only one.
            if (coroutineShowAsync != null) {
                domain.GetBehaviour().StopCoroutine(coroutineShowAsync);
            }
            coroutineShowAsync = ShowAsyncInternal();
            domain.GetBehaviour().StartCoroutine(coroutineShowAsync);
        }

        /// <summary>
        /// 出現処理(内部用)
        /// </summary>
        private IEnumerator ShowAsyncInternal() {
            // Checked every frame; if the load fails, the state stays Failed and this wait runs
            // until Hide or another ShowAsync stops it.
            yield return new WaitUntil( () => this.adStateCurrent == AdState.Ready);
            Show();
            // Cleared so a later Hide neither stops a finished coroutine nor marks a shown banner
            // Failed.
            coroutineShowAsync = null;
            yield break;
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void Hide() {
            if (this.bannerView == null) {
                throw new InvalidOperationException("Banner が存在しない状態で表示非表示を変更しようとしました。");
            }
            // コルーチン表示処理実行中であれば止める
            if(coroutineShowAsync!=null) {
                domain.GetBehaviour().StopCoroutine(coroutineShowAsync);
                // Failed rather than Loading, so the next Load sends a new request instead of
                // skipping it.
                adStateCurrent = AdState.Failed;
                coroutineShowAsync = null;
            }
            
            // Runs whether or not a wait was pending, so an already shown banner is hidden too.
            this.bannerView.Hide();
        }

        #region private
        private void OnLoaded(object sender, EventArgs args)
        {
            this.adStateCurrent = AdState.Ready;
        }

        /// <summary>
        /// The error details in args are ignored, and only the state changes.
        /// </summary>
        private void OnFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            this.adStateCurrent = AdState.Failed;
        }

        #endregion
    }
}
