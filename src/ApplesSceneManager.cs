/*
 * Drives a staged apple-tree scene through the base manager's OnStageChange and OnUpdateProgress
 * overrides, and passes every stage to the tree first. Stages 1 to 4 put an item in the hand, and
 * stage 4 swaps that item for a draggable hose that moves away when the stage is done. Stage 5
 * releases ladybirds behind a progress bar and grows the apples on completion, and stage 6 brings
 * in the basket.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class ApplesSceneManager : BaseSceneManager
{
    public Sprite HandSkin;
    public HandController Hand;

    public Transform ShovelHolder;

    [Header("Stage 1")]
    public GameObject HandItem;
    public Tree Tree;

    [Header("Stage 2")]
    public GameObject HandItem2;

    [Header("Stage 3")]
    public GameObject HandItem3;
    public Reset Hose;

    [Header("Stage 4")]
    public ProgressBarBehaviour ProgressBar;
    public Reset[] LadyBirds;
    public GameObject Particle;

    [Header("Stage 5")]
    public GameObject SunRays;
    public GameObject HandItem4;
    public Apple[] Apples;

    protected override void OnReset()
    {
        // Every ShovelHolder child is destroyed outright, and all of this subclass cleanup runs
        // before base.OnReset.
        foreach (Transform child in ShovelHolder.transform)
            Destroy(child.gameObject);

        Hand.ResetToDefault();

        ProgressBar.ResetToDefault();

        SunRays.gameObject.SetActive(false);

        base.OnReset();
    }

    protected override void Awake()
    {
        // OfType skips null slots in LadyBirds and Apples, while Hose and Tree are added directly.
        // All are registered before base.Awake, so ResetList already holds them when the base
        // logic runs.
        ResetList.AddRange(LadyBirds.OfType<IResetable>());
        ResetList.AddRange(Apples.OfType<IResetable>());

        ResetList.Add(Hose);
        ResetList.Add(Tree);

        base.Awake();
    }

    protected override void OnUpdateProgress(StageType currentStage, int progress)
    {
        switch (currentStage)
        {
            case StageType.Stage3:
                break;
            case StageType.Stage4:
                // On completion, dragging is disabled before Move carries the hose off, so drag
                // input no longer moves it.
                if (CurrentStage.IsDone)
                {
                    var dragScript = Hose.GetComponent<DragBehaviour>();

                    dragScript.enabled = false;

                    Hose.GetComponent<Move>().StartMove();
                }

                break;
            case StageType.Stage5:
                // The cast gives float division: 4 of 16 yields 0.25 rather than 0.
                ProgressBar.SetProgress(CurrentStage.CurrentProgress / (float) CurrentStage.ProgressToDone);

                GameManager.Instance.PlayRepeatSound("BugFlyMany");

                // More ladybirds join at fixed progress values: three at 2, three at 5, four at 8
                // and four at 12, after the two shown when the stage starts. Indices reach 15, so
                // LadyBirds needs at least 16 entries.
                if (progress == 2)
                {
                    LadyBirds[2].gameObject.SetActive(true);
                    LadyBirds[3].gameObject.SetActive(true);
                    LadyBirds[4].gameObject.SetActive(true);
                }

                if (progress == 5)
                {
                    LadyBirds[5].gameObject.SetActive(true);
                    LadyBirds[6].gameObject.SetActive(true);
                    LadyBirds[7].gameObject.SetActive(true);
                }

                if (progress == 8)
                {
                    LadyBirds[8].gameObject.SetActive(true);
                    LadyBirds[9].gameObject.SetActive(true);
                    LadyBirds[10].gameObject.SetActive(true);
                    LadyBirds[11].gameObject.SetActive(true);
                }

                if (progress == 12)
                {
                    LadyBirds[12].gameObject.SetActive(true);
                    LadyBirds[13].gameObject.SetActive(true);
                    LadyBirds[14].gameObject.SetActive(true);
                    LadyBirds[15].gameObject.SetActive(true);
                }

                // Completion stops the bug loop, hides the bar, shows the sun rays and starts
                // every apple's grow sequence.
                if (CurrentStage.IsDone)
                {
                    GameManager.Instance.StopRepeatSound();

                    ProgressBar.Hide();

                    SunRays.gameObject.SetActive(true);
                    GameManager.Instance.PlayFarmSound("MainMagic", 3);

                    foreach (var apple in Apples)
                        apple.Grow();
                }

                break;
        }
    }

    protected override void OnStageChange(StageType stage)
    {
        Tree.OnStageChange(stage);

        switch (stage)
        {
            case StageType.Stage1:
                // Only stage 1 sets the skin and activates the hand object; later stages call Show
                // instead.
                Hand.SetSkin(HandSkin);
                Hand.SetItem(HandItem, new Vector3(0f, -0.3f), true);
                GameManager.Instance.PlayFarmSound("HandWithTree", 2);
                Hand.gameObject.SetActive(true);

                break;
            case StageType.Stage2:
                Hand.SetItem(HandItem2, new Vector3(0f, -0.1f), true);
                Hand.Show();
                GameManager.Instance.PlayFarmSound("HandWithTree", 2);

                break;
            case StageType.Stage3:
                Hand.SetItem(HandItem4, new Vector3(0f, -0.1f), true);
                Hand.Show();
                GameManager.Instance.PlayFarmSound("HandWithTree", 2);
                break;
            case StageType.Stage4:
                Hand.SetItem(HandItem3, new Vector3(0.1f, -0.4f, 0f), true);
                Hand.Show();
                GameManager.Instance.PlayFarmSound("HandWithTree", 2);

                // ActivateHose replaces this hand item with the actual hose one second later.
                StartCoroutine(ActivateHose());

                break;
            case StageType.Stage5:
                ProgressBar.Show();

                LadyBirds[0].gameObject.SetActive(true);
                LadyBirds[1].gameObject.SetActive(true);
                GameManager.Instance.PlayRepeatSound("BugFly");

                break;
            case StageType.Stage6:
                StartCoroutine(ActivateBasket());

                break;
            case StageType.LevelEnd:
                break;
            // Stage values outside the listed cases throw rather than being ignored.
            default:
                throw new ArgumentOutOfRangeException(nameof(stage), stage, null);
        }
    }

    IEnumerator ActivateHose()
    {
        yield return new WaitForSeconds(1f);

        Hand.ClearChilds();
        Hose.gameObject.SetActive(true);
        Hand.Hide();
    }

    IEnumerator ActivateBasket()
    {
        yield return new WaitForSeconds(3f);

        GameManager.Instance.PlayFarmSound("BasketJoin");

        Basket.gameObject.SetActive(true);
        // The basket's target x scales with ScreenDifference, while y and z stay fixed.
        Basket.GetComponent<Move>().StartMove(new Vector3(ScreenDifference * 1.35f, -0.58f, -5f));
    }
}
