/*
 * Exposes GlobalDataDomain's fields through IGlobalData; each Check call bumps its counter before
 * testing it, so with an interval of 3 the third, sixth and ninth calls return true.
 */
using UnityEngine;

namespace Wellano
{
    public class GlobalDataGateway : SemiSingletonGateway<GlobalDataDomain>, IGlobalData
    {
        public int GetAdsIndex()
        {
            return domain.adsIndex;
        }

        public bool IsLeft()
        {
            return domain.isLeft;
        }

        /// <summary>
        /// Moves to the other slot and loads it on a new side.
        /// </summary>
        public void DecideDirection()
        {
            // 0 and 1 swap into each other, so the two slots alternate.
            domain.adsIndex = 1 - domain.adsIndex;
            domain.LoadRectangles();
        }

        public bool CheckInterstitial()
        {
            domain.interstitialCount++;
            return domain.interstitialCount % GlobalDataDomain.INTERSTITIAL_INTERVAL == 0;
        }

        public bool CheckTrapCount()
        {
            domain.trapCount++;
            return domain.trapCount % GlobalDataDomain.TRAP_INTERVAL == 0;
        }

        public CustomYieldInstruction WaitForShowingTrap()
        {
            // The deadline is fixed when this is called and uses scaled time.
            var showTime = Time.time + GlobalDataDomain.TRAP_DELAY_SECONDS;
            return new WaitUntil(() => Time.time >= showTime);
        }
    }
}
