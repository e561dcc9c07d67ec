using System.Collections;
using Wellano.Ads;

namespace Wellano
{
    /// <summary>
    /// Ordered after Admob in the Core category: it loads the first rectangle slot once Admob is
    /// ready.
    /// </summary>
    [ExecutionOrderAfter(WellanoDef.CORE_EXECUTION_ORDER_KEY, typeof(Admob))]
    public class GlobalData : SemiSingletonBehaviour<GlobalData, GlobalDataDomain, GlobalDataGateway>
    {
        protected override void AwakeSemiSingleton()
        {
        }

        protected override IEnumerator WarmUpSemiSingleton()
        {
            yield return Seco.WaitReady<IAdmob>();
        }

        protected override void StartSemiSingleton()
        {
            domain.LoadRectangles();
        }

        protected override void OnDestroySemiSingleton()
        {
        }
    }
}
