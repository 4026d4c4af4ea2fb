/*
 * Receives items dropped on a Dropzone and flies each one into the next slot of the basket, first
 * to a staging point and then onto the slot's position and rotation. Drops are ignored while input
 * is blocked or a flight is running. Input is blocked for the flight and unblocked afterwards,
 * when scene progress is advanced. The slot list is rebuilt from Items whenever the linked Reset
 * fires.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Basket : MonoBehaviour
{
    public GameObject Arrow;
    public List<Reset> Items;
    public Dropzone Dropzone;
    public Reset Reset;
    public BaseSceneManager SceneManager;
    public Transform MovePosition;

    private List<Transform> _items;
    private AnimationCurve _moveCurve;
    private AnimationCurve _rotationCurve;

    private bool _isMove;

    private void Start()
    {
        _moveCurve = CurvesHolder.GetCurve(CurveType.Move);
        _rotationCurve = CurvesHolder.GetCurve(CurveType.Rotation);

        Dropzone.OnDropEvent.AddListener(OnDrop);
        Reset.OnReset.AddListener(ResetToDefault);

        ResetToDefault();
    }

    public void ActivateArrow()
    {
        Arrow.gameObject.SetActive(true);
    }

    public void DeactivateArrow()
    {
        Arrow.gameObject.SetActive(false);
    }

    public void ResetToDefault()
    {
        DeactivateArrow();
        // This is a copy of the slot order that OnDrop consumes; Items itself is left intact, so a
        // reset restores every slot.
        _items = Items.Select(x => x.transform).ToList();
        _isMove = false;
    }

    private void OnDrop()
    {
        if(GeneralSettings.IsBlockInput || _isMove)
            return;
        
        DeactivateArrow();
        if (Dropzone.DragItem == null)
        {
            Debug.Log("DragItem is null");
            return;
        }

        // The last slot is never removed, so every drop past the list's end reuses it: with three
        // slots, drops one to three go to slots 0, 1 and 2, and a fourth goes to slot 2 again.
        if (_items.Count > 0)
        {
            var item = _items.First();
            if (_items.Count > 1)
                _items.Remove(item);

            GameManager.BlockInput();
            _isMove = true;
            Dropzone.DragItem.OnSccessfullDropEvent.Invoke();
            StartCoroutine(MoveToBasket(Dropzone.DragItem.Transform, item, 1f));
        }
    }

    private IEnumerator MoveToBasket(Transform objectTransform, Transform target, float duration)
    {
        yield return AnimateMove(objectTransform, MovePosition, 0.3f);
        yield return AnimateMoveAndRotation(objectTransform, target, 0.3f);
        
        GameManager.UnblockInput();
        SceneManager.UpdateProgress();
        _isMove = false;
    }

    private IEnumerator AnimateMove(Transform objectTransform, Transform target, float duration)
    {
        var time = 0f;
        Vector3 startPos = objectTransform.position;
        Vector3 endPos = target.position;

        // Time is advanced before the curve is evaluated and Clamp01 caps the ratio, so the frame
        // that passes the duration sets the curve's end value; LerpUnclamped lets curve values
        // outside 0..1 overshoot the endpoints.
        while (time <= duration)
        {
            time += Time.deltaTime;
            var linearT = Mathf.Clamp01(time / duration);
            var curveT = _moveCurve.Evaluate(linearT);

            objectTransform.position = Vector3.LerpUnclamped(startPos, endPos, curveT);

            yield return null;
        }
    }

    private IEnumerator AnimateMoveAndRotation(Transform objectTransform, Transform target, float duration)
    {
        var time = 0f;
        Vector3 startPos = objectTransform.position;
        Vector3 endPos = target.position;

        Quaternion startRot = Quaternion.Euler(objectTransform.rotation.eulerAngles);
        Quaternion endRot = Quaternion.Euler(target.rotation.eulerAngles);

        while (time <= duration)
        {
            time += Time.deltaTime;
            var linearT = Mathf.Clamp01(time / duration);
            var curveT = _rotationCurve.Evaluate(linearT);

            objectTransform.rotation = Quaternion.SlerpUnclamped(startRot, endRot, curveT);
            objectTransform.position = Vector3.LerpUnclamped(startPos, endPos, curveT);

            yield return null;
        }
    }
}
