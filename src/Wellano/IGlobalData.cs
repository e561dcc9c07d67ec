using UnityEngine;

namespace Wellano
{
    /// <summary>
    /// Which rectangle slot and side the continue dialog uses, and how often the interstitial and
    /// the trap come.
    /// </summary>
    public interface IGlobalData : ISemiSingletonGateway
    {
        int GetAdsIndex();

        bool IsLeft();

        void DecideDirection();

        bool CheckInterstitial();

        bool CheckTrapCount();

        CustomYieldInstruction WaitForShowingTrap();
    }
}
