/*
 * Drags a transform horizontally to follow the pointer's world-space x. On release it fires
 * OnEndDragEvent, so a listener such as ShopManager can snap to a page. The Return coroutine
 * smooth-damps the transform toward a target, and dragging is ignored while _isReturn is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopScroll : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	[HideInInspector]
	public UnityEvent OnEndDragEvent; 
	
	public Transform Transform;
	public float Speed = 1f;
	
	private Camera _camera;
	private Vector3 _lastDragPosition = Vector3.zero;

	public float smoothTime = 0.3F;
	private Vector3 velocity = Vector3.zero;

	private float _startX;
	private float _endX;

	private bool _isReturn;

	void Start()
	{
		_camera = Camera.main;
		Transform = GetComponent<Transform>();
	}

	/// <summary>
	/// Moves by the change in the pointer's world x since the last event, scaled by Speed. For
	/// example, a pointer moving from 1.0 to 1.4 with Speed 1 shifts x by 0.4. Only x is written; y
	/// and z keep their current values.
	/// </summary>
	public void OnDrag(PointerEventData eventData)
	{
		if (_isReturn)
		{
			return;
		}
		
		var localPosition = Transform.position;

		var worldPosition = GetCurrentWorldPosition(eventData);

		var delta = -1 * (_lastDragPosition.x - worldPosition.x);

		localPosition.x += delta * Speed;

		SetX(Transform, localPosition);

		_lastDragPosition = worldPosition;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// Seeds the last position so that the first OnDrag delta is measured from where the drag
		// began, not from zero.
		_lastDragPosition = GetCurrentWorldPosition(eventData);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		_lastDragPosition = Vector3.zero;
		
		OnEndDragEvent.Invoke();
	}

	private Vector3 GetCurrentWorldPosition(PointerEventData eventData)
	{
		return _camera.ScreenToWorldPoint(eventData.position);
	}
	
	IEnumerator Return(Vector3 targetPosition, bool isReturnToStart)
	{
		Debug.Log(targetPosition);
		targetPosition.z = Transform.position.z;
		
		var result = Vector3.SmoothDamp(Transform.position, targetPosition, ref velocity, smoothTime);
		SetX(Transform, result);

		yield return new WaitForSeconds(Time.deltaTime);
		
		// The check is one-sided: any x at or below target + 0.01 counts as arrival. Local x then
		// snaps to _startX or _endX, and dragging is allowed again.
		if (Transform.position.x - targetPosition.x <= 0.01f)
		{
			if (isReturnToStart)
			{
				targetPosition.x = _startX;
			}
			else
			{
				targetPosition.x = _endX;
			}
			
			SetLocalX(Transform, targetPosition);

			_isReturn = false;
		}
		else
		{
			StartCoroutine(Return(targetPosition, isReturnToStart));
		}
	}

	void SetX(Transform objTransform, Vector3 position)
	{
		var originPosition = objTransform.position;
		originPosition.x = position.x;

		objTransform.position = originPosition;
	}
	
	void SetLocalX(Transform objTransform, Vector3 position)
	{
		var originPosition = objTransform.localPosition;
		originPosition.x = position.x;

		objTransform.localPosition = originPosition;
	}
}
