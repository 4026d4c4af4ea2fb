/*
 * Models a hen that accepts up to two worms, reports each accepted worm to its scene manager, and
 * can lay an egg on request. Mouth state goes through OpenMouse, which refuses to open a full hen
 * and shows a one-time arrow hint.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Hen : Reset
{
    public BaseSceneManager SceneManager;
    public GameObject EggPrefab;
    public Animator Animator;
    public Transform EggPosition;
    public Dropzone Dropzone;
    public GameObject Arrow;
    public bool IsFirstTime;

    private int _wormsCount;

    /// <summary>
    /// A hen counts as full after two worms.
    /// </summary>
    public bool CanOpen => _wormsCount < 2;

    public override void ResetToDefault()
    {
        Arrow.gameObject.SetActive(false);
        _wormsCount = 0;
        base.ResetToDefault();
    }

    public void OnWormDrop()
    {
        // A worm dropped on a full hen is ignored, apart from hiding the arrow.
        if (!CanOpen)
        {
            Arrow.gameObject.SetActive(false);
            return;
        }
       
        _wormsCount++;
        GameManager.Instance.PlayFarmSound("HenEatWorm", 2);
        // UpdateProgress already closes the mouth when the hen becomes full, so the check below
        // repeats that close.
        UpdateProgress();

        if (!CanOpen)
        {
            OpenMouse(false);
        }
    }

    public void UpdateProgress()
    {
        SceneManager.UpdateProgress();

        if (!CanOpen)
        {
            OpenMouse(false);
        }
    }

    public GameObject LayEgg(float speed)
    {
        GameManager.Instance.PlayFarmSound("HenCackle", 1);
        var position = EggPosition.position;
        // Fixed z of -1 for the egg.
        position.z = -1;
        var egg = Instantiate(EggPrefab, position, Quaternion.identity, Transform);

        var script = egg.GetComponent<Egg>();
        // Speed is set before the egg is activated.
        script.Speed = speed;
        egg.SetActive(true);

        Animator.SetTrigger("IsLayEgg");

        return egg;
    }

    public void OpenMouse(bool isOpen)
    {
        if (isOpen && !CanOpen) return;

        // The arrow shows only on the first opening while IsFirstTime is set; the flag is then
        // consumed, and any other call hides the arrow.
        if (IsFirstTime && isOpen)
        {
            Arrow.gameObject.SetActive(true);
            IsFirstTime = false;
        }
        else
        {
            Arrow.gameObject.SetActive(false);
        }

        Animator.SetBool("IsOpenMouth", isOpen);
    }
}
