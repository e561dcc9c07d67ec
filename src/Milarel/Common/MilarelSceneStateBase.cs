namespace Milarel.Common
{
	using RenmeTra.FsmSystem.State;
	using UnityEngine;

	public abstract class MilarelSceneStateBase : StateBase
	{
		private bool leaving;

		/// <summary>
		/// Plays the sound effect, fades out and starts the next scene; only the first call counts.
		/// </summary>
		protected void LeaveScene (AudioClip se, string nextScenePrefabPath, object nextSceneParameter = null)
		{
			if (leaving)
			{
				return;
			}
			leaving = true;
			var facilitator = GetScene<MilarelSceneBase> ().MilarelGameFacilitator;
			facilitator.GetAudioManager ().PlaySe (se);
			facilitator.FadeModule.FadeOut (() =>
			{
				facilitator.StartScene (nextScenePrefabPath, nextSceneParameter);
			});
		}
	}
}
