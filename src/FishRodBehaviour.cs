/*
 * Drives a fishing rod through a cast and a return. OnClick turns the click into a direction and
 * angle and rotates the rod toward it, after which AnimateRotation starts AnimateMove to push it
 * 0.75 units along that direction. When that move ends, OnRodMoveDone calls StopFishRod, which
 * moves it back to Position, rotates it upright and lets Boat handle a caught fish. IsMove and
 * IsReturn track the phase, and input is blocked while each animation runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class FishRodBehaviour : Reset
{
    public bool IsMove = false;
    public bool IsReturn = false;
    public Boat Boat;
    public Transform FishPoint;
    private Camera _mainCamera;
    public Vector3 MoveDirection;
    public Vector3 CurrentMoveVector;
    public float Angle;

    public override void ResetToDefault()
    {
        IsMove = false;
        IsReturn = false;
        base.ResetToDefault();
    }

    private void OnEnable()
    {
        _mainCamera = Camera.main;
    }
    public void OnClick(PointerEventData data)
    {
        GameManager.Instance.StopSound(SoundType.Farm, 0);
        GameManager.Instance.PlayFarmSound("DropFishRod");

        var current = Transform;
        var target = _mainCamera.ScreenToWorldPoint(data.position);
        // Matching z keeps the direction in the rod's plane, so normalizing reflects only x and y.
        target.z = current.position.z;
        MoveDirection = (target - current.position).normalized;


        var targetVector = target - current.position;
        Angle = Vector3.Angle(targetVector, current.up);

        // Vector3.Angle gives 0 to 180 against the rod's up vector, and these branches turn it
        // into a z rotation. For example, 30 with the target to the right becomes -150, giving a
        // target of (0, 0, 150); to the left it becomes 150, giving (0, 0, -150).
        if (target.x > current.position.x)
        {
            Angle -= 180;
        }
        else
        {
            Angle = 180- Angle;
        }

        IsMove = true;
        
        
        StartCoroutine(AnimateRotation(Vector3.zero, new Vector3(0, 0, -Angle), 0.3f));
    }
    public void StopFishRod()
    {
        IsMove = false;
        IsReturn = true;
        // Stopping coroutines cancels any cast animation still running before the return begins.
        StopAllCoroutines();

        GameManager.Instance.StopSound(SoundType.Farm, 0);
        GameManager.Instance.PlayFarmSound("GetFishRod");
        StartCoroutine(AnimateMove(Transform.position, Position, 1f, true));
    }
    public void OnRodMoveDone()
    {
        if (IsMove)
        {
            StopFishRod();
        }
        else if (IsReturn)
        {
            IsReturn = false;
        }
    }
    private IEnumerator AnimateRotation(Vector3 origin, Vector3 target, float duration, bool isReturn = false)
    {
        float counter = 0;
        var current = Transform;

        var curve = CurvesHolder.GetCurve(CurveType.Move);
        GameManager.BlockInput();
        // The ratio is clamped so the last frame evaluates the curve at 1, while LerpUnclamped
        // lets curve values outside 0 to 1 overshoot.
        while (counter <= duration)
        {
            counter += Time.deltaTime;

            var localCounter = Mathf.Clamp01(counter / duration);
            var curveValue = curve.Evaluate(localCounter);

            var q = Quaternion.LerpUnclamped(Quaternion.Euler(origin), Quaternion.Euler(target), curveValue);
            current.rotation = q;

            yield return null;
        }

        GameManager.UnblockInput();

        // The IsReturn field, not the isReturn parameter, chooses between finishing the return and
        // starting the cast.
        if (IsReturn)
        {            
            OnRodMoveDone();
        }
        else
        {
            StartCoroutine(AnimateMove(Transform.position, Transform.position + MoveDirection * 0.75f, 1f));
        }
    }
    private IEnumerator AnimateMove(Vector3 origin, Vector3 target, float duration, bool isReturn = false)
    {
        float counter = 0;

        GameManager.BlockInput();
        var curve = CurvesHolder.GetCurve(CurveType.FishRod);
        while (counter <= duration)
        {
            counter += Time.deltaTime;

            var localCounter = Mathf.Clamp01(counter / duration);
            var curveValue = curve.Evaluate(localCounter);

            CurrentMoveVector = Vector3.LerpUnclamped(origin, target, curveValue);
            transform.position = CurrentMoveVector;

            yield return null;
        }
        // Snaps to the target in case the last lerp stopped short of it.
        transform.position = target;

        GameManager.UnblockInput();

        if (isReturn)
        {
            StartCoroutine(AnimateRotation(Transform.rotation.eulerAngles, Vector3.zero, 0.3f, isReturn));
            // The upright rotation and catch handling start together; when the rotation ends it
            // calls OnRodMoveDone, which clears IsReturn.
            if (Boat.IsFishCatch)
            {                
                Boat.OnFishCatch();           
            }
        }
        else
        {
            OnRodMoveDone();
        }
    }
}
