/*
 * Fades a wool piece while a Clipper-tagged collider overlaps it, reporting progress once the fade
 * passes a threshold. Leaving the overlap stops the fade, and _currentValue keeps the reached
 * level, so the next overlap continues from there.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SheepWool : Reset
{
    public Sheep Sheep;
    public Collider2D Collider2D;
    public SpriteRenderer Sprite;

    public float Speed = 1;
    private float MinValue = 0.3f;
    private float _currentValue = 1;

    /// <summary>
    /// Reads the sprite's alpha, so a finished piece, snapped to 0, never starts fading again.
    /// </summary>
    private bool IsDisolveDone => Math.Abs(Sprite.color.a) <= MinValue;
    private Coroutine _coroutine;

    public override void ResetToDefault()
    {
        _coroutine = null;
        Collider2D.enabled = true;
        gameObject.SetActive(true);
        _currentValue = 1;
        SetAlfaColor(1);
        base.ResetToDefault();
    }

    IEnumerator _Disolve()
    {
        // With Speed 1, alpha drops from 1 to 0.3 after about 0.7 seconds of overlap.
        var speed = Time.deltaTime * Speed;
        _currentValue -= speed;
        SetAlfaColor(_currentValue);

        // At the threshold the piece is hidden outright and reports one unit of progress.
        if (_currentValue <= MinValue)
        {
            SetAlfaColor(0);
            Collider2D.enabled = false;
            gameObject.SetActive(false);
            Sheep.UpdateProgress();
        }
        else
        {
            yield return new WaitForSeconds(Time.deltaTime);
            // Each step nests the next in this coroutine, so StopAllCoroutines on exit ends the
            // whole chain.
            yield return _Disolve();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Clipper"))
        {
            if (other.gameObject.GetComponent<Clipper>().IsDisabled) return;
            // _coroutine stays set while a fade runs, so a second clipper contact does not start a
            // parallel fade.
            if (_coroutine == null && !IsDisolveDone)
            {
                _coroutine = StartCoroutine(_Disolve());
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Clipper"))
        {
            if (_coroutine != null)
            {
                _coroutine = null;
                StopAllCoroutines();
            }
        }
    }

    private void SetAlfaColor(float value)
    {
        var color = Sprite.color;
        color.a = value;
        Sprite.color = color;
    }
}
