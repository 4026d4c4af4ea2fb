/*
 * Routes a UI pointer click to callbacks set in the inspector: a plain event, an event that
 * carries the PointerEventData, and a list of handlers that each fire at once or after their own
 * delay. Clicks are dropped while global input is blocked, unless the behaviour opts out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[Serializable]
public class MouseDownEventHandler : IMouseEvent
{
	public float WaitForSeconds;
	public UnityEvent Event;

	public bool IsWait
	{
		get { return WaitForSeconds > 0; }
	}

	public void Invoke()
	{
		Event.Invoke();
	}

	public IEnumerator WaitInvoke()
	{
		yield return new WaitForSeconds(WaitForSeconds);

		Invoke();
	}
}

[Serializable]
public class MouseDownWithData : UnityEvent<PointerEventData>
{
}

[Serializable]
public class MouseDownBehaviour : MonoBehaviour, IPointerClickHandler
{
	public bool IsIgnoreInputBlock;
	public bool IsBlockOnClick;
	public UnityEvent MouseDown;
	public MouseDownWithData MouseDownWithData;

	public List<MouseDownEventHandler> Events;

	public void OnPointerClick(PointerEventData eventData)
    {
	    // The global block is checked only when IsIgnoreInputBlock is false, so an opted-out
	    // object still reacts while input is blocked.
	    if (!IsIgnoreInputBlock)
	    {
		    if (GeneralSettings.IsBlockInput)
		    {
			    return;
			}
	    }
	    
        MouseDown.Invoke();
        MouseDownWithData.Invoke(eventData);
        
        foreach (var eventHandler in Events)
        {
	        // Delayed handlers run as coroutines on this behaviour, so they stop if its GameObject
	        // is deactivated before the delay ends.
	        if (eventHandler.IsWait)
	        {
		        StartCoroutine(eventHandler.WaitInvoke());
	        }
	        else
	        {
		        eventHandler.Invoke();
	        }
        }
	}
}
