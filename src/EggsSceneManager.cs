/*
 * Runs a two-stage hen scene: in stage 1 the player feeds worms to hens, and in stage 2 hens lay
 * eggs that fill a basket. Stage changes and progress arrive through the base class's
 * OnStageChange and OnUpdateProgress overrides, which drive the progress bar, the worm spawner and
 * the egg loop. The scene-wide IsFirstTime flag is reset to true on reset and at stage 1 start,
 * and cleared at the first stage 1 progress. SpawnEgg reschedules itself while its stage is
 * current and unfinished, then destroys every egg it laid.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EggsSceneManager : BaseSceneManager
{
    [Header("Stage 1")]
    public ItemSpawner WormSpawner;
    
    [Header("Stage 2")]
    public ProgressBarBehaviour ProgressBar;
    
    public List<Hen> Chickens;
    public GameObject EggPrefab;
    public GameObject EggCollider;
    public List<GameObject> BasketEggs;
    public bool IsFirstTime;

    /// <summary>
    /// Every egg laid by SpawnEgg is added here so ClearEggs can destroy it; entries are never
    /// removed.
    /// </summary>
    private readonly List<GameObject> _eggs = new List<GameObject>();

    /// <summary>
    /// When the scene flag is still set, only the last hen gets its own IsFirstTime set, so only
    /// that hen can show the arrow on this opening.
    /// </summary>
    public void OpenMouth(bool isOpen)
    {
        if (IsFirstTime)
        {
            Chickens.Last().IsFirstTime = true;
        }

        foreach (var hen in Chickens)
        {
            hen.OpenMouse(isOpen);
        }
    }

    protected override void OnReset()
    {
        ProgressBar.ResetToDefault();
        WormSpawner.Reset();
        ClearEggs();
        // IsFirstTime is set after base.OnReset has run.
        base.OnReset();
        IsFirstTime = true;
    }

    protected override void Awake()
    {
        // Basket and hens are added to ResetList before base.Awake runs.
        ResetList.Add(Basket);
        ResetList.AddRange(Chickens.OfType<IResetable>());

        base.Awake();
    }

    protected override void OnStageChange(StageType stage)
    {
        GameManager.Instance.PlayFarmSound("HenCackle", 1);

        switch (stage)
        {
            case StageType.Stage1:
                // Re-arms the flag so the arrow hint can appear again for this stage.
                IsFirstTime = true;
                ProgressBar.Show();

                WormSpawner.gameObject.SetActive(true);
                WormSpawner.SpawnNext();
                break;
            case StageType.Stage2:
                ProgressBar.ResetToDefault();
                WormSpawner.Reset();
                ProgressBar.Show();

               GameManager.Instance.PlayFarmSound("BasketJoin");
               Basket.gameObject.SetActive(true);
               Basket.GetComponent<Move>().StartMove(new Vector3(0, -0.58f, -5));
               EggCollider.SetActive(true);
               // Starts the self-repeating egg loop after a 2 second delay, bound to the stage
               // object current now.
               StartCoroutine(SpawnEgg(CurrentStage, 2));
               break;
        }
    }

    protected override void OnUpdateProgress(StageType currentStage, int progress)
    {
        switch (currentStage)
        {
            case StageType.Stage1:
                {
                    // Any stage 1 progress ends the first-time hint for the rest of the stage.
                    IsFirstTime = false;
                    ProgressBar.SetProgress((float)CurrentStage.CurrentProgress / CurrentStage.ProgressToDone);

                    if (!CurrentStage.IsDone)
                    {
                        foreach (var chicken in Chickens)
                        {
                            chicken.OpenMouse(false);
                        }

                        // Closing mouths and respawning the worm after each feed keeps one worm in
                        // play until the stage is done.
                        WormSpawner.Reset();
                        WormSpawner.SpawnNext();
                    }
                    else
                    {
                        ProgressBar.Hide();
                    }

                    break;
                }
            case StageType.Stage2:
                {
                    ProgressBar.SetProgress((float)CurrentStage.CurrentProgress / CurrentStage.ProgressToDone);
                    if (CurrentStage.IsDone)
                    {
                        ProgressBar.Hide();
                    }

                    // Progress is treated as 1-based: progress 3 shows BasketEggs[2], and any
                    // progress beyond the basket's egg count only moves the bar.
                    if (BasketEggs.Count < progress) return;

                    BasketEggs[progress - 1].SetActive(true);
                    break;
                }
        }
    }

    IEnumerator SpawnEgg(SceneStage stage, float delay)
    {
        yield return new WaitForSeconds(delay);

        var hen = Chickens[Random.Range(0, Chickens.Count)];
        // Eggs fall faster as the stage advances: CurrentProgress 4 gives 0.5 + 2 * 0.1 = 0.7, and
        // 3 gives 0.65 since the division is in floats.
        var progress = 0.5f + (CurrentStage.CurrentProgress / 2f) * 0.1f;
        var egg = hen.LayEgg(progress);
        _eggs.Add(egg);

        yield return new WaitForSeconds(1.5f);
        // The loop stops once the stage has changed or is done; then all laid eggs are removed.
        if (CurrentStage == stage && !stage.IsDone)
        {
            StartCoroutine(SpawnEgg(stage, 0));
        }
        else
        {
            ClearEggs();
        }
    }

    void ClearEggs()
    {
        // The filter uses Unity's object truth test, which skips eggs already destroyed.
        foreach (var egg in _eggs.Where(item => item))
        {
            Destroy(egg.gameObject);
        }
    }
}
