/*
 * Runs a three-stage sheep scene: shearing three sheep in turn, then bringing in a table, then a
 * basket. Stage 1 progress counts finished wool pieces, and the thresholds 4, 8 and 12 send the
 * current sheep away, dissolve its ground wool, hide the clipper and, for the first two, bring in
 * the next sheep. Reset also destroys everything held under TrashHolder.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WoolSceneManager : BaseSceneManager
{
    public GameObject TrashHolder;
    
    [Header("Stage 1")]
    public List<Sheep> Sheep;
    public Clipper Clipper;
    public List<Disolve> GroundWool;
    
    [Header("Stage 2")]
    public Reset Table;
    
    [Header("Stage 3")]
    public GameObject[] BasketWool;

    protected override void Awake()
    {
        ResetList.Add(Table);
        ResetList.Add(Clipper);
        // Table, Clipper and sheep are added to ResetList before base.Awake runs.
        ResetList.AddRange(Sheep.OfType<IResetable>());
        base.Awake();
    }

    protected override void OnReset()
    {
        // Destroys all children of TrashHolder on reset.
        foreach (Transform child in TrashHolder.transform)
        {
            Destroy(child.gameObject);
        }
        base.OnReset();
    }

    protected override void OnUpdateProgress(StageType currentStage, int progress)
    {
        switch (currentStage)
        {
            case StageType.Stage1:
            {
                if (progress == 4)
                {
                    Sheep[0].Remove();
                    GameManager.Instance.PlayRepeatSound("SheepMove");
                    GroundWool[0].StartDisolve();
                    // The two-second delay on the next sheep's move lets the previous sheep start
                    // leaving before it walks in.
                    Sheep[1].MoveScript.Delay = 2;
                    Sheep[1].gameObject.SetActive(true);
                    Clipper.Hide();
                }

                if (progress == 8)
                {
                    Sheep[1].Remove();
                    GameManager.Instance.PlayRepeatSound("SheepMove");
                    GroundWool[1].StartDisolve();
                    Sheep[2].MoveScript.Delay = 2;
                    Sheep[2].gameObject.SetActive(true);
                    Clipper.Hide();
                }

                // The third sheep leaves with no next sheep to bring in, and no repeat sound is
                // started.
                if (progress == 12)
                {
                    Sheep[2].Remove();
                    GroundWool[2].StartDisolve();
                    Clipper.Hide();
                }

                break;
            }
        }
    }

    protected override void OnStageChange(StageType stage)
    {
        switch (stage)
        {
            case StageType.Stage1:
                GameManager.Instance.PlayRepeatSound("SheepMove");
                Sheep[0].gameObject.SetActive(true);
                break;
            case StageType.Stage2:
                GameManager.Instance.PlayFarmSound("SheepTableMove", 4);
                Table.gameObject.SetActive(true);
                break;
            case StageType.Stage3:
                GameManager.Instance.PlayFarmSound("BasketJoin", 1);
                Basket.gameObject.SetActive(true);
                // The basket's x target scales with ScreenDifference: 0.171 world units per unit
                // of it.
                Basket.GetComponent<Move>().StartMove(new Vector3(ScreenDifference * 0.171f, -0.58f, -5));
                break;
        }
    }
}
