/*
 * Drives the tomato scene's stage flow on top of BaseSceneManager. Awake registers the holes, the
 * tomatoes and the jar for reset. OnReset restores the progress bar, the caterpillar spawner, the
 * sun rays, the hand and the trash. OnStageChange gives the hand a different item in stages 1 to
 * 3, brings in the jar, progress bar and spawner in Stage4, and starts the sun-ray sequence in
 * Stage5. OnUpdateProgress reacts to specific progress values in each stage. OnItemInHand resets
 * the jar during the fourth listed stage and reports progress after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TomatoesSceneManager : BaseSceneManager
{
    public HandController Hand;
    public Sprite HandSkin;

    public Transform TrashHolder;
    public TomatoesHole[] Holes;

    [Header("Stage1")]
    public GameObject HandItem;

    [Header("Stage2")]
    public Transform SeedPosition;
    public GameObject HandItem2;

    [Header("Stage3")]
    public GameObject HandItem3;

    [Header("Stage4")]
    public ProgressBarBehaviour ProgressBar;
    public Reset Jar;
    public List<GameObject> JarCaterpillars;
    public ItemSpawner CatterpillarSpawner;

    [Header("Stage5")]
    public GameObject SunRays;
    public Apple[] Tomatoes;
    public List<GameObject> BasketTomatoes;

    protected override void Awake()
    {
        // OfType keeps only elements that implement IResetable. Everything is added before
        // base.Awake runs.
        ResetList.AddRange(Holes.OfType<IResetable>());
        ResetList.AddRange(Tomatoes.OfType<IResetable>());
        ResetList.Add(Jar);
        base.Awake();
    }

    protected override void OnReset()
    {
        ProgressBar.ResetToDefault();
        // The caterpillar count goes back to 3 because Stage4 raises it to 4 partway through.
        CatterpillarSpawner.Count = 3;
        CatterpillarSpawner.Reset();
        SunRays.gameObject.SetActive(false);
        Hand.ResetToDefault();
        Hand.OnItemInHandEvent.AddListener(OnItemInHand);
        CatterpillarSpawner.enabled = false;
        // Destroy is deferred to the end of the frame, so removing TrashHolder's children does not
        // disturb this loop.
        foreach (Transform filler in TrashHolder)
        {
            Destroy(filler.gameObject);
        }
        base.OnReset();
    }

    protected override void OnStageChange(StageType stage)
    {
        switch (stage)
        {
            case StageType.Stage1:
                Hand.SetSkin(HandSkin);
                Hand.SetItem(HandItem, new Vector3(0, -0.2f), true);
                GameManager.Instance.PlayFarmSound("HandWithShovel", 1);
                Hand.gameObject.SetActive(true);
                break;
            case StageType.Stage2:
                Hand.SetItem(HandItem2, new Vector3(0, -0.4f), true);
                Hand.Show();
                break;
            case StageType.Stage3:
                Hand.SetItem(HandItem3, new Vector3(0, -0.2f), true);
                Hand.Show();
                break;
            case StageType.Stage4:
                ProgressBar.Show();
                Jar.gameObject.SetActive(true);
                // The jar's target x scales with ScreenDifference; a value of 1 gives x = -1.27.
                Jar.GetComponent<Move>().StartMove(new Vector3(
                    ScreenDifference*-1.27f,
                    -0.626f,
                    -3.35f));
                CatterpillarSpawner.enabled = true;
                break;
            case StageType.Stage5:
                StartCoroutine(ActivateSunRays());
                break;
        }
    }

    protected override void OnUpdateProgress(StageType currentStage, int progress)
    {
        var count = 0;
        switch (currentStage)
        {
            case StageType.Stage1:
                // The shovel is removed one step before the stage completes. For example, with
                // ProgressToDone 4 this happens when progress is 3.
                if (CurrentStage.ProgressToDone - 1 == progress)
                {
                    Hand.ReturnItem(ReturnHandItemType.Destroy, null);
                }
                break;
            case StageType.Stage2:
                // The hand switches to its next item and reappears until the stage reports done.
                if (!CurrentStage.IsDone)
                {
                    Hand.SetNext();
                    Hand.Show();
                }
                break;
            case StageType.Stage3:

                break;
            case StageType.Stage4:
                {
                    // The bar fills over ProgressToDone - 1 steps. For example, with
                    // ProgressToDone 6, count is 5: progress 2 shows 0.4, and at 5 the bar is
                    // hidden at 1.0.
                    count = CurrentStage.ProgressToDone - 1;
                    if (CurrentStage.CurrentProgress == count)
                    {
                        ProgressBar.Hide();
                    }
                    ProgressBar.SetProgress(CurrentStage.CurrentProgress / (float)count);
                    // At the third catch, the spawner is raised to 4 and activated again.
                    if (progress == 3)
                    {
                        CatterpillarSpawner.Count = 4;
                        CatterpillarSpawner.Activate();
                    }

                    // The check keeps progress - 1 inside the list. With three jar caterpillars,
                    // progress 4 shows none.
                    if (JarCaterpillars.Count >= progress)
                    {
                        JarCaterpillars[progress - 1].SetActive(true);
                    }
                    if (count == progress)
                    {
                        GameManager.Instance.PlayFarmSound("JarMove", 1);
                        // At the last counted step, the jar sound plays and the hand returns with
                        // the jar object passed in.
                        Hand.ReturnItem(ReturnHandItemType.Ignore, Jar.gameObject);
                    }
                }
                break;
        }
        
    }

    private IEnumerator ActivateSunRays()
    {
        SunRays.SetActive(true);
        GameManager.Instance.PlayFarmSound("MainMagic");
        // Every tomato grows at once. After five seconds, the basket appears and slides to an x
        // that scales with ScreenDifference.
        foreach (var tomato in Tomatoes)
        {
            tomato.Grow();
        }
        yield return new WaitForSeconds(5f);
        GameManager.Instance.PlayFarmSound("BasketJoin", 1);
        Basket.gameObject.SetActive(true);
        Basket.GetComponent<Move>().StartMove(new Vector3(
            ScreenDifference*1.35f,
            -0.58f,
            -2.47f));
    }

    private void OnItemInHand()
    {
        // Index 3 is the fourth entry in Stages. While that stage is current, an item reaching the
        // hand resets the jar.
        if (Stages.IndexOf(CurrentStage) == 3)
        {
            Jar.ResetToDefault();
        }
        // Progress is reported one second later through DelayProgress, not at once.
        StartCoroutine(DelayProgress(1f));
    }
}
