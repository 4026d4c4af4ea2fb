/*
 * Sends one bee home per click once the smoker has been dropped in place. Each run dissolves smoke
 * in, briefly shows the active sprite, stops the bee flying, moves it to its Position and then
 * dissolves the smoke out. _beeList is a working copy of BeeList, rebuilt at reset and used from
 * front to back; when it is empty, the smoker moves away. _isSmoke blocks clicks until a run
 * finishes, and each run reports one progress step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Smoker : Reset
{
    public BaseSceneManager SceneManager;
    public List<Reset> BeeList;
    private List<Reset> _beeList;
    public Disolve Smoke;
    public Move MoveScript;
    public SpriteRenderer SmokerSpriteRenderer;
    public Sprite SmokerSprite;
    public Sprite SmokerActiveSprite;

    private bool _isSmoke;
    private bool _isDrop;

    public void OnDrop()
    {
        _isDrop = true;
        SmokerSpriteRenderer.enabled = true;
    }

    public void OnClick()
    {
        if (!_isSmoke && _isDrop)
        {
            _isSmoke = true;
            StartCoroutine(StartSmoke());
        }
    }

    public override void ResetToDefault()
    {
        _isDrop = false;
        _isSmoke = false;
        // Bees are taken from a copy, so removing them leaves the inspector list unchanged for the
        // next reset.
        _beeList = new List<Reset>(BeeList);

        SmokerSpriteRenderer.enabled = false;
        SmokerSpriteRenderer.sprite = SmokerSprite;

        Smoke.IsInvertReset = false;
        Smoke.Invert = true;
        Smoke.ResetToDefault();

        foreach (Reset bee in BeeList)
        {
            bee.ResetToDefault();
        }

        base.ResetToDefault();
    }

    private IEnumerator StartSmoke()
    {
        if (_beeList.Count > 0)
        {
            Reset bee = _beeList.First();
            _beeList.Remove(bee);

            Smoke.Invert = true;
            Smoke.StartDisolve();

            SmokerSpriteRenderer.sprite = SmokerActiveSprite;

            yield return new WaitForSeconds(0.5f);

            SmokerSpriteRenderer.sprite = SmokerSprite;

            yield return new WaitForSeconds(1f);

            bee.GetComponent<Fly>().Stop();
            bee.GetComponent<Move>().StartMove(bee.Position);

            Smoke.Invert = false;
            Smoke.StartDisolve();

            yield return new WaitForSeconds(1.5f);

            _isSmoke = false;

            // This is checked after the removal, so the run that sends the last bee is also the
            // one that moves the smoker off.
            if (_beeList.Count <= 0)
            {
                MoveScript.StartMove();
            }

            SceneManager.UpdateProgress();
        }
    }
}
