/*
 * Plays a fertilizer drop effect while this dragged object overlaps a collider tagged
 * "Fertilizer", then hands off to the scene once stage index 2 is done. Drag events and Drag(bool)
 * keep _isDrag current, and Drag also switches the object's tag between "Fertilizer" and
 * "FertilizerOff". An overlap starts the looping sound and animation, and turns off
 * return-on-fail. It also starts a single polling coroutine that waits for the stage. Leaving the
 * trigger undoes the sound and animation.
 */
using System.Collections;
using UnityEngine;

public class Fertilizer : MonoBehaviour
{
    public BaseSceneManager SceneManager;
    public SpriteRenderer SpriteRenderer;

    public DragBehaviour DragBehaviour;
    public GameObject Animation;
    public AnimationCurveBehaviour AnimationCurveBehaviour;
    public Move Move;

    /// <summary>
    /// Set once the stage is done; from then on trigger entries are ignored.
    /// </summary>
    private bool _isBlock;
    private bool _isCoroutineStarted;
    private bool _isDrag;

    private void Awake()
    {
        DragBehaviour.OnBeginDragEvent.AddListener(OnBeginDrag);
        DragBehaviour.OnEndDragEvent.AddListener(OnEndDrag);
    }

    private void OnBeginDrag()
    {
        AnimationCurveBehaviour.StartAnimate();
        _isDrag = true;
    }

    private void OnEndDrag()
    {
        _isDrag = false;
        // While overlapping the target, return-on-fail is off, so the curve animation is left as
        // it is instead of being reverted.
        if (!DragBehaviour.IsReturnOnFail)
            return;
        AnimationCurveBehaviour.Revert();
        
    }

    /// <summary>
    /// Re-checks after roughly one frame by starting a fresh copy of itself. The caller's
    /// _isCoroutineStarted flag is set once and not cleared in this class, so the chain starts at
    /// most once.
    /// </summary>
    private IEnumerator CheckStage()
    {
        if (SceneManager.Stages[2].IsDone)
        {
            AnimationCurveBehaviour.Revert();
            Move.StartMove();
            _isBlock = true;
            GameManager.Instance.StopRepeatSound();
            DragBehaviour.enabled = false;
            ResetToDefault();
        }
        else
        {
            yield return new WaitForSeconds(Time.deltaTime);
            StartCoroutine(CheckStage());
        }
    }

    public void Drag(bool isDrag)
    {
        _isDrag = isDrag;
        gameObject.tag = !isDrag ? "FertilizerOff" : "Fertilizer";
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Fertilizer"))
            return;

        if (!_isDrag)
            return;

        if (_isBlock)
            return;
            
        GameManager.Instance.PlayRepeatSound("DropFertilizer");
        Animation.SetActive(true);
        // With return-on-fail off, releasing the object here leaves it in place.
        DragBehaviour.IsReturnOnFail = false;

        if (!_isCoroutineStarted)
        {
            _isCoroutineStarted = true;
            StartCoroutine(CheckStage());
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        GameManager.Instance.StopRepeatSound();
        ResetToDefault();
    }

    private void ResetToDefault()
    {
        DragBehaviour.IsReturnOnFail = true;
        Animation.SetActive(false);
    }
}
