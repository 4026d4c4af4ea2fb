/*
 * Drives a tree-planting scene through its stages. Each Dig hides the current tree-earth piece and
 * disables the shovel dropzone for a second. Each Throw shows the digging shovel for three
 * seconds, reveals the next earth piece, reports progress, and after the third throw calls End on
 * the shovel. OnSeedDrop shows the tree and reports progress. Water and fertilizer contacts play
 * the tree and fertilizer animations only while overlapping, and CheckAnimationDone reports
 * progress once an animation reaches a "Finish" state.
 */
using System;
using System.Collections;
using UnityEngine;

public class Tree : Reset
{
    public BaseSceneManager SceneManager;
    [Header("Stage 1")]
    public GameObject ShovelDropzone;
    public GameObject DigShovel;
    public Dropzone GroundDropzone;
    public GameObject[] TreeEarth;
    public Disolve TreeEarthHolder;
    public GameObject[] Earth;
    public Disolve EarthHolder;
    [Header("Stage 2")]
    public Dropzone SeedDropzone;
    public GameObject TreeImage;
    [Header("Stage 4")]
    public Collider2D Collider2D;
    public Animator FertilizerAnimator;
    public Animator TreeAnimator;
    public Transform Particles;

    /// <summary>
    /// Index into TreeEarth and Earth; it counts completed throws and is reset to 0.
    /// </summary>
    private int _currentEarthIndex;
    
    public void UpdateProgress()
    {
        SceneManager.UpdateProgress();
    }
    
    public override void ResetToDefault()
    {
        // Stops any pending throw or animation poll so none of them reports progress after the
        // reset.
        StopAllCoroutines();
        Collider2D.enabled = false;
        TreeAnimator.enabled = false;
        TreeImage.SetActive(false);
        
        ShovelDropzone.gameObject.SetActive(true);
        SeedDropzone.gameObject.SetActive(false);
        _currentEarthIndex = 0;

        base.ResetToDefault();
    }

    /// <summary>
    /// Stages without a case leave everything unchanged.
    /// </summary>
    public void OnStageChange(StageType stage)
    {
        switch (stage)
        {
            case StageType.Stage2:
                ShovelDropzone.gameObject.SetActive(false);
                SeedDropzone.gameObject.SetActive(true);
                break;
            case StageType.Stage3:
                Collider2D.enabled = true;
                break;
            case StageType.Stage4:
                TreeAnimator.enabled = false;
                break;
            case StageType.Stage6:
                Collider2D.enabled = false;
                break;
        }
    }

    public void OnSeedDrop()
    {
        TreeImage.SetActive(true);
        TreeAnimator.enabled = true;

        foreach (var earth in TreeEarth)
        {
            earth.SetActive(true);
        }
        
        TreeEarthHolder.StartDisolve();
        EarthHolder.StartDisolve();
        
        UpdateProgress();
    }

    public void Throw()
    {
        StartCoroutine(_Throw());
    }

    public void Dig()
    {
        StartCoroutine(DisableShowelDropzone());
        // The index only advances in _Throw, so a repeated dig before the throw finishes hides the
        // same piece.
        TreeEarth[_currentEarthIndex].SetActive(false);
    }

    IEnumerator DisableShowelDropzone()
    {
        ShovelDropzone.gameObject.SetActive(false);
        yield return new WaitForSeconds(1);
        ShovelDropzone.gameObject.SetActive(true);
    }

    IEnumerator _Throw()
    {
        DigShovel.SetActive(true);
        yield return new WaitForSeconds(3);
        GameManager.Instance.PlayFarmSound("MagicShort", 3);
        DigShovel.SetActive(false);
        // On the first throw Earth[0] appears and the index becomes 1; the third shows Earth[2],
        // the index reaches 3, and End is called below.
        Earth[_currentEarthIndex].SetActive(true);

        Transform particle = Instantiate(Particles, EarthHolder.transform.position, Quaternion.identity);
        // Each particle instance is removed after one second.
        Destroy(particle.gameObject, 1);

        _currentEarthIndex++;
        // Yielding 0 waits one frame before reporting progress.
        yield return 0;

        UpdateProgress();
        GroundDropzone.SetActiveDragItem(true);
        
        if (_currentEarthIndex >= 3)
            GroundDropzone.DragItem.GetComponent<Shovel>().End();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Water"))
        {
            // The animation starts only if it is not already running; otherwise the overlap just
            // resumes it by restoring its speed.
            if (!TreeAnimator.enabled || !TreeAnimator.gameObject.activeSelf)
            {
                GameManager.Instance.PlayFarmSound("TreeGrowing");
                TreeAnimator.enabled = true;
                TreeAnimator.SetTrigger("IsStart");
                FertilizerAnimator.SetTrigger("IsStart");
                FertilizerAnimator.speed = 1;
                StartCoroutine(CheckAnimationDone(UpdateProgress, TreeAnimator));
            }

            TreeAnimator.speed = 1;
        }


        else if (other.gameObject.CompareTag("Fertilizer"))
        {
            if (!FertilizerAnimator.enabled || !FertilizerAnimator.gameObject.activeSelf)
            {
                FertilizerAnimator.gameObject.SetActive(true);
                FertilizerAnimator.enabled = true;
                FertilizerAnimator.SetTrigger("IsStart");
                // With isDisable false, the fertilizer animator stays enabled at speed 1 after
                // finishing.
                StartCoroutine(CheckAnimationDone(UpdateProgress, FertilizerAnimator, false));
            }

            FertilizerAnimator.speed = 1;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Water"))
        {
            // Speed 0 pauses rather than stops, so re-entering resumes where it left off.
            TreeAnimator.speed = 0;
        }

        else if (other.gameObject.CompareTag("Fertilizer") ||
                 other.gameObject.CompareTag("FertilizerOff"))
        {
            // "FertilizerOff" is included because a released fertilizer switches its tag, and the
            // animation still has to pause.
            FertilizerAnimator.speed = 0;
        }
    }

    /// <summary>
    /// Checks about once per frame by restarting itself until the base layer reaches a state tagged
    /// "Finish", then runs the action.
    /// </summary>
    IEnumerator CheckAnimationDone(Action action, Animator animator, bool isDisable = true)
    {
        yield return new WaitForSeconds(Time.deltaTime);
        if (animator.GetCurrentAnimatorStateInfo(0).IsTag("Finish"))
        {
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
