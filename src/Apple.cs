/*
 * Resets its dissolve before its base state; Grow starts the dissolve, scales the apple up two
 * seconds later and enables its 2D collider one second after that.
 */
using System.Collections;
using UnityEngine;

public class Apple : Reset
{
    public Disolve Disolve;
    public Collider2D Collider2D;
    public Scale ScaleScript;

    public override void ResetToDefault()
    {
        Disolve.ResetToDefault();

        base.ResetToDefault();
    }

    public void Grow()
    {
        StartCoroutine(StartGrow());
    }

    IEnumerator StartGrow()
    {
        Disolve.StartDisolve();

        yield return new WaitForSeconds(2f);

        ScaleScript.ScaleUp();

        yield return new WaitForSeconds(1f);

        Collider2D.enabled = true;
    }
}
