/*
 * Runs a four-stage carrot scene through the base manager's OnStageChange and OnUpdateProgress
 * overrides. Stage 1 is a mole round: ShowMole raises waves of moles in random holes, each
 * progress report advances a bar, and HideMoles retracts lingering moles before starting a new
 * wave. On completion the holes shrink and open seed drop zones. Stage 2 hands out seeds, stage 3
 * swaps the hand's item for a hose that is sent away once watering is done, and stage 4 brings in
 * the basket and shows every carrot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
///     Менеджер для сцены.
/// </summary>
public class CarrotsSceneManager : BaseSceneManager
{
    /// <summary>
    ///     Спавнер лунок сцены с морковкой.
    /// </summary>
    public ItemSpawner HoleSpawner;

    /// <summary>
    ///     Список лунок сцены с морковкой.
    /// </summary>
    public List<Hole> Holes;

    /// <summary>
    ///     Область справа.
    /// </summary>
    public GameObject RightFitter;

    /// <summary>
    ///     Родительская область для зерен.
    /// </summary>
    public GameObject SeedsHolder;

    [Header("Stage 1")]
    /// <summary>
    ///     Игровое поле первой стадии.
    /// </summary>
    public Reset Background;

    /// <summary>
    ///     Прогресс бар для первой стадии.
    /// </summary>
    public ProgressBarBehaviour ProgressBar;

    [Header("Stage 2")]
    /// <summary>
    ///     Скин для руки.
    /// </summary>
    public Sprite HandSkin;

    /// <summary>
    ///     Зерна, которые находятся в руке.
    /// </summary>
    public GameObject HandItem;

    /// <summary>
    ///     Рука игрока.
    /// </summary>
    public HandController Hand;

    /// <summary>
    ///     Зерна на земле.
    /// </summary>
    public GameObject GroundSeeds;

    /// <summary>
    ///     Точка, куда попадут зерна.
    /// </summary>
    public Transform SeedsPoint;

    [Header("Stage 3")]
    /// <summary>
    ///     Объект, который будет показан в руки.
    /// </summary>
    public GameObject HandItem2;

    /// <summary>
    ///     Шланг для поливки.
    /// </summary>
    public Reset Hose;

    /// <summary>
    ///     Лунки с морковкой.
    /// </summary>
    List<Hole> _currentHoles;

    /// <inheritdoc />
    protected override void Awake()
    {
        // Basket, holes, background and hose join ResetList before base.Awake runs, and OfType
        // drops null hole entries. RightFitter is switched on only after the base call.
        ResetList.Add(Basket);
        ResetList.AddRange(Holes.OfType<IResetable>());
        ResetList.Add(Background);
        ResetList.Add(Hose);

        base.Awake();

        RightFitter.gameObject.SetActive(true);
    }

    /// <inheritdoc />
    protected override void OnReset()
    {
        // The base reset runs first here; the hand, every SeedsHolder child and the progress bar
        // are handled after it.
        base.OnReset();

        Hand.ResetToDefault();

        foreach (Transform child in SeedsHolder.transform)
            Destroy(child.gameObject);

        ProgressBar.ResetToDefault();
    }

    /// <inheritdoc />
    protected override void OnStageChange(StageType stage)
    {
        switch (stage)
        {
            case StageType.Stage1:
                ProgressBar.Show();

                _currentHoles = Holes.ToList();
                ShowMole();

                break;
            case StageType.Stage2:
                Hand.SetSkin(HandSkin);
                Hand.SetItem(HandItem, Vector3.zero, true);
                Hand.gameObject.SetActive(true);
                GameManager.Instance.PlayFarmSound("HandWithSeeds", 2);

                break;
            case StageType.Stage3:
                Hand.SetItem(HandItem2, new Vector3(0.1f, -0.4f, 0f), true);
                Hand.Show();
                GameManager.Instance.PlayFarmSound("HandWithSeeds", 2);

                StartCoroutine(ActivateHose());

                break;
            case StageType.Stage4:
                GameManager.Instance.PlayFarmSound("BasketJoin");

                Basket.gameObject.SetActive(true);
                Basket.GetComponent<Move>().StartMove(new Vector3(ScreenDifference * -1.27f, -0.626f, -3.35f));

                foreach (var hole in Holes)
                    hole.ActivateCarrot();

                break;
        }
    }

    IEnumerator ActivateHose()
    {
        yield return new WaitForSeconds(1f);

        Hand.ClearChilds();
        Hose.gameObject.SetActive(true);
        Hand.Hide();
    }

    /// <inheritdoc />
    protected override void OnUpdateProgress(StageType currentStage, int progress)
    {
        switch (currentStage)
        {
            case StageType.Stage1:
                // The float cast keeps the ratio fractional, e.g. 3 of 10 gives 0.3.
                ProgressBar.SetProgress(CurrentStage.CurrentProgress / (float) CurrentStage.ProgressToDone);

                // While moles remain to be caught, ShowMole is called again, and it only raises a
                // new wave once no mole is still visible.
                if (!CurrentStage.IsDone)
                {
                    ShowMole();

                    return;
                }

                // This cancels the pending HideMoles timer, so no new wave appears after the round
                // ends.
                StopAllCoroutines();

                ProgressBar.Hide();
                Background.gameObject.SetActive(false);

                foreach (var hole in Holes)
                    hole.ScaleDown();

                break;
            case StageType.Stage3:
                if (CurrentStage.IsDone)
                {
                    GameManager.Instance.PlayFarmSound("BasketJoin");

                    Hose.GetComponent<Move>().StartMove();
                    Hose.GetComponent<DragBehaviour>().enabled = false;
                }

                break;
        }
    }

    /// <summary>
    /// Gives each wave four seconds, then hides every hole's mole and, one second later, raises the
    /// next wave.
    /// </summary>
    IEnumerator HideMoles()
    {
        yield return new WaitForSeconds(4);

        foreach (var hole in Holes)
            hole.HideMole();

        yield return new WaitForSeconds(1);

        ShowMole();
    }

    void ShowMole()
    {
        // The working list is rebuilt from all holes on each call. No wave starts while any mole
        // still shows, so the next wave waits until the current one is cleared or retracted.
        _currentHoles = Holes.ToList();

        if (_currentHoles.Any(hole => hole.Mole.activeSelf))
            return;

        if (_currentHoles == null || _currentHoles.Count <= 0) return;

        // Restarting HideMoles gives every new wave its own four-second window.
        StopAllCoroutines();
        StartCoroutine(HideMoles());

        // Wave size is CurrentProgress/5 rounded, plus one, so progress 0 to 2 gives one mole, 3
        // to 7 gives two and 8 to 12 gives three. It is capped at the moles still needed: with 9
        // of 10 done, the wave has one mole.
        var count = Convert.ToInt32(CurrentStage.CurrentProgress / 5f) + 1;

        if (count > CurrentStage.ProgressToDone - CurrentStage.CurrentProgress)
            count = CurrentStage.ProgressToDone - CurrentStage.CurrentProgress;

        GameManager.Instance.PlayFarmSound("MoleJoin");

        for (var i = 0; i < count; i++)
        {
            // Random.Range with ints excludes the upper bound. Removing the chosen hole stops it
            // being picked twice in one wave, so count must not exceed the hole count.
            var hole = _currentHoles[Random.Range(0, _currentHoles.Count)];

            _currentHoles.Remove(hole);

            hole.Mole.SetActive(true);
        }
    }
}
