/*
 * Runs the fishing scene on top of BaseSceneManager, registering Crab, Board and Boat for reset
 * before the base Awake. Stage 1 shows the progress bar and crab and fills the bar with the
 * stage's progress fraction, hiding it when done. Stage 2 brings in the basket, second background
 * and board, and moves the board to a fixed point once that stage is done.
 */
using UnityEngine;
public class FishSceneManager : BaseSceneManager
{
    [Header("Stage 1")]
    public Board Board;
    public Boat Boat;
    public Reset Crab;
    public FishList FishList;
    public ProgressBarBehaviour ProgressBar;
    public GameObject Background2;

    protected override void Awake()
    {
        ResetList.Add(Crab);
        ResetList.Add(Board);
        ResetList.Add(Boat);

        base.Awake();
    }
    protected override void OnReset()
    {
        // These two are reset here in addition to the objects registered in Awake.
        ProgressBar.ResetToDefault();
        Background2.gameObject.SetActive(false);
        base.OnReset();
    }
    protected override void OnUpdateProgress(StageType currentStage, int progress)
    {
        switch (currentStage)
        {
            case StageType.Stage1:
                // The float cast keeps the ratio fractional; e.g. 3 of 10 gives 0.3.
                ProgressBar.SetProgress(CurrentStage.CurrentProgress / (float)CurrentStage.ProgressToDone);
                if (CurrentStage.IsDone)
                {
                    ProgressBar.Hide();                    
                }
                break;
            case StageType.Stage2:
                if (!CurrentStage.IsDone) return;
                Board.GetComponent<Move>().StartMove(new Vector3(2.5f, 0.107f, -3.418f));
                break;
        }
    }
    protected override void OnStageChange(StageType stage)
    {
        GameManager.Instance.PlayFarmSound("WaterSplashes", 4);

        switch (stage)
        {
            case StageType.Stage1:
                ProgressBar.Show();
                Crab.gameObject.SetActive(true);
                break;
            case StageType.Stage2:
                GameManager.Instance.PlayFarmSound("BasketMove");
                Basket.gameObject.SetActive(true);
                Background2.gameObject.SetActive(true);
                Board.GetComponent<Move>().StartMove();
                // The basket moves to a fixed point, after which Boat and the listed fish are
                // activated.
                Basket.GetComponent<Move>().StartMove(new Vector3(-0.4240001f, -0.63f, -4f));
                Boat.OnBasketActivate();
                FishList.ActivateFishes();            
                break;
        }
    }
}
