/*
 * Pulses an object's scale between MinSize and MaxSize at GrowFactor per second, once or
 * repeatedly while IsLoop is set, and starts on enable if StartAutomatic is set. ScaleUp,
 * ScaleDown and StartScale each stop any running pulse before starting a new one, and do nothing
 * while the object is inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Scale : MonoBehaviour
{
    public float MaxSize;
    public float MinSize;
    public float GrowFactor;
    public bool IsLoop;
    public bool StartAutomatic;
    private Transform _transform;

    private void OnEnable()
    {
        _transform = transform;

        if (StartAutomatic)
            StartCoroutine(_StartScale());
    }

    public void SetScale(Vector3 vector)
    {
        _transform.localScale = vector;
    }

    public void SetScaleByTime(Vector3 vector)
    {
        StartCoroutine(_StartScale());
    }

    public void ScaleUp()
    {
        StopAllCoroutines();

        if (!gameObject.activeSelf)
            return;

        StartCoroutine(StartScaleUp());
    }

    public void ScaleDown()
    {
        StopAllCoroutines();

        if (!gameObject.activeSelf)
            return;

        StartCoroutine(StartScaleDown());
    }

    public void StartScale()
    {
        StopAllCoroutines();

        if (!gameObject.activeSelf)
            return;

        StartCoroutine(_StartScale());
    }

    public void Stop()
    {
        StopAllCoroutines();
    }

    IEnumerator _StartScale()
    {
        do
        {
            yield return StartScaleUp();
            // Waits about one frame between phases, using the delta time read when the wait is
            // created.
            yield return new WaitForSeconds(Time.deltaTime);
            yield return StartScaleDown();
            yield return new WaitForSeconds(Time.deltaTime);
        } while (IsLoop);
    }

    IEnumerator StartScaleUp()
    {
        // Only the x axis is checked, and the last step can overshoot: with MaxSize 2 and x at
        // 1.99, one more step still runs before the loop stops.
        while (MaxSize >= transform.localScale.x)
        {
            transform.localScale += (Vector3.one * Time.deltaTime * GrowFactor);
            yield return null;
        }
    }

    IEnumerator StartScaleDown()
    {
        while (MinSize <= transform.localScale.x)
        {
            transform.localScale -= (Vector3.one * Time.deltaTime * GrowFactor);
            yield return null;
        }
    }
}
