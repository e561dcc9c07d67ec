// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): nothing is drawn and no network is used;
// as in the SDK, every event comes on a later frame, never inside the call.
using System;
using UnityEngine.StandIn;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
        public static readonly AdSize MediumRectangle = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        /// <summary>
        /// Fixed here; the SDK gives the reward type and amount set for the ad unit.
        /// </summary>
        public string Type { get; set; } = "coins";
        public double Amount { get; set; } = 1;
    }

    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public class BannerView
    {
        bool destroyed, loaded, visible = true;

        /// <summary>
        /// The ad unit ID and size are ignored here; the SDK requests an ad of that size for that
        /// unit.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            Position = position;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>Stand-in only: whether the ad is on screen (loaded and not hidden), and where.</summary>
        public bool IsShown => loaded && visible && !destroyed;
        public AdPosition Position { get; private set; }
        public (int x, int y)? PixelPosition { get; private set; }

        /// <summary>
        /// Every load succeeds here, so OnAdFailedToLoad is never raised; the SDK raises it when no
        /// ad comes back.
        /// </summary>
        public void LoadAd(AdRequest request) => Player.Later(() =>
        {
            if (!destroyed)
            {
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }
        });

        public void Show() => visible = true;

        public void Hide() => visible = false;

        public void Destroy() => destroyed = true;

        public void SetPosition(AdPosition adPosition)
        {
            Position = adPosition;
            PixelPosition = null;
        }

        public void SetPosition(int x, int y) => PixelPosition = (x, y);
    }

    public class InterstitialAd
    {
        bool destroyed;

        public InterstitialAd(string adUnitId)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request) => Later(() => OnAdLoaded?.Invoke(this, EventArgs.Empty));

        /// <summary>Opens on the next frame and closes on the frame after.</summary>
        public void Show() => Later(() =>
        {
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            // Closes by itself here; in the SDK the close comes when the user dismisses the ad.
            Later(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        });

        public void Destroy() => destroyed = true;

        void Later(Action raise) => Player.Later(() =>
        {
            if (!destroyed)
            {
                raise();
            }
        });
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId) => Player.Later(() => OnAdLoaded?.Invoke(this, EventArgs.Empty));

        /// <summary>Opening, started, rewarded and closed, one a frame from the next.</summary>
        public void Show() => Player.Later(() =>
        {
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Player.Later(() =>
            {
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                Player.Later(() =>
                {
                    OnAdRewarded?.Invoke(this, new Reward());
                    Player.Later(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
                });
            });
        });
    }
}
