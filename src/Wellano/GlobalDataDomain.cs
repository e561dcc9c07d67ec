using GoogleMobileAds.Api;
using Wellano.Ads;

namespace Wellano
{
    public class GlobalDataDomain : SemiSingletonDomain<GlobalData>
    {
        /// <summary>
        /// The interstitial comes on every Nth check, the trap on every Nth of its own checks.
        /// </summary>
        public const int INTERSTITIAL_INTERVAL = 3;
        public const int TRAP_INTERVAL = 4;
        public const float TRAP_DELAY_SECONDS = 0.5f;

        public int adsIndex;
        public bool isLeft;
        public int interstitialCount;
        public int trapCount;

        public override void ClearOnAwake()
        {
            adsIndex = 0;
            interstitialCount = 0;
            trapCount = 0;
        }

        public override void ClearOnWarmUp()
        {
        }

        /// <summary>
        /// Picks a side at random and loads the current slot: the first rectangle on that side,
        /// the trap on the other.
        /// </summary>
        public void LoadRectangles()
        {
            isLeft = UnityEngine.Random.Range(0, 2) == 0;
            var firstPosition = isLeft ? AdPosition.BottomLeft : AdPosition.BottomRight;
            var trapPosition = isLeft ? AdPosition.BottomRight : AdPosition.BottomLeft;
            Seco.Get<IAdmob>().LoadRectangles(adsIndex, firstPosition, trapPosition, AdPosition.Center);
        }
    }
}
