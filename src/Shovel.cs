/*
 * Runs the shovel's dig-then-throw cycle. Dragged over a "Hole", Dig starts the dig animation, and
 * CheckAnimationDone polls until the animator reaches a state tagged "Dirt". It then marks the
 * shovel as carrying dirt and raises both dig events. Carrying dirt over "Earth" runs Trow, which
 * moves and shrinks the shovel onto that dropzone's stored position, fires the dropzone's drop
 * event and hides the shovel. When the shovel is enabled again, OnEnable clears the dirt and sends
 * it back with MoveScript, or with EndMoveScript once End has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class GameObjectEvent : UnityEvent<GameObject>
{
}

/// <summary>
/// Pairs a dropzone object with the world position the shovel travels to when throwing onto it.
/// </summary>
[System.Serializable]
public class ShovelDropzone
{
    public GameObject Dropzone;
    public Vector3 Position;
}

public class Shovel : MonoBehaviour
{
    public List<ShovelDropzone> Dropzones;
    public GameObject[] EarthHint;
    public Move MoveScript;
    public Animator Animator;
    public Collider2D Collider2D;
    public DragBehaviour DragBehaviour;
    public Move EndMoveScript;
    public UnityEvent OnDigDone;
    public GameObjectEvent OnDigDoneWithGameObject;

    private Transform _transform;
    private AnimationCurve _curve;

    private bool _isDrag;

    /// <summary>
    /// True from a finished dig until the shovel is re-enabled; decides whether Hole or Earth
    /// contacts react and whether earth hints show.
    /// </summary>
    private bool _isDirt;
    private bool _isEnd;
    private bool _isCheckAnimation;
    /// <summary>
    /// Keeps a second Trow from starting mid-throw and keeps the exit handlers out of the way.
    /// </summary>
    private bool _isTrowStarted;
    private bool _isDig;

    private void Awake()
    {
        _transform = transform;
        _curve = CurvesHolder.GetCurve(CurveType.Move);
    }

    private void OnEnable()
    {
        DragBehaviour.BlockDrag = false;

        // Without dirt, enabling only unblocks dragging.
        if (!_isDirt)
            return;
        DragBehaviour.Type = DropzoneType.Ignore;
        _isDirt = false;
        Animator.SetTrigger("IsClear");
        GameManager.Instance.PlayFarmSound("HandWithShovel", 2);
        Collider2D.enabled = true;
        if (_isEnd)
        {
            EndMoveScript.enabled = true;
            EndMoveScript.StartMove();
        }
        else
        {
            MoveScript.StartMove();
        }
    }

    public void End()
    {
        _isEnd = true;
        _isDirt = false;
        Collider2D.enabled = false;
        MoveScript.StopMove();
        MoveScript.enabled = false;
        DragBehaviour.enabled = false;

        // End clears _isDirt before activating, so OnEnable skips its return branch and only
        // EndMoveScript moves the shovel.
        gameObject.SetActive(true);
        EndMoveScript.enabled = true;
        EndMoveScript.StartMove();
    }

    public void Drag(bool isDrag)
    {
        _isDrag = isDrag;
        foreach (var earthHint in EarthHint)
            earthHint.SetActive(_isDrag && _isDirt);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (_isDrag && other.gameObject.CompareTag("Hole") && !_isDirt)
        {
            StartCoroutine(Dig(other));
        }

        if (other.CompareTag("Earth") && _isDirt && !_isTrowStarted)
        {
            _isTrowStarted = true;
            StartCoroutine(Trow(other));
        }
    }

    IEnumerator Trow(Collider2D other)
    {
        DragBehaviour.enabled = false;
        DragBehaviour.BlockDrag = true;
        Animator.enabled = false;
        DragBehaviour.IsReturnOnFail = false;

        var dropzone = other.GetComponent<Dropzone>();

        // If no entry matches the touched object, the target stays Vector3.zero.
        var position = Vector3.zero;
        foreach (var item in Dropzones)
        {
            if (item.Dropzone == other.gameObject)
            {
                position = item.Position;
            }
        }

        Debug.Log($"{position.x},{position.y},{position.z}");
        // Waiting on the nested coroutine holds the drop until the move has finished.
        yield return StartCoroutine(MoveAndScale(_transform, position, 0.5f));
        Debug.Log("Move done");
        DragBehaviour.IsReturnOnFail = true;

        // The drag item is assigned before the event fires, so listeners can reach this shovel.
        dropzone.DragItem = DragBehaviour;
        dropzone.OnDropEvent.Invoke();

        // No yield follows, so the lines below still run in this step and restore the animator and
        // dragging for the next enable.
        gameObject.SetActive(false);
        GameManager.Instance.PlaySoundWithDelay(SoundType.Farm, "PourGround", 0, 1f);

        Animator.enabled = true;
        DragBehaviour.enabled = true;
        _isTrowStarted = false;
    }

    IEnumerator Dig(Collider2D other)
    {
        DragBehaviour.IsReturnOnFail = false;
        // If the shovel leaves the hole during this wait, OnTriggerExit2D's StopAllCoroutines
        // cancels the dig before _isDig is set.
        yield return new WaitForSeconds(0.05f);
        _isDig = true;
        DragBehaviour.BlockDrag = true;
        GameManager.Instance.PlayFarmSound("GetGroundByShovel1");
        Animator.SetBool("IsDig", true);

        if (!_isCheckAnimation)
        {
            StartCoroutine(CheckAnimationDone(other.gameObject));
        }
    }

    /// <summary>
    /// Polls every 0.2 s by starting a fresh copy of itself; _isCheckAnimation keeps Dig from
    /// starting a second chain.
    /// </summary>
    IEnumerator CheckAnimationDone(GameObject gameObj)
    {
        _isCheckAnimation = true;
        if (Animator.GetCurrentAnimatorStateInfo(0).IsTag("Dirt"))
        {
            DragBehaviour.BlockDrag = false;
            _isDig = false;
            OnDigDone.Invoke();
            OnDigDoneWithGameObject.Invoke(gameObj);
            _isCheckAnimation = false;
            _isDirt = true;
            Collider2D.isTrigger = false;
            DragBehaviour.Type = DropzoneType.Hole;
            // Shows the earth hints at once, since _isDirt is now true.
            Drag(true);
        }
        else
        {
            yield return new WaitForSeconds(0.2f);
            StartCoroutine(CheckAnimationDone(gameObj));
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        // Leaving the hole before the dig commits cancels it and resets the animator and drag
        // state.
        if (other.gameObject.CompareTag("Hole") && !_isDirt && !_isDig && !_isTrowStarted)
        {
            StopAllCoroutines();

            DragBehaviour.BlockDrag = false;
            Collider2D.isTrigger = false;
            _isCheckAnimation = false;
            if (Animator.GetBool("IsDig"))
            {
                Animator.SetBool("IsDig", false);
            }

            // If the player already let go while return-on-fail was off, nothing sent the shovel
            // back, so Return is called here.
            if (!_isDrag && !DragBehaviour.IsReturnOnFail)
                DragBehaviour.Return();

            DragBehaviour.IsReturnOnFail = true;
        }

        // Leaving the earth with dirt, and no throw running, restores dragging.
        if (other.CompareTag("Earth") && _isDirt && !_isTrowStarted && !_isDig)
        {
            _isDrag = false;
            DragBehaviour.BlockDrag = false;
            DragBehaviour.enabled = true;
            Animator.enabled = true;
            DragBehaviour.IsReturnOnFail = true;
        }
    }

    private IEnumerator MoveAndScale(Transform origin, Vector3 target, float duration)
    {
        float timer = 0;

        // Input stays blocked until the loop ends.
        GameManager.BlockInput();

        Vector3 startScale = origin.localScale;
        Vector3 endScale = new Vector3(0.714865f, 0.660265f, 1);

        Vector3 startPosition = origin.position;
        Vector3 endPosition = target;

        // The final pass overshoots duration, and the clamp maps it to the curve's end. With a
        // duration of 0.5 and a deltaTime of 0.2, the timer reads 0.2, 0.4 and 0.6, giving
        // percents of 0.4, 0.8 and 1.
        while (timer <= duration)
        {
            timer += Time.deltaTime;

            float timeValue = GetCurvePercent(timer, duration, _curve);

            // Unclamped lerp lets curve values outside 0..1 overshoot the target.
            Vector3 position = Vector3.LerpUnclamped(startPosition, endPosition, timeValue);
            _transform.position = position;

            Vector3 scale = Vector3.LerpUnclamped(startScale, endScale, timeValue);
            _transform.localScale = scale;
            yield return null;
        }

        Debug.Log("Move scale done");

        GameManager.UnblockInput();
    }

    private float GetCurvePercent(float journey, float duration, AnimationCurve curve)
    {
        float percent = Mathf.Clamp01(journey / duration);
        return curve.Evaluate(percent);
    }
}
