/*
 * Runs one sunflower planting spot: a reset hides the sunflower, seed dropzone, arrow and earth,
 * and turns off the trigger collider. ActivateDropzone shows the dropzone and its arrow.
 * OnSeedDrop reports progress, hides both, starts the earth dissolve, shows the sunflower and arms
 * the trigger. From then on, a "Water"-tagged collider overlapping the trigger plays the sunflower
 * animation and leaving pauses it. The first contact starts a poll that reports progress once the
 * animator reaches the state tagged "Finish". The two flags make particles and the animation start
 * one-shot until the next reset.
 */
using System;
using System.Collections;
using UnityEngine;

public class SunflowerHole : Reset
{
    public BaseSceneManager SceneManager;
    public GameObject Arrow;
    public Disolve Earth;
    public GameObject Sunflower;
    public GameObject SeedDropzone;
    public Animator SunflowerAnimator;
    public Reset Seed;
    public GameObject Particles;

    private Collider2D _triggerCollider;
    private bool _isSunflowerAnimationStarted;
    private bool _isParticlesShowed;
    public Reset Top;

    public override void Awake()
    {
        // The trigger collider is cached before base.Awake. ResetToDefault fetches it again if it
        // is still null, so a reset that runs first does not fail.
        _triggerCollider = GetComponent<BoxCollider2D>();
        base.Awake();
    }

    public override void ResetToDefault()
    {
        if (_triggerCollider == null)
        {
            _triggerCollider = GetComponent<BoxCollider2D>();
        }

        // The trigger stays off until _OnSeedDrop turns it on, so water cannot start growth before
        // a seed is planted.
        _triggerCollider.enabled = false;
        Seed.ResetToDefault();
        Arrow.gameObject.SetActive(false);
        _isParticlesShowed = false;
        _isSunflowerAnimationStarted = false;
        Sunflower.SetActive(false);
        // The animator is turned back on so a later water contact can drive it from the start
        // again.
        SunflowerAnimator.enabled = true;
        SeedDropzone.SetActive(false);
        Earth.ResetToDefault();
        Earth.gameObject.SetActive(false);
        Top.ResetToDefault();
        base.ResetToDefault();
    }

    public void ActivateDropzone()
    {
        SeedDropzone.SetActive(true);
        Arrow.gameObject.SetActive(true);
    }

    public void ShowParticles()
    {
        // The particle burst plays once; only ResetToDefault clears the flag.
        if (_isParticlesShowed)
        {
            return;
        }
        _isParticlesShowed = true;
        // The particles spawn at the seed, parented to this hole, and are destroyed after one
        // second.
        var particles = Instantiate(Particles, Seed.Transform.position, Quaternion.identity, Transform);
        Destroy(particles, 1f);
    }

    public void Grow()
    {
        Seed.gameObject.SetActive(true);
        Top.gameObject.SetActive(true);
    }

    public void OnSeedDrop()
    {
        StartCoroutine(_OnSeedDrop());
    }

    private IEnumerator _OnSeedDrop()
    {
        UpdateProgress();
        SeedDropzone.SetActive(false);
        Arrow.gameObject.SetActive(false);
        Earth.gameObject.SetActive(true);
        Earth.StartDisolve();
        Sunflower.SetActive(true);
        _triggerCollider.enabled = true;
        yield return new WaitForSeconds(1f);
    }

    public void UpdateProgress()
    {
        SceneManager.UpdateProgress();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Water"))
        {
            // Only the first water contact fires "IsStart" and starts the poll. Later contacts
            // only resume the paused speed.
            if (!_isSunflowerAnimationStarted)
            {
                _isSunflowerAnimationStarted = true;
                SunflowerAnimator.enabled = true;
                SunflowerAnimator.SetTrigger("IsStart");
                // Passing false keeps the animator enabled when the animation ends, and
                // UpdateProgress runs once at that point.
                StartCoroutine(CheckAnimationDone(UpdateProgress, SunflowerAnimator, false));
            }
            SunflowerAnimator.speed = 1f;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Water"))
        {
            // Pausing instead of stopping keeps the animation's position, so growth only advances
            // while water overlaps the trigger.
            SunflowerAnimator.speed = 0f;
        }
    }

    /// <summary>
    /// Checks layer 0 every half second by starting a fresh copy of itself until the current state
    /// has the tag "Finish". For example, a 1.2 s animation with no pauses is caught at the third
    /// check, about 1.5 s after the start.
    /// </summary>
    private IEnumerator CheckAnimationDone(Action action, Animator animator, bool isDisable = true)
    {
        yield return new WaitForSeconds(.5f);
        if (animator.GetCurrentAnimatorStateInfo(0).IsTag("Finish"))
        {
            if (isDisable)
            {
                animator.enabled = false;
            }
            else
            {
                // The speed is set back to 1 so a water exit just before the finish does not leave
                // the animator frozen.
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
