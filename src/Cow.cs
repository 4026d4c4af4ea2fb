/*
 * Drives the cow through the milk scene. In Stage1, hay dragged onto it sets the IsHay animator
 * flag and Eat plays the eating sequence. In Stage2, two clicks on the shown can fill it, and a
 * full can is then spawned and slid to a free slot. Each timed sequence blocks input through
 * GameManager and waits, via CheckAnimationDone, for animator layer 0 to reach an Idle-tagged
 * state. It then releases input and reports to the scene manager through UpdateProgress.
 * ResetToDefault returns the objects, flags and milking counter to their Stage1 layout.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Cow : Reset
{
    public BaseSceneManager SceneManager;

    public Animator Animator;

    [Header("Stage1")]
    public Dropzone HayDropzone;

    [Header("Stage2")]
    public Dropzone CanDropzone;
    public GameObject Can;
    public GameObject CanHint;
    public GameObject SpawnParticles;
    public GameObject FullCanPrefab;
    public GameObject Milk;
    public GameObject Tap;
    public Collider2D Collider2D;
    public bool IsMilk;

    public List<Transform> FullCanPositions;
    public Move Move;

    private readonly List<GameObject> _fullCans = new List<GameObject>();
    /// <summary>
    /// Working copy of FullCanPositions, rebuilt in OnEnable so every slot is free again; MoveCan
    /// takes slots from its front, so each full can gets a different position.
    /// </summary>
    private List<Transform> _fullCanPositions;

    /// <summary>
    /// True while a fill sequence runs; OnClick ignores clicks meanwhile, so a second fill cannot
    /// start on top of the first.
    /// </summary>
    private bool _isFillCan;
    /// <summary>
    /// Counts clicks in the current filling; the second click completes the can, and OnMilkingEnd
    /// sets it back to 0.
    /// </summary>
    private int _milkingCount;
    private StageType _currentStage;

    private void OnEnable()
    {
        _fullCanPositions = FullCanPositions.ToList();
    }

    public void OnClick()
    {
        switch (_currentStage)
        {
            case StageType.Stage2:
                if (!_isFillCan && Can.activeSelf)
                {
                    FillCan();
                }
                break;
        }
    }

    public void OnStageChange(StageType stage)
    {
        _currentStage = stage;
        switch (stage)
        {
            case StageType.Stage2:
                // The assigned collider is turned off so hay triggers no longer register, and the
                // can dropzone takes the hay dropzone's place.
                Collider2D.enabled = false;
                IsMilk = true;
                CanDropzone.gameObject.SetActive(true);
                HayDropzone.gameObject.SetActive(false);
                break;
        }
    }

    public void UpdateProgress()
    {
        // Input was blocked by Eat or FillCan; it is released before progress is reported.
        GameManager.UnblockInput();
        SceneManager.UpdateProgress();
    }

    #region Animation and other logic

    public void Eat()
    {
        GameManager.BlockInput();
        Animator.SetTrigger("IsEat");
        GameManager.Instance.PlayAndRepeatSound(SoundType.Farm, "CowEat", 0, 0.9f, 4);
        GameManager.Instance.PlaySoundWithDelay(SoundType.Farm, "CowSound", 1, 5f);
        StartCoroutine(DisableHay());
        StartCoroutine(CheckAnimationDone(UpdateProgress));
    }

    private IEnumerator DisableHay()
    {
        // The hay is hidden half a second into the eating animation rather than at the moment of
        // the drop.
        yield return new WaitForSeconds(0.5f);

        Animator.SetBool("IsHay", false);
        if (HayDropzone.DragItem != null)
        {
            HayDropzone.DragItem.gameObject.SetActive(false);
        }
    }

    public void ShowEmptyCan()
    {
        Tap.SetActive(true);
        Can.SetActive(true);
        CanDropzone.gameObject.SetActive(false);
    }

    public void FillCan()
    {
        if (!Can.activeSelf)
        {
            return;
        }

        _isFillCan = true;
        GameManager.BlockInput();
        Animator.SetTrigger("IsFillCan");
        GameManager.Instance.PlayFarmSound("FillCanSound");
        Milk.SetActive(true);

        // Example: the first click makes the count 1, so once the animation is back at Idle plus 2
        // s only the milk stream is hidden and input freed; the second click makes it 2 and ends
        // in OnMilkingEnd instead.
        _milkingCount++;
        if (_milkingCount == 1)
        {
            StartCoroutine(CheckAnimationDone(() =>
            {
                _isFillCan = false;
                GameManager.UnblockInput();
                Milk.SetActive(false);
            }, delayInvoke: 2f));
        }
        else
        {
            StartCoroutine(CheckAnimationDone(OnMilkingEnd, delayInvoke: 2f));
        }
    }

    public void Remove()
    {
        Move.StartMove();
        Animator.SetTrigger("IsWalk");
        GameManager.Instance.PlayFarmSound("CowMove", 3);
    }

    private void OnMoveDone()
    {
        ResetToDefault();
    }

    #endregion

    public override void ResetToDefault()
    {
        base.ResetToDefault();

        // Spawned full cans are destroyed, and the dropzones, collider and props go back to the
        // Stage1 layout.
        foreach (var can in _fullCans)
        {
            Destroy(can);
        }

        CanDropzone.Reset();
        CanDropzone.gameObject.SetActive(false);
        Collider2D.enabled = true;
        HayDropzone.gameObject.SetActive(true);

        Can.SetActive(false);
        Tap.SetActive(false);
        Milk.SetActive(false);
        CanHint.SetActive(false);

        IsMilk = false;
        _isFillCan = false;
        _milkingCount = 0;
    }

    #region Physic2D events

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Hay"))
        {
            Animator.SetBool("IsHay", true);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Hay"))
        {
            Animator.SetBool("IsHay", false);
        }
    }

    #endregion

    #region Milking

    private void OnMilkingEnd()
    {
        // Clears the count, hides the tap, milk and empty can, and reopens the dropzone so another
        // empty can may be dropped for the next filling.
        CanDropzone.Reset();
        _milkingCount = 0;

        Tap.SetActive(false);
        Milk.SetActive(false);
        Can.SetActive(false);
        CanDropzone.gameObject.SetActive(true);

        // The full can spawns where the prefab asset itself sits; the particle effect at the same
        // point is destroyed after 1 s.
        var spawnPosition = FullCanPrefab.transform.position;
        var fullCan = Instantiate(FullCanPrefab, spawnPosition, Quaternion.identity);
        _fullCans.Add(fullCan);
        fullCan.SetActive(true);
        var spawnParticle = Instantiate(SpawnParticles, spawnPosition, Quaternion.identity);
        GameManager.Instance.PlayFarmSound("MagicShort", 1);

        StartCoroutine(MoveCan(fullCan.transform));
        Destroy(spawnParticle, 1.0f);
    }

    private IEnumerator MoveCan(Transform can)
    {
        // Moves only when a free slot remains; the slot is removed from the list so the next can
        // takes the following one.
        if (_fullCanPositions.Count > 0)
        {
            var targetPosition = _fullCanPositions.First();
            _fullCanPositions.Remove(targetPosition);

            var destination = targetPosition.position;
            yield return MoveCanToPosition(can, destination);
        }
    }

    private IEnumerator MoveCanToPosition(Transform can, Vector3 destination)
    {
        // Steps 5 units per second toward the target and re-enters itself after a short wait,
        // until the distance measured before the step is under 0.1. For example, 1 unit away at 60
        // fps takes about 12 steps. Arrival ends the fill and reports progress.
        var currentPosition = can.position;
        var newPosition = Vector3.MoveTowards(currentPosition, destination, Time.deltaTime * 5f);
        can.position = newPosition;

        if (Vector3.Distance(currentPosition, destination) < 0.1f)
        {
            _isFillCan = false;
            UpdateProgress();
        }
        else
        {
            yield return new WaitForSeconds(Time.deltaTime);

            yield return MoveCanToPosition(can, destination);
        }
    }

    /// <summary>
    /// Checks after one frame's delay whether animator layer 0 is in an Idle-tagged state. If not,
    /// a fresh coroutine repeats the check and this one ends. Once idle, it waits delayInvoke
    /// seconds before running the callback.
    /// </summary>
    private IEnumerator CheckAnimationDone(System.Action action, float delayInvoke = 0.0f)
    {
        yield return new WaitForSeconds(Time.deltaTime);

        if (Animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
        {
            yield return new WaitForSeconds(delayInvoke);

            action?.Invoke();
        }
        else
        {
            StartCoroutine(CheckAnimationDone(action, delayInvoke));
        }
    }

    #endregion
}
