/*
 * Drives a four-stage sunflower scene through BaseSceneManager hooks: stage changes bring in the
 * tractor, then the hand and hose, then crows with a progress bar, and finally sun rays and the
 * basket. Progress updates send the hose away when its stage is done, and in the crow stage fill
 * the bar and bring in more crows at set values. Holes, crows, tractor and hose are added to
 * ResetList in Awake, and OnReset also empties TrashHolder and resets the hand and bar.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SunfloweSceneManager : BaseSceneManager
{
    public HandController Hand;
    public Sprite HandSkin;
    public Transform TrashHolder;

    [Header("Stage 1")]
    public List<SunflowerHole> Holes;
    public Tractor Tractor;

    [Header("Stage 2")]
    public GameObject HandItem;
    public Reset Hose;

    [Header("Stage 3")]
    public ProgressBarBehaviour ProgressBar;
    public List<Reset> Crows;
    [Header("Stage 4")]
    public GameObject SunRays;

    protected override void Awake()
    {
        // OfType drops any hole or crow that does not implement IResetable.
        ResetList.AddRange(Holes.OfType<IResetable>());
        ResetList.AddRange(Crows.OfType<IResetable>());
        ResetList.Add(Tractor);
        ResetList.Add(Hose);
        base.Awake();
    }
    protected override void OnReset()
    {
        ProgressBar.ResetToDefault();

        SunRays.gameObject.SetActive(false);
        foreach (Transform item in TrashHolder)
        {
            // Destroy takes effect at the end of the frame, so removing children while iterating
            // TrashHolder does not disturb the loop.
            Destroy(item.gameObject);
        }
        Hand.ResetToDefault();
        base.OnReset();
    }
    protected override void OnUpdateProgress(StageType currentStage, int progress)
    {
        switch (currentStage)
        {
            case StageType.Stage2:
                if (CurrentStage.IsDone)
                {
                    // Dragging is switched off before the hose moves away, so it cannot be grabbed
                    // mid-move.
                    Hose.GetComponent<DragBehaviour>().enabled = false;
                    Hose.GetComponent<Move>().StartMove();
                }
                break;
            case StageType.Stage3:
                // The cast to float keeps the ratio fractional; integer division would give 0
                // until the stage is done, e.g. 2 of 5 gives 0.4.
                ProgressBar.SetProgress((float)CurrentStage.CurrentProgress / CurrentStage.ProgressToDone);
                if (CurrentStage.IsDone)
                {
                    ProgressBar.Hide();
                }
                // Crows arrive in waves: index 0 at stage start, 1 and 2 at progress 1, 3 to 5 at
                // progress 3, so Crows needs at least six entries.
                if (progress == 1)
                {
                    GameManager.Instance.PlayFarmSound("MoveRavensSound", 2);
                    Crows[1].gameObject.SetActive(true);
                    Crows[2].gameObject.SetActive(true);
                }

                if (progress == 3)
                {
                    GameManager.Instance.PlayFarmSound("MoveRavensSound", 2);
                    Crows[3].gameObject.SetActive(true);
                    Crows[4].gameObject.SetActive(true);
                    Crows[5].gameObject.SetActive(true);
                }
                break;

            default:
                break;
        }
    }
    protected override void OnStageChange(StageType stage)
    {
        switch (stage)
        {
            case StageType.Stage1:
                Tractor.gameObject.SetActive(true);
                break;
            case StageType.Stage2:
                Hand.gameObject.SetActive(true);
                Hand.SetItem(HandItem, new Vector3(0.1f, -0.4f, 0));
                GameManager.Instance.PlayFarmSound("HandWithSeeds", 2);
                StartCoroutine(ActivateHose());
                break;
            case StageType.Stage3:
                GameManager.Instance.PlayRepeatSound("RavensCroak");
                ProgressBar.Show();
                Crows[0].gameObject.SetActive(true);
                GameManager.Instance.PlayFarmSound("MoveRavensSound", 2);
                
                break;
            case StageType.Stage4:
                GameManager.Instance.StopRepeatSound();
                StartCoroutine(ActivateSunRays());
                break;
            default:
                break;
        }
    }

    public void ActivateHoleDropzone()
    {
        int progress = CurrentStage.CurrentProgress;

        // Each progress step maps to one hole; with 7 holes, progress 7 finds no hole and returns.
        if (Holes.Count - 1 < progress)
        {
            return;
        }
        Holes[progress].ActivateDropzone();
    }
    IEnumerator ActivateHose()
    {
        yield return new WaitForSeconds(1);
        // After one second the hand lets go of what it holds and the hose takes its place.
        Hand.ClearChilds();
        Hose.gameObject.SetActive(true);
        Hand.Hide();
    }
    IEnumerator ActivateSunRays()
    {
        SunRays.SetActive(true);
        GameManager.Instance.PlayFarmSound("MainMagic", 3);
        // Holes start growing six seconds after the rays: five before the basket enters and one
        // more after.
        yield return new WaitForSeconds(5);
        GameManager.Instance.PlayFarmSound("BasketJoin");
        Basket.gameObject.SetActive(true);
        // The basket's target x scales with ScreenDifference, while y and z are fixed.
        Basket.GetComponent<Move>().StartMove(new Vector3(ScreenDifference * 1.35f, -0.58f, -5));
        yield return new WaitForSeconds(1);
        foreach (SunflowerHole hole in Holes)
        {
            hole.Grow();
        }

    }
}
