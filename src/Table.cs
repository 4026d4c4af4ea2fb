/*
 * Runs the milk table. Each FillBottle plays the bottle animation, and once that animation is back
 * in an Idle-tagged state a full bottle is spawned and slid to the next free slot. The empty
 * bottle then returns for another fill. The table registers as a progress listener on the scene
 * manager, and when Stage4 reaches progress 3 it animates the basket along a curve and reports
 * progress once more. ResetToDefault resets the table cans and destroys spawned bottles.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Table : Reset, IUpdateProgress
{
    public BaseSceneManager SceneManager;

    public Dropzone EmptyBottle;
    public GameObject FullBottlePrefab;
    public List<Reset> TableCans;
    public List<Transform> FullBottlePositions;
    public Animator BottleAnimator;
    public Transform Basket;
    public float BouttleSpeed = 3.0f;

    private readonly List<GameObject> _fullBottles = new List<GameObject>();
    private List<Transform> _fullBottlePositions;

    private void OnEnable()
    {
        var updateProgressList = SceneManager.UpdateProgressList;
        // The Contains check keeps the table from being registered twice when it is enabled again.
        if (!updateProgressList.Contains(this))
        {
            updateProgressList.Add(this);
        }
        // A fresh copy on each enable makes every bottle slot free again.
        _fullBottlePositions = FullBottlePositions.ToList();
        GameManager.Instance.PlaySoundWithDelay(SoundType.Farm, "SoundTopBottleOnTableMetal", 1, 4.0f);
    }

    public override void ResetToDefault()
    {
        base.ResetToDefault();
        foreach (var can in TableCans)
        {
            can.ResetToDefault();
        }

        ClearBottles();
    }

    #region Animation and other logic

    public void UpdateProgress()
    {
        GameManager.UnblockInput();
        SceneManager.UpdateProgress();
    }

    public void FillBottle()
    {
        GameManager.BlockInput();
        BottleAnimator.SetTrigger("IsFill");
        GameManager.Instance.PlaySoundWithDelay(SoundType.Farm, "FlowingMilk", 0, delay: 0.35f);
        GameManager.Instance.PlaySoundWithDelay(SoundType.Farm, "CloseTopBottleMetal", 2, delay: 2f);
        GameManager.Instance.PlaySoundWithDelay(SoundType.Farm, "MagicShort", 1, 1.5f);
        StartCoroutine(CheckAnimationDone(OnFillEnd));
    }

    /// <summary>
    /// This polls every 0.5 s, so the callback can start up to half a second after Idle is reached.
    /// </summary>
    private IEnumerator CheckAnimationDone(System.Action action, float delayInvoke = 0.0f)
    {
        yield return new WaitForSeconds(0.5f);

        if (BottleAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
        {
            yield return new WaitForSeconds(delayInvoke);

            action?.Invoke();
        }
        else
        {
            StartCoroutine(CheckAnimationDone(action, delayInvoke));
        }
    }

    private void ClearBottles()
    {
        foreach (var can in _fullBottles)
        {
            Destroy(can);
        }
    }

    private void OnFillEnd()
    {
        var spawnPosition = FullBottlePrefab.transform.position;
        spawnPosition.y = spawnPosition.y - 0.007f;
        var fullBottle = Instantiate(FullBottlePrefab, spawnPosition, Quaternion.identity);
        _fullBottles.Add(fullBottle);
        fullBottle.SetActive(true);
        // The empty bottle is hidden while the full one travels.
        EmptyBottle.gameObject.SetActive(false);

        StartCoroutine(MoveCan(fullBottle.transform));
    }

    private IEnumerator MoveCan(Transform can)
    {
        // With no free slot left, the full bottle stays where it spawned, and ResetBottle(false)
        // frees input but keeps the empty bottle hidden, so no further fill can start.
        if (_fullBottlePositions.Count > 0)
        {
            var targetPosition = _fullBottlePositions.First();
            _fullBottlePositions.Remove(targetPosition);

            var destination = targetPosition.position;
            yield return MoveCanToPosition(can, destination);
        }
        else
        {
            ResetBottle(false);
        }
    }

    /// <summary>
    /// Releases the input blocked by FillBottle and resets the dropzone; isActive decides whether
    /// the empty bottle reappears with its sound.
    /// </summary>
    private void ResetBottle(bool isActive = true)
    {
        if (isActive)
        {
            GameManager.Instance.PlaySoundWithDelay(SoundType.Farm, "SoundTopBottleOnTableMetal", 1, 1.3f);
        }

        GameManager.UnblockInput();
        EmptyBottle.gameObject.SetActive(isActive);
        EmptyBottle.Reset();
    }

    /// <summary>
    /// Moves BouttleSpeed units per second, 3 by default, and re-enters itself until the distance
    /// measured before the step is under 0.1.
    /// </summary>
    private IEnumerator MoveCanToPosition(Transform can, Vector3 destination)
    {
        var currentPosition = can.position;
        var newPosition = Vector3.MoveTowards(currentPosition, destination, Time.deltaTime * BouttleSpeed);
        can.position = newPosition;

        if (Vector3.Distance(currentPosition, destination) < 0.1f)
        {
            ResetBottle();
        }
        else
        {
            yield return new WaitForSeconds(Time.deltaTime);

            yield return MoveCanToPosition(can, destination);
        }
    }

    #endregion

    #region Interface implemetation

    public void OnUpdateProgress(StageType currentStage, int progress)
    {
        if (currentStage == StageType.Stage4
            && progress== 3)
        {
            StartCoroutine(MoveBasket());
        }
    }
    /// <summary>
    /// Over 0.5 s, the basket's local position and scale follow the Move curve to fixed end values;
    /// LerpUnclamped lets curve values outside 0 to 1 overshoot. For example, at 60 fps this takes
    /// about 30 frames, and at journey 0.25 the curve is evaluated at 0.5.
    /// </summary>
    private IEnumerator MoveBasket()
    {
        var duration = 0.5f;
        var journey = 0f;
        var basket = Basket;
        var curve = CurvesHolder.GetCurve(CurveType.Move);

        var startPosition = basket.localPosition;
        var endPosition = new Vector3(0.641f, -0.040f, 0.152f);

        var startScale = basket.localScale;
        var endScale = new Vector3(0.7f, 0.7f, 1f);

        GameManager.BlockInput();
        GameManager.Instance.PlayFarmSound("BasketLeft");

        // The last pass can push journey past duration, but the clamp in GetCurvePercent maps it
        // to 1, so the basket lands on the end values before progress is reported.
        while (journey <= duration)
        {
            journey += Time.deltaTime;

            var percent = GetCurvePercent(journey, duration, curve);
            var newPosition = Vector3.LerpUnclamped(startPosition, endPosition, percent);
            basket.localPosition = newPosition;

            var newScale = Vector3.LerpUnclamped(startScale, endScale, percent);
            basket.localScale = newScale;

            yield return null;
        }
        SceneManager.UpdateProgress();
    }

    private float GetCurvePercent(float journey, float duration, AnimationCurve curve)
    {
        float percent = Mathf.Clamp01(journey / duration);

        return curve.Evaluate(percent);
    }

    #endregion
}
