/*
 * Plugs the ad setup into the semi-singleton lifecycle. Warm-up yields on the domain's Setup
 * coroutine, so it ends only once settings are loaded and the ads are created.
 */
using System.Collections;

namespace Wellano.Ads
{
    [ExecutionOrderAfter(WellanoDef.CORE_EXECUTION_ORDER_KEY, new System.Type[] { typeof(Wellano.Noah) })]
    public class Admob : SemiSingletonBehaviour<Admob, AdmobDomain, AdmobGateway>
    {
        protected override void AwakeSemiSingleton()
        {

        }

        protected override IEnumerator WarmUpSemiSingleton()
        {
            yield return domain.Setup();

        }

        protected override void StartSemiSingleton()
        {

        }

        protected override void OnDestroySemiSingleton()
        {

        }
    }
}
