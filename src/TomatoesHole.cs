/*
 * Runs one tomato hole through dig, seed and water steps. On Awake the hole adds itself once to
 * the scene manager's StageChangeList, so OnStageChange can open each step. Stage2 shows the seed
 * dropzone, Stage3 re-arms the collider and shows the bush, and Stage4 switches the bush animator
 * off. OnThrow shows the shovel for three seconds, then reveals the earth pieces, reports progress
 * and lets the ground dropzone drag. OnDig and OnDrop swap the earth and seed objects for the
 * bush. Water-tagged contact plays and pauses the bush animation, and a per-frame poll marks its
 * finish with particles and a progress report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TomatoesHole : Reset, IStageChange
{
    public BaseSceneManager SceneManager;
    public Transform Particles;
    public Disolve HoleEarthDisolve;
    public GameObject HoleEarthHolder;
    public Disolve EarthHolder;
    public GameObject[] Earth;
    public Dropzone GroundDropzone;
    public GameObject DigShovel;
    public Collider2D Collider2D;
    public Collider2D EarthCollider2D;
    public Dropzone SeedDropzone;
    public Animator BushAnimator;
    public GameObject Seed;
    public GameObject Bush;

    private bool _isDigDone;
    private bool _isBushAnimationStarted;

    public override void Awake()
    {
        // The Contains check keeps the hole listed once, so each stage change reaches it a single
        // time.
        var stageChangeList = SceneManager.StageChangeList;
        if (!stageChangeList.Contains(this))
        {
            stageChangeList.Add(this);
        }

        base.Awake();
    }

    public void UpdateProgress()
    {
        SceneManager.UpdateProgress();
    }

    public void OnDig(GameObject gameObj)
    {
        // Acts only when the dug object is this hole, and only once until ResetToDefault clears
        // _isDigDone.
        if (gameObj == gameObject && !_isDigDone)
        {
            _isDigDone = true;
            // The collider goes off once digging is done; Stage3 turns it on again so water
            // contact can be detected.
            Collider2D.enabled = false;
            HoleEarthHolder.gameObject.SetActive(false);
            EarthHolder.gameObject.SetActive(true);
        }
    }

    public void OnDrop()
    {
        Seed.gameObject.SetActive(true);
        // Both the hole earth and the earth holder dissolve, and the bush replaces the seed before
        // progress is reported.
        HoleEarthDisolve.StartDisolve();
        EarthHolder.StartDisolve();
        Seed.gameObject.SetActive(false);
        Bush.gameObject.SetActive(true);
        UpdateProgress();
    }

    public override void ResetToDefault()
    {
        _isBushAnimationStarted = false;
        // Stopping coroutines cancels a pending _Throw or animation poll, so neither fires after
        // the reset.
        StopAllCoroutines();
        BushAnimator.gameObject.SetActive(false);
        // The animator is left enabled but its object is hidden until Stage3 shows it.
        BushAnimator.enabled = true;
        SeedDropzone.Reset();
        SeedDropzone.gameObject.SetActive(false);
        Bush.gameObject.SetActive(false);
        HoleEarthHolder.gameObject.SetActive(true);
        Seed.gameObject.SetActive(false);
        EarthHolder.gameObject.SetActive(false);
        DigShovel.gameObject.SetActive(false);
        Collider2D.enabled = true;
        EarthCollider2D.enabled = true;
        // The earth pieces stay hidden until _Throw reveals them.
        foreach (var earth in Earth)
        {
            earth.gameObject.SetActive(false);
        }
        _isDigDone = false;
        base.ResetToDefault();
    }

    public void OnStageChange(StageType stage)
    {
        switch (stage)
        {
            case StageType.Stage2:
                SeedDropzone.gameObject.SetActive(true);
                break;
            case StageType.Stage3:
                Collider2D.enabled = true;
                BushAnimator.gameObject.SetActive(true);
                break;
            case StageType.Stage4:
                BushAnimator.enabled = false;
                break;
        }
    }

    public void OnThrow()
    {
        StartCoroutine(_Throw());
    }

    private IEnumerator _Throw()
    {
        DigShovel.SetActive(true);
        // The shovel stays visible for three seconds before the sound, particles and earth pieces
        // appear.
        yield return new WaitForSeconds(3f);
        GameManager.Instance.PlayFarmSound("MagicShort", 3);
        DigShovel.SetActive(false);
        EarthCollider2D.enabled = false;
        // Particles is a Transform, so the one-second Destroy targets its gameObject. The instance
        // is spawned at the earth holder with no parent.
        var particles = Instantiate(Particles, EarthHolder.transform.position, Quaternion.identity);
        Destroy(particles.gameObject, 1f);
        foreach (var earth in Earth)
        {
            earth.gameObject.SetActive(true);
        }
        // Waits one frame after revealing the earth before progress is reported and the ground
        // dropzone starts allowing drags.
        yield return 0;
        UpdateProgress();
        GroundDropzone.SetActiveDragItem(true);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Water"))
        {
            // Only the first water contact fires "IsStart" and starts the poll; later contacts
            // just set the speed back to 1.
            if (!_isBushAnimationStarted)
            {
                _isBushAnimationStarted = true;
                BushAnimator.enabled = true;
                BushAnimator.SetTrigger("IsStart");
                StartCoroutine(CheckAnimationDone(UpdateProgress, BushAnimator, false));
            }

            BushAnimator.speed = 1;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Water"))
        {
            BushAnimator.speed = 0;
        }
    }

    private IEnumerator CheckAnimationDone(Action action, Animator animator, bool isDisable = true)
    {
        // Time.deltaTime is read when each check starts, so the poll runs about once per frame
        // rather than every half second.
        yield return new WaitForSeconds(Time.deltaTime);
        if (animator.GetCurrentAnimatorStateInfo(0).IsTag("Finish"))
        {
            // The finish particles appear 0.6 units above the hole and get no parent.
            var positionFix = Transform.position;
            positionFix.y += 0.6f;
            var particles = Instantiate(Particles, positionFix, Quaternion.identity);
            GameManager.Instance.PlayFarmSound("MagicShort");
            Destroy(particles.gameObject, 1f);
            if (isDisable)
            {
                animator.enabled = false;
            }
            else
            {
                animator.speed = 1;
            }

            action?.Invoke();
        }
        else
        {
            StartCoroutine(CheckAnimationDone(action, animator, isDisable));
        }
    }
}
