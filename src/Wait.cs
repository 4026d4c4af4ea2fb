/*
 * Invokes OnExecute once WaitTime seconds pass after WaitForSeconds is called, optionally starting
 * on enable; disabling cancels any pending wait, and each call runs its own timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Wait : MonoBehaviour
{
    public bool StartOnEnable;
    public UnityEvent OnExecute;
    public float WaitTime;

    void OnEnable()
    {
        if(StartOnEnable)
            WaitForSeconds();
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    public void WaitForSeconds()
    {
        StartCoroutine(_WaitForSeconds());
    }

    public IEnumerator _WaitForSeconds()
    {
        yield return new WaitForSeconds(WaitTime);
        OnExecute.Invoke();
    }
}
