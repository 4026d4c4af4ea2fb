/*
 * Scene manager for the milking scene that maps each stage change to the objects it shows. Stage1
 * shows the cow, Stage2 the cans holder, Stage3 has the cow leave and the basket appear, and
 * Stage4 moves the basket off and shows the table. Awake registers the resettable objects before
 * the base class runs, and the Cow is told of each stage before the scene reacts to it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MilkSceneManager : BaseSceneManager
{
    [Header("Stage1")]
    public Cow Cow;
    public List<Reset> Hans;

    [Header("Stage2")]
    public Transform SpawnPrefab;
    public Reset CansHolder;

    [Header("Stage3")]
    public Reset CanBasket;

    [Header("Stage4")]
    public Table Table;

    [Header("For test")]
    public bool IsTestTable;

    protected override void Awake()
    {
        // Only entries of Hans that implement IResetable are added; the rest are filled in before
        // base.Awake so the base class sees the full list.
        ResetList.AddRange(Hans.OfType<IResetable>());
        ResetList.Add(CanBasket);
        ResetList.Add(CansHolder);
        ResetList.Add(Cow);
        ResetList.Add(Table);
        base.Awake();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        Cow.gameObject.SetActive(true);
    }

    protected override void OnUpdateProgress(StageType currentStage, int progress)
    {
    }

    protected override void OnStageChange(StageType stage)
    {
        Cow.OnStageChange(stage);
        switch (stage)
        {
            case StageType.Stage1:
                Cow.gameObject.SetActive(true);
                // IsTestTable finishes each stage at once, so play goes straight to the Stage4
                // table; in Stage3 it also hides the cans and their holder first.
                if (IsTestTable)
                {
                    FinishStage();
                }
                break;
            case StageType.Stage2:
                CansHolder.gameObject.SetActive(true);
                GameManager.Instance.PlayAndRepeatSound(SoundType.Farm, "3CansApper", 3, 0.6f, 2);
                if (IsTestTable)
                {
                    FinishStage();
                }
                break;
            case StageType.Stage3:
                Cow.Remove();
                ShowSpawnPrefab(CanBasket.Position);
                CanBasket.gameObject.SetActive(true);
                GameManager.Instance.PlaySecondSound(SoundType.Farm, "BasketJoin");
                if (IsTestTable)
                {
                    foreach (var can in Hans)
                    {
                        can.gameObject.SetActive(false);
                    }
                    CansHolder.gameObject.SetActive(false);
                    FinishStage();
                }
                break;
            case StageType.Stage4:
                CanBasket.GetComponent<Move>().StartMove();
                GameManager.Instance.PlaySecondSound(SoundType.Farm, "BasketLeft");
                Basket.gameObject.SetActive(true);
                Table.gameObject.SetActive(true);
                GameManager.Instance.PlayFarmSound("MilkTableMove", 2);
                break;
        }
    }

    private void ShowSpawnPrefab(Vector3 position)
    {
        var prefab = Instantiate(SpawnPrefab, position, Quaternion.identity);
        GameManager.Instance.PlayFarmSound("MainMagic", 3);
        // The effect object is removed after 1 s, and a sound plays alongside it.
        Destroy(prefab.gameObject, 1.0f);
    }
}
