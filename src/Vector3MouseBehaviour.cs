/*
 * Fires events that carry a configured Vector3, each one immediately or after its own delay, and
 * exposes these handlers to BaseMouseBehaviour as IMouseEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[Serializable]
public class Vector3EventHandler : IMouseEvent
{
	public Vector3 Value;
	public float WaitForSeconds;
	public Vector3Event Event;
	
	public bool IsWait
	{
		get { return WaitForSeconds > 0; }
	}

	public void Invoke()
	{
		Event.Invoke(Value);
	}
	
	public IEnumerator WaitInvoke()
	{
		yield return new WaitForSeconds(WaitForSeconds);

		Invoke();
	}
}

[Serializable]
public class Vector3Event : UnityEvent<Vector3>
{
}

public class Vector3MouseBehaviour : BaseMouseBehaviour
{
	public Vector3EventHandler[] Events;

	private IMouseEvent[] _mouseEvents;
	
	public override IMouseEvent[] MouseEvents
	{
		get
		{
			// The array is built on first access and cached, so later changes to the Events array
			// are not reflected. A null Events array throws here.
			return _mouseEvents ?? (_mouseEvents = Events.Select(x => (IMouseEvent)x).ToArray());
		}
	}
}
