using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Milarel.UI.RunScene.Controller
{
	/// <summary>
	/// A touch area of a controller: passes on where it is pressed, dragged and released.
	/// </summary>
	public class TouchArea : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		public event Action<Vector2> OnPressEvent;
		public event Action<Vector2> OnDragEvent;
		public event Action<Vector2> OnReleaseEvent;

		public void OnPointerDown(PointerEventData eventData)
		{
			OnPressEvent?.Invoke(eventData.position);
		}

		public void OnDrag(PointerEventData eventData)
		{
			OnDragEvent?.Invoke(eventData.position);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			OnReleaseEvent?.Invoke(eventData.position);
		}
	}
}
