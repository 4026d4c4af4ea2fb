/*
 * Drives a level as an ordered list of stages whose list index is read as the StageType. Enabling
 * resets every stage and registered resettable, then announces Stage1 a second later. Each
 * UpdateProgress adds one to the current stage and notifies the subclass and the listeners. When a
 * stage is done, the next stage is announced; after the last stage, LevelEnd is announced once and
 * the level-end sequence runs. Disabling resets everything again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public interface IUpdateProgress
{
    void OnUpdateProgress(StageType stage, int progress);
}
public interface IStageChange
{
    void OnStageChange(StageType stage);
}
public abstract class BaseSceneManager : MonoBehaviour
{
    public List<SceneStage> Stages;
    protected Transform Transform;
    public List<IUpdateProgress> UpdateProgressList = new List<IUpdateProgress>();
    public List<IStageChange> StageChangeList = new List<IStageChange>();
    protected List<IResetable> ResetList = new List<IResetable>();
    protected SceneStage CurrentStage;
    private bool _isLevelEnd;
    [Header("Level End")]
    public SceneHolder SceneHolder;
    public Reset Basket;
    public GameObject Character, Rays;
    public string CharacterAnimatorParametr = string.Empty;
    public string ItemsDropSound;
    protected float ScreenDifference { get { return GeneralSettings.ScreenDifference; } }    

    protected abstract void OnUpdateProgress(StageType currentStage, int progress);
    protected abstract void OnStageChange(StageType stage);
    protected virtual void Awake()
    {
        Transform = GetComponent<Transform>();
        // The basket is reset together with the other resettables on every enable and disable.
        ResetList.Add(Basket);
    }

    protected virtual void OnEnable()
    {
        ResetToDefault();
        CurrentStage = Stages.FirstOrDefault();

        if (CurrentStage == null)
        {
            Debug.LogError(string.Format("Please add stage to SceneManager in {0} object", gameObject.name));
        }
        StartCoroutine(StartFirstStage());
    }

    private IEnumerator StartFirstStage()
    {
        yield return new WaitForSeconds(1);
        UpdateStage(StageType.Stage1);
    }

    private void OnDisable()
    {
        ResetToDefault();
    }

    public IEnumerator DelayProgress(float delay)
    {
        yield return new WaitForSeconds(delay);
        UpdateProgress();
    }

    public void UpdateProgress()
    {
        CurrentStage.Update();
        var index = Stages.IndexOf(CurrentStage);
        // The list index is cast directly to StageType, so the enum's values must follow the order
        // of Stages.
        var currentStage = (StageType)index;
        OnUpdateProgress(currentStage, CurrentStage.CurrentProgress);
        foreach (var item in UpdateProgressList)
        {
            item.OnUpdateProgress(currentStage, CurrentStage.CurrentProgress);
        }

        if (CurrentStage.IsDone)
        {
            var nextIndex = index + 1;
            var nextStage = (StageType)nextIndex;
            if (nextIndex >= Stages.Count)
            {                
                // A progress after the level end is counted but ends nothing again.
                if (_isLevelEnd) return;
                _isLevelEnd = true;
                UpdateStage(StageType.LevelEnd);
                StartCoroutine(OnLevelEnd());
            }
            else
            {                
                CurrentStage = Stages[nextIndex];
                // Pending DelayProgress and StartFirstStage coroutines on this component are
                // cancelled, so queued progress does not count toward the new stage.
                StopAllCoroutines();
                UpdateStage(nextStage);
            }
        }
    }

    public void FinishStage()
    {
        // Sets the stage to its target so the following UpdateProgress completes it and advances;
        // the progress ends at ProgressToDone plus one.
        CurrentStage.CurrentProgress = CurrentStage.ProgressToDone;
        UpdateProgress();
    }

    protected virtual void OnReset()
    {
    }
    protected virtual IEnumerator OnLevelEnd()
    {
        Basket.gameObject.SetActive(true);
        var moveBasket = Basket.GetComponent<Move>();
        var dragBehaviour = Basket.GetComponent<DragBehaviour>();
        if (dragBehaviour)
        {
            dragBehaviour.enabled = false;
        }
        if (moveBasket)
        {
            moveBasket.StartMove();
            GameManager.Instance.PlayFarmSound("BasketLeft", 3);
        }

        yield return new WaitForSeconds(2f);


        // Input stays blocked until ResetToDefault unblocks it on the next enable or disable.
        GameManager.BlockInput();
        GameManager.Instance.PlayFarmSound(Random.Range(0, 2) == 1 ? "MainMagic1" : "MainMagic");


        Rays.SetActive(true);
        Character.SetActive(true);

        if (!string.IsNullOrEmpty(CharacterAnimatorParametr))
        {
            var animator = Character.GetComponent<Animator>();
            // The animator is held still for 0.3 seconds after the bool is set, then released
            // together with the drop sound.
            animator.speed = 0;
            animator.SetBool(CharacterAnimatorParametr, true);
            yield return new WaitForSeconds(0.3f);
            GameManager.Instance.PlayFarmSound(ItemsDropSound, 1);
            animator.speed = 1;
        }

        Debug.Log("LevelDone");

        yield return new WaitForSeconds(3);

        // The character is hidden only after the holder is told the level is done.
        SceneHolder.LevelDone();
        Character.SetActive(false);

    }
    private void UpdateStage(StageType stage)
    {
        OnStageChange(stage);
        foreach (var item in StageChangeList)
        {
            item.OnStageChange(stage);
        }
    }
    /// <summary>
    /// Runs on both enable and disable, so a replayed level starts at zero progress with input
    /// unblocked and level end re-armed.
    /// </summary>
    private void ResetToDefault()
    {
        if (Character)
        {
            Character.SetActive(false);
        }

        foreach (var item in Stages)
        {
            item.Reset();
        }
        _isLevelEnd = false;

        GameManager.UnblockInput();

        foreach (var item in ResetList)
        {
            item.ResetToDefault();
        }
        OnReset();
    }
}
