/*
 * Tweens this object's position, rotation or scale between two vectors, sampling an animation
 * curve over a set duration. Move alternates between playing forward and playing back, using a
 * private flag that records the last direction. Each start cancels any tween running on this
 * behaviour before launching a coroutine that updates the transform every frame and can block game
 * input while it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimationCurveBehaviour : MonoBehaviour
{
    public AnimationCurveType Type;

    public AnimationCurve animationCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public float Duration = 1f;
    public bool IsBlockInput = true;

    public Vector3 Origin;
    public Vector3 Target;
    public bool IsUseLocalSpace;

    private Transform _transform;
    /// <summary>
    /// Starts true, so the first Move plays from Origin to Target.
    /// </summary>
    private bool _isRevert = true;

    private void Awake()
    {
        _transform = transform;
    }

    public void Move()
    {
        if (_isRevert)
            StartAnimate();
        else
            Revert();
    }

    public void StartAnimate()
    {
        // On an inactive object the call does nothing and leaves the direction flag unchanged.
        if (!gameObject.activeSelf)
            return;


        _isRevert = false;

        // Stopping first keeps two tweens from writing the transform at once; the new tween
        // restarts from the full Origin or Target, not from the current pose.
        StopAllCoroutines();
        StartCoroutine(StartAnimate(Origin, Target, Duration));
    }

    public void Revert()
    {
        if (!gameObject.activeSelf)
            return;

        _isRevert = true;

        StopAllCoroutines();
        StartCoroutine(StartAnimate(Target, Origin, Duration));
    }

    IEnumerator StartAnimate(Vector3 origin, Vector3 target, float duration)
    {
        float journey = 0f;
        if (IsBlockInput)
            GameManager.BlockInput();

        while (journey <= duration)
        {
            journey += Time.deltaTime;
            float percentage = GetCurvePercent(journey, duration, animationCurve);

            switch (Type)
            {
                case AnimationCurveType.Position:
                    // The unclamped lerp lets curve values outside 0..1 overshoot the endpoints.
                    var pos = Vector3.LerpUnclamped(origin, target, percentage);
                    if (IsUseLocalSpace)
                        _transform.localPosition = pos;
                    else
                        _transform.position = pos;
                    break;

                case AnimationCurveType.Rotation:
                    // Origin and Target are read as Euler angles here, and the world rotation is
                    // set even when IsUseLocalSpace is true.
                    var rot = Quaternion.LerpUnclamped(Quaternion.Euler(origin), Quaternion.Euler(target), percentage);
                    _transform.rotation = rot;
                    break;

                case AnimationCurveType.Scale:
                    var scale = Vector3.LerpUnclamped(origin, target, percentage);
                    _transform.localScale = scale;
                    break;
            }

            yield return null;
        }

        if (IsBlockInput)
            GameManager.UnblockInput();
    }

    float GetCurvePercent(float journey, float duration, AnimationCurve curve)
    {
        // Clamping makes the last frame sample the curve at exactly 1; for example, Duration 2 and
        // journey 1 give 0.5.
        var percent = Mathf.Clamp01(journey / duration);

        return curve.Evaluate(percent);
    }
}
