/*
 * Represents a sheep whose wool pieces and ground wool are restored on reset, and which forwards
 * progress reports to its scene manager and walks off when removed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Sheep : Reset
{
    public BaseSceneManager SceneManager;
    public SheepWool[] SheepWools;
    public Move MoveScript;
    public Animator Animator;
    public Disolve[] GroundWools;

    void OnEnable()
    {
        Animator.SetTrigger("IsWalk");
    }

    public void UpdateProgress()
    {
        SceneManager.UpdateProgress();
    }

    public override void ResetToDefault()
    {
        foreach (var wool in SheepWools)
        {
            wool.ResetToDefault();
        }

        foreach (var wool in GroundWools)
        {
            // Ground wool is set to Invert before its reset; MakeWool later clears Invert when it
            // dissolves a piece.
            wool.Invert = true;
            wool.ResetToDefault();
        }

        base.ResetToDefault();
    }

    public void Remove()
    {
        GameManager.Instance.PlayFarmSound("SheepMove", 4);
        Animator.SetTrigger("IsWalk");

        // A delay of zero makes the sheep leave at once.
        MoveScript.Delay = 0;
        MoveScript.StartMove(new Vector3(-3, -0.5f, -1));
    }
}
