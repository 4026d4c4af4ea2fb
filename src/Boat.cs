/*
 * Runs the fishing loop: a coroutine keeps showing a random fish from the idle pool every 0.5 to 1
 * seconds, and rod-button clicks start the rod only while nothing else is in motion. CatchFish
 * hooks one fish to the rod, and when OnFishCatch follows, the fish flies to the fish board, is
 * counted, reset and put back into the pool. _fishList is that pool of fish not on screen, shared
 * by the spawner and the catch path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class Boat : Reset
{
    public BaseSceneManager SceneManager;
    public List<Fish> FishList;
    public Board Board;
    public FishList FishBoard;
    public FishRodBehaviour FishRod;
    public Move FishRodMove;
    public MouseDownBehaviour RodButton;

    private List<Fish> _fishList;
    private AnimationCurve _rotationCurve;
    private Fish _catchedFish;
    public bool IsFishCatch;
    private bool _isBasketStage;

    /// <summary>
    /// Clicks are ignored while the rod moves or returns, while a fish is hooked, and once the
    /// basket stage has begun.
    /// </summary>
    private bool IsClickEnabled
    {
        get
        {
            return !FishRod.IsMove && !FishRod.IsReturn && !IsFishCatch && !_isBasketStage;
        }
    }

    void OnEnable()
    {
        // Removing listeners first keeps repeated enables from registering OnClick more than once.
        RodButton.MouseDownWithData.RemoveAllListeners();
        RodButton.MouseDownWithData.AddListener(OnClick);
        _rotationCurve = CurvesHolder.GetCurve(CurveType.Move);
        // Works on a copy, so taking spawned fish out does not shrink the serialized FishList.
        _fishList = FishList.ToList();
        foreach (Fish fish in FishList)
        {
            fish.Boat = this;
        }
        StartCoroutine(EnableFish());
    }

    public override void ResetToDefault()
    {
        FishBoard.Clear();
        RodButton.gameObject.SetActive(true);
        _fishList = FishList.ToList();
        _isBasketStage = false;
        _catchedFish = null;
        IsFishCatch = false;
        FishRod.ResetToDefault();
        foreach (Fish fish in FishList)
        {
            fish.ResetToDefault();
        }

        base.ResetToDefault();
    }
    public void OnClick(PointerEventData data)
    {
        if (IsClickEnabled)
        {
            FishRod.OnClick(data);
        }
    }

    public void OnBasketActivate()
    {
        RodButton.gameObject.SetActive(false);
        _isBasketStage = true;
        StopAllCoroutines();
    }
    public void OnFishCatch()
    {
        StartCoroutine(MoveToBoard(_catchedFish));
    }
    public void CatchFish(Fish fish)
    {
        // Only one fish can be hooked at a time; a second one gets its collider back and is left
        // swimming.
        if (IsFishCatch)
        {
            fish.BoxCollider2D.enabled = true;
            return;
        }
        fish.Stop();
        FishRod.StopFishRod();
        IsFishCatch = true;
        _catchedFish = fish;
        fish.Transform.SetParent(FishRod.Transform);
        Vector3 position = FishRod.FishPoint.position;
        position.z += -1;
        // Turns the fish to hang vertically over half a second: +90 degrees about z for a flipped
        // fish, -90 otherwise.
        StartCoroutine(Rotate(fish.Transform, Quaternion.Euler(new(0, 0, fish.IsFlip ? 90 : -90)), 0.5f));
        fish.Transform.position = position;
    }

    IEnumerator MoveToBoard(Fish fish)
    {
        // With no hooked fish the catch flag is simply cleared so clicks work again.
        if (fish == null)
        {
            IsFishCatch = false;
            yield break;
        }
        // The move runs as its own coroutine so MoveDown starts at the same time; yield return
        // move then waits for the move to finish.
        Coroutine move = StartCoroutine(AnimateMoveAndRotation(fish.Transform, fish.IsFlip ? FishBoard.FishFlipPoint : FishBoard.FishPoint, 1));
        FishBoard.MoveDown();
        yield return move;
        FishBoard.Add(fish.Type);
        fish.ResetToDefault();
        SceneManager.UpdateProgress();
        AddFish(fish);
        _catchedFish = null;
        IsFishCatch = false;
    }

    IEnumerator EnableFish()
    {
        if (_fishList.Any())
        {
            // Integer Random.Range excludes the upper bound, so any index from 0 to Count-1 can be
            // picked.
            Fish fish = _fishList[UnityEngine.Random.Range(0, _fishList.Count)];
            fish.gameObject.SetActive(true);
            RemoveFish(fish);
        }
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f));
        // Restarts itself instead of looping, so spawning continues until coroutines on this
        // object are stopped.
        StartCoroutine(EnableFish());
    }

    IEnumerator Rotate(Transform objectTransform, Quaternion target, float duration)
    {
        float time = 0;
        Quaternion start = Quaternion.Euler(objectTransform.rotation.eulerAngles);

        // The loop runs one frame past duration, and Clamp01 pins the last curve input at 1;
        // unclamped slerp lets curve values above 1 overshoot the target.
        while (time <= duration)
        {
            time += Time.deltaTime;
            float linearT = Mathf.Clamp01(time / duration);
            float t = _rotationCurve.Evaluate(linearT);
            objectTransform.rotation = Quaternion.SlerpUnclamped(start, target, t);
            yield return null;
        }
    }

    IEnumerator AnimateMoveAndRotation(Transform objectTransform, Transform target, float duration)
    {
        float time = 0;
        Vector3 startPos = objectTransform.position;
        Vector3 endPos = target.position;
        Quaternion startRot = Quaternion.Euler(objectTransform.rotation.eulerAngles);
        Quaternion endRot = Quaternion.Euler(target.rotation.eulerAngles);
        Vector3 startScale = objectTransform.localScale;
        Vector3 endScale = target.localScale;
        // Position, rotation and scale share one curve value, e.g. when the curve gives 0.5 the
        // fish is halfway to the board point in place, angle and scale.
        while (time <= duration)
        {
            time += Time.deltaTime;
            float linearT = Mathf.Clamp01(time / duration);
            float t = _rotationCurve.Evaluate(linearT);
            objectTransform.rotation = Quaternion.SlerpUnclamped(startRot, endRot, t);
            objectTransform.position = Vector3.LerpUnclamped(startPos, endPos, t);
            objectTransform.localScale = Vector3.LerpUnclamped(startScale, endScale, t);
            yield return null;
        }
        GameManager.Instance.PlayFarmSound("FishSplashes", 3);
    }

    public void RemoveFish(Fish fish)
    {
        _fishList.Remove(fish);
    }
    public void AddFish(Fish fish)
    {
        _fishList.Add(fish);
    }
}
