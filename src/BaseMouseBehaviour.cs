/*
 * Handles pointer clicks unless input is blocked: fires MouseClick, then runs each of the
 * subclass's MouseEvents, as a coroutine when it must wait.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public abstract class BaseMouseBehaviour : MonoBehaviour, IPointerClickHandler
{
	public UnityEvent MouseClick;
	public abstract IMouseEvent[] MouseEvents { get; }

	public void OnPointerClick(PointerEventData eventData)
	{
		if (GeneralSettings.IsBlockInput)
		{
			return;
		}

		MouseClick.Invoke();
		foreach (IMouseEvent mouseEvent in MouseEvents)
		{
			if (mouseEvent.IsWait)
			{
				StartCoroutine(mouseEvent.WaitInvoke());
			}
			else
			{
				mouseEvent.Invoke();
			}
		}
	}
}
