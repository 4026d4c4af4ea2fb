/*
 * Drives the small honey extractor. After OnDrop shows the circle and the comb, dragging the
 * pointer starts a burst that spins the circle and slides the comb along a curve toward
 * CombMovePosition. A burst lasts up to MaxRotateTime seconds. _step keeps adding up across bursts
 * until it reaches the two-second duration. Then the comb is hidden and put back, the dropzone is
 * reset, progress is reported and a particle effect plays. _isRotate stops a drag from starting a
 * second burst while one is running.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class HoneyHeath : Reset, IDragHandler
{
    public BaseSceneManager SceneManager;
    public Transform Circle;
    public Reset HoneyComb;
    public Vector3 CombMovePosition;
    public Dropzone Dropzone;
    public Transform Particles;
    public float Speed = 1;
    public float MaxRotateTime = 1;

    private Camera _camera;
    private Vector3 _lastDragPosition;
    private Vector3 _currentDragPosition;
    /// <summary>
    /// Both axes must change by more than 0.01 world units, so a purely horizontal or vertical drag
    /// does not start a burst.
    /// </summary>
    private bool IsPositionChanged =>
        Math.Abs(_lastDragPosition.x - _currentDragPosition.x) > 0.01f && Math.Abs(_lastDragPosition.y - _currentDragPosition.y) > 0.01f;
    private bool _isRotate;
    private float _rotationTime;

    private AnimationCurve _moveCurve;
    private float _step;
    private Vector3 _honeyCombStartPosition;

    private void Start()
    {
        _camera = Camera.main;
        _moveCurve = CurvesHolder.GetCurve(CurveType.Move);
    }

    public override void ResetToDefault()
    {
        _step = 0;

        Dropzone.Reset();

        Circle.gameObject.SetActive(false);

        HoneyComb.ResetToDefault();

        base.ResetToDefault();
    }

    public void OnDrop()
    {
        _honeyCombStartPosition = HoneyComb.Transform.position;
        HoneyComb.gameObject.SetActive(true);
        Circle.gameObject.SetActive(true);
        _step = 0f;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (GeneralSettings.IsBlockInput) return;

        if (!HoneyComb.gameObject.activeSelf) return;

        Vector3 pos = _camera.ScreenToWorldPoint(eventData.position);
        _lastDragPosition = _currentDragPosition;
        _currentDragPosition = pos;

        if (IsPositionChanged && _isRotate == false)
        {
            _rotationTime = 0;
            _isRotate = true;
            GameManager.Instance.PlayRepeatSound("MoveHoneyHeathHandle");
            StartCoroutine(Rotate(2f, _honeyCombStartPosition));
        }
    }

    /// <summary>
    /// Instead of looping, each step starts a new copy of this coroutine, which runs the next step.
    /// With duration 2 and MaxRotateTime 1, one burst adds about one second to _step, so two full
    /// bursts finish the comb.
    /// </summary>
    private IEnumerator Rotate(float duration, Vector3 position)
    {
        if (_step >= duration)
        {
            GameManager.Instance.StopRepeatSound();
            _isRotate = false;

            Dropzone.Reset();

            Circle.gameObject.SetActive(false);
            HoneyComb.gameObject.SetActive(false);
            HoneyComb.ResetToDefault();
            // The comb goes back to where it was when OnDrop ran.
            HoneyComb.Transform.position = _honeyCombStartPosition;
            SceneManager.UpdateProgress();

            Transform particles = Instantiate(Particles, Transform.position, Quaternion.identity);
            GameManager.Instance.PlayFarmSound("MagicShort");
            Destroy(particles.gameObject, 1f);
            yield break;
        }
        if (_rotationTime < MaxRotateTime)
        {
            Circle.Rotate(Vector3.back, Time.deltaTime * Speed);
            yield return new WaitForSeconds(Time.deltaTime);
            // Both timers grow by the deltaTime read after the wait, which may differ from the
            // value used for the wait.
            _rotationTime += Time.deltaTime;

            _step += Time.deltaTime;

            // For example, _step 0.5 with duration 2 gives k 0.25, which the move curve then
            // eases. LerpUnclamped lets curve values outside 0–1 overshoot or undershoot the two
            // end points.
            float k = Mathf.Clamp01(_step / duration);
            float moveK = _moveCurve.Evaluate(k);

            HoneyComb.transform.position = Vector3.LerpUnclamped(position, CombMovePosition, moveK);

            StartCoroutine(Rotate(duration, position));
        }
        else
        {
            GameManager.Instance.StopRepeatSound();
            _isRotate = false;
        }
    }
}
