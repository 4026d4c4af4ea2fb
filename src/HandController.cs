/*
 * Animates a hand that offers a cloned item and can take an item back. SetItem stores a template
 * and an offset, and SetNext clones the template under the hand, above ItemPosition. Starting a
 * drag or a mouse press on the clone hides the hand. When auto-drop is on, Show waits for its
 * animation, moves the clone to its drag parent and hides. ReturnItem shows the hand and moves an
 * item to it. After a second it destroys, disables or keeps the item by ReturnType, then raises
 * OnItemInHandEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class HandController : MonoBehaviour
{
    public Transform ItemPosition;
    [SerializeField] private Transform _transform;
    [SerializeField] private AnimationBehaviour _animationBehaviour;
    [SerializeField] private SpriteRenderer _spriteRenderer;
    private GameObject _currentItem;
    private GameObject _cloneItem;
    private bool _isAutoDrop;
    private Vector3 _offset;
    private bool _isShowing;

    private ReturnHandItemType ReturnType;
    public UnityEvent OnItemInHandEvent;


    private void OnEnable()
    {
        Show();
    }
    public void Show()
    {
        // _isShowing makes Show and Hide do nothing when repeated, so several events in a row do
        // not replay the animations.
        if (_isShowing)
        {
            return;
        }
        _isShowing = true;
        _animationBehaviour.PlayFirst();
        if (_isAutoDrop)
        {

            // Runs after the first animation finishes; if no clone exists by then, the hand stays
            // shown.
            StartCoroutine(_animationBehaviour.CheckAnimationDone(() =>
            {
                if (_cloneItem != null)
                {
                    DragBehaviour dragBehaviour = _cloneItem.GetComponent<DragBehaviour>();
                    if (dragBehaviour != null)
                        _cloneItem.transform.SetParent(dragBehaviour.Parent);

                    Hide();
                }
            }));
        }
    }

    public void Hide()
    {
        if (!_isShowing)
        {
            return;
        }
        _isShowing = false;

        _animationBehaviour.PlayLast();
    }
    public void ResetToDefault()
    {
        // Every listener is dropped, including those added by callers, so they must subscribe
        // again after each reset.
        OnItemInHandEvent.RemoveAllListeners();
        if (_currentItem)
        {
            _currentItem = null;
        }
        if (_cloneItem)
        {
            Destroy(_cloneItem);
        }
        _isShowing = false;
        gameObject.SetActive(false);
        ClearChilds();
    }
    public void SetSkin(Sprite sprite)
    {
        _spriteRenderer.sprite = sprite;
    }
    public GameObject SetItem(GameObject item, Vector3 offset, bool isAutoDrop = true)
    {
        _isAutoDrop = isAutoDrop;
        _offset = offset;
        _currentItem = item;
        return SetNext();
    }
    public GameObject SetNext()
    {
        if (!_currentItem)
        {
            return null;
        }

        // Each call makes a new clone under _transform and overwrites _cloneItem; older clones
        // stay as children until ClearChilds removes them.
        _cloneItem = Instantiate(_currentItem, GetItemPosition(), _currentItem.transform.rotation, _transform);
        _cloneItem.SetActive(true);
        DragBehaviour dragBehaviour = _cloneItem.GetComponent<DragBehaviour>();
        MouseDownBehaviour mouseBehaviour = _cloneItem.GetComponent<MouseDownBehaviour>();
        if (dragBehaviour)
        {
            dragBehaviour.OnBeginDragEvent.AddListener(Hide);
        }
        if (mouseBehaviour)
        {
            mouseBehaviour.MouseDown.AddListener(Hide);
        }
        return _cloneItem;
    }
    public void ReturnItem(ReturnHandItemType type = ReturnHandItemType.Destroy, GameObject item = null)
    {
        // When no item is passed, the most recent clone is the one brought back.
        _returnItem = item ?? _cloneItem;
        ReturnType = type;
        StartCoroutine(_ReturnItem());
    }
    private GameObject _returnItem;
    private System.Collections.IEnumerator _ReturnItem()
    {
        if (_returnItem != null)
        {
            // Auto-drop is switched off before Show, so the show animation does not release the
            // item being returned.
            _isAutoDrop = false;
            Show();

            yield return new WaitForSeconds(1f);

            var moveScript = _returnItem.GetComponent<Move>();
            var dragBehaviour = _returnItem.GetComponent<DragBehaviour>();

            if (dragBehaviour)
                dragBehaviour.enabled = false;

            // The item must carry a Move component; its Transform is put under the hand before the
            // move starts.
            moveScript.enabled = true;
            moveScript.Transform.SetParent(_transform);
            moveScript.OnMoveDone.AddListener(() =>
            {
                // Listeners are cleared first, so a later move of the same object does not run the
                // return again.
                moveScript.OnMoveDone.RemoveAllListeners();
                OnItemInHand();
            });
            moveScript.StartMove(GetItemPosition());
        }
    }
    private void OnItemInHand()
    {
        Hide();
        StartCoroutine(_OnItemInHand());
    }
    private System.Collections.IEnumerator _OnItemInHand()
    {
        yield return new WaitForSeconds(1f);
        switch (ReturnType)
        {
            case ReturnHandItemType.Destroy:
                Destroy(_returnItem.gameObject);
                break;
            case ReturnHandItemType.Disable:
                _returnItem.gameObject.SetActive(false);
                break;
            case ReturnHandItemType.Ignore:
                break;
        }
        OnItemInHandEvent.Invoke();
    }

    public void ClearChilds()
    {
        foreach (Transform item in _transform)
        {
            // ItemPosition is skipped, so the anchor that GetItemPosition reads survives the
            // clear.
            if (item != ItemPosition)
            {
                Destroy(item.gameObject);
            }
        }
    }
    private Vector3 GetItemPosition()
    {
        var itemPosition = ItemPosition.position;
        // Raises the point by half the template sprite's height so the item rests on the anchor. A
        // sprite 2 units tall with offset (0, 0.5, 0) lands 1.5 above ItemPosition. The template's
        // sprite is used even when a different item is returned.
        itemPosition.y += _currentItem.GetComponent<SpriteRenderer>().sprite.bounds.extents.y;
        itemPosition += _offset;
        return itemPosition;
    }
}
