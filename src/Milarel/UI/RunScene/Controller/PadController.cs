using System;
using RenmeTra.UI;
using UnityEngine;

namespace Milarel.UI.RunScene.Controller
{
	/// <summary>
	/// On-screen pad: a move area that works as a stick from where it is pressed, and a jump area.
	/// </summary>
	public class PadController : AnimatorUiBase
	{
		public enum ControllEventTypes
		{
			BeginUp,
			FinishUp
		}

		[SerializeField]
		private TouchArea moveArea;

		[SerializeField]
		private TouchArea jumpArea;

		[SerializeField]
		private GameObject moveController;

		/// <summary>
		/// Canvas units the stick goes from the pressed point for a full tilt.
		/// </summary>
		[SerializeField]
		private float moveRadius = 100f;

		private Vector2 canvasPerScreen = Vector2.one;

		private Vector2 movePressedPosition;

		public event Action<ControllEventTypes> OnControllEvent;

		public bool NowMoving { get; private set; }

		/// <summary>
		/// -1 (left) to 1 (right).
		/// </summary>
		public float PointerTiltForMove { get; private set; }

		/// <summary>
		/// Maps screen points into canvas units of the reference resolution.
		/// </summary>
		public void Initialize(Vector2 screenReferenceResolution)
		{
			canvasPerScreen = new Vector2(screenReferenceResolution.x / Screen.width, screenReferenceResolution.y / Screen.height);
		}

		public void ShowMoveController()
		{
			moveController.SetActive(true);
		}

		public void HideMoveController()
		{
			moveController.SetActive(false);
		}

		protected override void OnAwakeUI()
		{
			moveArea.OnPressEvent += position =>
			{
				NowMoving = true;
				movePressedPosition = ToCanvas(position);
				PointerTiltForMove = 0f;
			};
			moveArea.OnDragEvent += position =>
			{
				PointerTiltForMove = Mathf.Clamp((ToCanvas(position).x - movePressedPosition.x) / moveRadius, -1f, 1f);
			};
			moveArea.OnReleaseEvent += position =>
			{
				NowMoving = false;
				PointerTiltForMove = 0f;
			};
			jumpArea.OnPressEvent += position => OnControllEvent?.Invoke(ControllEventTypes.BeginUp);
			jumpArea.OnReleaseEvent += position => OnControllEvent?.Invoke(ControllEventTypes.FinishUp);
		}

		private Vector2 ToCanvas(Vector2 screenPosition)
		{
			return new Vector2(screenPosition.x * canvasPerScreen.x, screenPosition.y * canvasPerScreen.y);
		}
	}
}
