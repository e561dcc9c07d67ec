namespace Milarel.Common
{
	using RenmeTra.FsmSystem.State;

	public abstract class MilarelSceneStateBase : StateBase
	{
	}
}
