/*
 * Lets the pointer drag this object through world space, following the pointer plus an offset,
 * optionally clamped to a box and locked per axis. OnBeginDrag records the start position and may
 * detach or reparent the object. OnDrag moves the object only after that start has been accepted.
 * OnEndDrag turns the collider back on, and if no successful drop was reported in between and
 * IsReturnOnFail is set, it blocks input and glides the object back to the start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class DragBehaviour : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public DropzoneType Type;

    [Header("Block")]
    public bool BlockX;
    public bool BlockY;

    [Space(15)]
    public bool BlockByPosition;

    /// <summary>
    /// Used only when BlockByPosition is set: BottomLeftPosition gives the minimum x and y and
    /// TopRightPosition the maximum; z is not clamped.
    /// </summary>
    public Vector3 TopRightPosition;
    public Vector3 BottomLeftPosition;

    [Space(15)]
    [Header("***Events***")]
    public Vector3 DragOffset;
    public bool IsReturnOnFail;
    public UnityEvent OnBeginDragEvent;
    public UnityEvent OnEndDragEvent;
    public UnityEvent OnSccessfullDropEvent;
    public UnityEvent OnDropFailedEvent;
    [HideInInspector]
    public Transform Transform;

    [Space(15)]
    public bool ClearParent = true;
    public bool IsSetParent;
    public bool DisableCollider = true;
    public bool BlockDrag = false;
    public Transform Parent;

    private Camera _camera;

    private Collider2D _collider2D;

    /// <summary>
    /// Set in Start and at each accepted drag start; supplies the depth while dragging and the
    /// target of a return.
    /// </summary>
    private Vector3 _dragPosition;

    /// <summary>
    /// Cleared at each drag start and set by OnSccessfullDrop; OnEndDrag reads it to decide whether
    /// to return.
    /// </summary>
    private bool _isSuccessfullDrop;

    private bool _isReturning;

    public bool IsDragStarted;

    // Use this for initialization
    void Start()
    {
        _camera = Camera.main;
        Transform = GetComponent<Transform>();
        _collider2D = GetComponent<Collider2D>();
        _dragPosition = Transform.position;
    }

    void OnDisable()
    {
        StopAllCoroutines();
        // A return cut short here still releases the input it would have released on arrival.
        if (_isReturning)
        {
            _isReturning = false;
            GameManager.UnblockInput();
        }
        OnEndDragEvent.Invoke();
        IsDragStarted = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (GeneralSettings.IsBlockInput || !IsDragStarted)
        {
            // Drag events that arrive without an accepted OnBeginDrag, for example one that began
            // while input was blocked, are ignored.
            if (!IsDragStarted)
            {
                return;
            }
            OnEndDrag(eventData);
        }

        if (BlockDrag)
        {
            return;
        }

        // The z value is replaced by the start depth plus DragOffset.z, so the object keeps its
        // depth: start z 0 with offset z -1 gives z -1.
        Vector3 dragPosition = _camera.ScreenToWorldPoint(eventData.position);
        dragPosition.z = _dragPosition.z + DragOffset.z;
        dragPosition.x = dragPosition.x + DragOffset.x;
        dragPosition.y = dragPosition.y + DragOffset.y;
        // Clamping comes before the axis locks, so a locked axis keeps its current value even
        // outside the box; with x bounds -2 to 2, a pointer at x 3.5 gives x 2.
        if (BlockByPosition)
        {
            dragPosition.x = Mathf.Clamp(dragPosition.x, BottomLeftPosition.x, TopRightPosition.x);
            dragPosition.y = Mathf.Clamp(dragPosition.y, BottomLeftPosition.y, TopRightPosition.y);
        }

        if (BlockX)
        {
            dragPosition.x = Transform.position.x;
        }
        if (BlockY)
        {
            dragPosition.y = Transform.position.y;
        }
        Transform.position = dragPosition;

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _isSuccessfullDrop = false;
        if (GeneralSettings.IsBlockInput)
        {
            return;
        }

        // With both flags set, the object is detached first and then attached to Parent.
        if (ClearParent)
        {
            Transform.parent = null;
        }
        
        if (IsSetParent)
        {
            Transform.SetParent(Parent);
        }
        

        // The collider stays off for the whole drag and is re-enabled in OnEndDrag.
        if (DisableCollider)
        {
            _collider2D.enabled = false;
        }

        // Recorded after any reparenting, so it is the world position that a failed drop returns
        // to.
        _dragPosition = Transform.position;
        OnBeginDragEvent.Invoke();
        // Set last, so OnDrag ignores events until the begin step has passed the input check.
        IsDragStarted = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {

        if (GeneralSettings.IsBlockInput || !IsDragStarted)
        {
            return;
        }

        // Cleared first, so later OnDrag calls stop moving the object.
        IsDragStarted = false;

        if (!_isSuccessfullDrop)
        {
            if (IsReturnOnFail)
            {
                // Input stays blocked until MoveToPosition reaches the start position.
                GameManager.BlockInput();
                Return();
            }
            
        }
        _collider2D.enabled = true;
        OnEndDragEvent.Invoke();
        
    }

    /// <summary>
    /// Has an effect only between OnBeginDrag and OnEndDrag; while input is blocked it is ignored
    /// and the drop still counts as failed.
    /// </summary>
    public void OnSccessfullDrop()
    {
        if (GeneralSettings.IsBlockInput)
        {
            return;
        }

        _isSuccessfullDrop = true;
        OnSccessfullDropEvent.Invoke();
    }

    /// <summary>
    /// Snaps straight back without the animated return. When input is blocked or no drag is
    /// running, it only clears the drag flag.
    /// </summary>
    public void OnDropFailed()
    {
        _isSuccessfullDrop = false;

        if (GeneralSettings.IsBlockInput || !IsDragStarted)
        {
            IsDragStarted = false;
            return;
        }
        if (IsReturnOnFail)
        {
            Transform.position = _dragPosition;

        }
        OnDropFailedEvent.Invoke();

    }

    public void Return()
    {
        // Lets OnDisable release the input block if the object is disabled during the return.
        _isReturning = true;
        StartCoroutine(MoveToPosition(_dragPosition));
    }

    /// <summary>
    /// Each step moves 10 units per second of frame time, then recurses after one frame-length
    /// wait. The distance check uses the position from before the move: one unit away at 60 fps
    /// takes six moves of about 0.167 before the check snaps and unblocks input.
    /// </summary>
    IEnumerator MoveToPosition(Vector3 destination)
    {
        Vector3 currentPosition = Transform.position;
        Vector3 newPosition = Vector3.MoveTowards(currentPosition, destination, Time.deltaTime * 10);
        Transform.position = newPosition;
        if (Vector3.Distance(currentPosition, destination) < 0.1f)
        {
            Transform.position = destination;
            _isReturning = false;
            GameManager.UnblockInput();
            yield break;
        }
        yield return new WaitForSeconds(Time.deltaTime);
        yield return MoveToPosition(destination);

    }
}
