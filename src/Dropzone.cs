using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class Dropzone : MonoBehaviour, IDropHandler
{
    public DropzoneType Type;
    public DragBehaviour DragItem;
    public UnityEvent OnDropEvent;

    /// <summary>
    /// Takes only items of this zone's type. Listeners run before the item hears of the drop, so
    /// a listener that raises the item's event itself and blocks input (Basket) makes
    /// OnSccessfullDrop return early and the event is raised once.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        if (eventData.pointerDrag == null)
            return;

        var dragItem = eventData.pointerDrag.GetComponent<DragBehaviour>();
        if (dragItem == null || dragItem.Type != Type)
            return;

        DragItem = dragItem;
        OnDropEvent.Invoke();
        // The local is used because a listener may already have called Reset.
        dragItem.OnSccessfullDrop();
    }

    public void Reset()
    {
        DragItem = null;
    }

    public void SetActiveDragItem(bool isActive)
    {
        DragItem.gameObject.SetActive(isActive);
    }
}
