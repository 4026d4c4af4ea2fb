/*
 * Runs the honey scene's five stages through the BaseSceneManager hooks. Awake adds the smoker,
 * both extractors, the hives, the full jars and the bees to ResetList before base.Awake runs.
 * OnReset clears the progress bar, the second background, the hand and every object spawned under
 * TrashHolder. OnStageChange sets up each stage in turn: the hand with the smoker and the first
 * bee, then the hives, then the honeycombs with the small extractor, then a fade to the big
 * extractor, and finally a fade to the basket with the full jars. OnUpdateProgress only acts in
 * stage 1, where it fills the progress bar and releases more bees at fixed progress counts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HoneySceneManager : BaseSceneManager
{
    public HandController Hand;
    public Sprite HandSkin;
    public Transform TrashHolder;

    [Header("Stage 1")]
    public ProgressBarBehaviour ProgressBar;
    public List<Reset> Bees;
    public GameObject HandItem;
    public Smoker Smoker;

    [Header("Stage 2")]
    public List<Hive> Hives;

    [Header("Stage 3")]
    public HoneyHeath HoneyHeath;

    [Header("Stage 4")]
    public GameObject Background2;
    public HoneyHeathBig HoneyHeathBig;

    [Header("Stage 5")]
    public List<Reset> FullJars;

    protected override void Awake()
    {
        ResetList.Add(Smoker);
        ResetList.Add(HoneyHeath);
        ResetList.Add(HoneyHeathBig);
        // OfType keeps only entries that implement IResetable and skips null entries.
        ResetList.AddRange(Hives.OfType<IResetable>());
        ResetList.AddRange(FullJars.OfType<IResetable>());
        ResetList.AddRange(Bees.OfType<IResetable>());

        base.Awake();
    }

    protected override void OnReset()
    {
        ProgressBar.ResetToDefault();

        Background2.gameObject.SetActive(false);

        Hand.ResetToDefault();

        // Destroy is deferred until the end of the frame, so the children can be removed safely
        // while this loop is iterating over them.
        foreach (Transform trash in TrashHolder)
        {
            Destroy(trash.gameObject);
        }

        base.OnReset();
    }

    protected override void OnUpdateProgress(StageType currentStage, int progress)
    {
        switch (currentStage)
        {
            case StageType.Stage1:
                // The cast to float avoids integer division; for example, 3 of 10 gives 0.3
                // instead of 0.
                ProgressBar.SetProgress((float)CurrentStage.CurrentProgress / CurrentStage.ProgressToDone);

                // Progress 1 shows bees 1–2, progress 3 shows bees 3–5 and progress 6 shows bees
                // 6–9, so Bees needs at least ten entries. Bee 0 appears when stage 1 starts.
                if (progress == 1)
                {
                    GameManager.Instance.PlayRepeatSound("FlyBeeSoundMany");
                    Bees[1].gameObject.SetActive(true);
                    Bees[2].gameObject.SetActive(true);
                }
                if (progress == 3)
                {
                    Bees[3].gameObject.SetActive(true);
                    Bees[4].gameObject.SetActive(true);
                    Bees[5].gameObject.SetActive(true);
                }
                if (progress == 6)
                {
                    Bees[6].gameObject.SetActive(true);
                    Bees[7].gameObject.SetActive(true);
                    Bees[8].gameObject.SetActive(true);
                    Bees[9].gameObject.SetActive(true);
                }
                // The repeating swarm sound started at progress 1 stops once the stage is done.
                if (CurrentStage.IsDone)
                {
                    GameManager.Instance.StopRepeatSound();
                }
                break;
        }
    }

    protected override void OnStageChange(StageType stage)
    {
        switch (stage)
        {
            case StageType.Stage1:

                Bees[0].gameObject.SetActive(true);

                ProgressBar.Show();
                Hand.SetSkin(HandSkin);
                Hand.SetItem(HandItem, Vector3.zero, true);
                GameManager.Instance.PlayFarmSound("HandWithSmoker");
                GameManager.Instance.PlayRepeatSound("FlyBeeSound");
                Hand.gameObject.SetActive(true);
                break;

            case StageType.Stage2:

                ProgressBar.Hide();
                foreach (Hive hive in Hives)
                {
                    hive.ActivateHive();
                }
                break;

            case StageType.Stage3:

                foreach (Hive hive in Hives)
                {
                    hive.ActivateHoneyComb();
                }

                GameManager.Instance.PlayFarmSound("HoneyHeathJoin");

                HoneyHeath.gameObject.SetActive(true);
                
                HoneyHeath.GetComponent<Move>().StartMove();
                break;

            case StageType.Stage4:

                // The objects are swapped inside the fade callback, so the change happens behind
                // the fade.
                StartCoroutine(SceneHolder.Fade.BeginFade(() =>
                {
                    HoneyHeath.gameObject.SetActive(false);
                    Background2.gameObject.SetActive(true);
                    HoneyHeathBig.gameObject.SetActive(true);
                }));
                break;

            case StageType.Stage5:

                StartCoroutine(SceneHolder.Fade.BeginFade(() =>
                {

                    Background2.gameObject.SetActive(false);
                    HoneyHeathBig.gameObject.SetActive(false);

                    Basket.gameObject.SetActive(true);

                    Basket.GetComponent<Move>().StartMove(new Vector3(ScreenDifference * 0.442f, -0.437f, -7));
                }));

                // The jars are shown at once, outside the fade callback, rather than when the fade
                // runs.
                foreach (Reset jar in FullJars)
                {
                    jar.gameObject.SetActive(true);
                }
                break;
        }
    }
}
