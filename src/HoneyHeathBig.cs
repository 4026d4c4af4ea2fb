/*
 * Fills jars with honey, one per click, up to MaxJarCount. A click starts a fill only after
 * OnJarMoveEnd has set _isJar, while no fill is running and while the count is below the limit.
 * StartFill plays the fill animation and hides the working jar. It then spawns a full jar under
 * TrashHolder that moves away, reports progress and brings in the next empty jar if more are
 * allowed.
 */
using System.Collections;
using UnityEngine;

public class HoneyHeathBig : Reset
{
    public BaseSceneManager SceneManager;
    public Animator Animator;
    public GameObject FullJar;
    public Transform TrashHolder;
    public Vector3 CanPosition;
    public GameObject Jar;
    public Reset EmptyJar;
    public int MaxJarCount = 3;

    private bool _isFill;
    private int _currentJarIndex;
    private bool _isJar;

    private void OnEnable()
    {
        EmptyJar.gameObject.SetActive(true);
        GameManager.Instance.PlaySoundWithDelay(SoundType.Farm, "JarJoinLong", 0, 1.2f);
    }

    public override void ResetToDefault()
    {
        Jar.gameObject.SetActive(false);
        EmptyJar.ResetToDefault();
        _currentJarIndex = 0;
        _isFill = false;

        base.ResetToDefault();
    }

    public void OnJarMoveEnd()
    {
        _isJar = true;
    }

    public void OnClick()
    {
        if (_isJar)
        {
            if (!_isFill)
            {
                if (_currentJarIndex < MaxJarCount)
                {
                    _isFill = true;
                    Jar.gameObject.SetActive(true);
                    EmptyJar.ResetToDefault();
                    StartCoroutine(StartFill());
                }
            }
        }
    }

    private IEnumerator StartFill()
    {
        // The count rises when a fill starts. With MaxJarCount 3, the third fill brings it to 3,
        // so no further empty jar appears and later clicks are ignored.
        _currentJarIndex++;
        Animator.SetTrigger("IsFill");
        GameManager.Instance.PlayFarmSound("FlowingHoney");

        yield return new WaitForSeconds(1);
        GameManager.Instance.PlayFarmSound("CloseJarTopGlass");

        yield return new WaitForSeconds(1.5f);

        Jar.gameObject.SetActive(false);

        GameObject obj = Instantiate(FullJar, CanPosition, Quaternion.identity, TrashHolder);
        obj.gameObject.SetActive(true);
        GameManager.Instance.PlaySoundWithDelay(SoundType.Farm, "JarLeftLong", 1, 1.2f);
        obj.GetComponent<Move>().StartMove();

        // Both flags clear before the last wait. _isJar stays false until OnJarMoveEnd is called
        // again, so clicks in between do nothing.
        _isFill = false;
        _isJar = false;

        yield return new WaitForSeconds(1f);

        SceneManager.UpdateProgress();
        if (_currentJarIndex < MaxJarCount)
        {
            GameManager.Instance.PlaySoundWithDelay(SoundType.Farm, "JarJoinLong", 0, 1.2f);
            EmptyJar.gameObject.SetActive(true);
        }
    }
}
