/*
 * A hole holds a mole, a carrot and a seed drop zone, and forwards progress to its scene manager.
 * Clicking the mole or timing it out both hide it through a 0.25-second animation guarded by
 * _isClick. Water in its trigger drives an earth animation that reports progress once it reaches
 * an Idle-tagged state.
 */
using System;
using System.Collections;
using UnityEngine;

public class Hole : Reset
{
    public BaseSceneManager SceneManager;
    public GameObject Mole;
    public Scale ScaleScript;
    public Animator EarthAnimator;
    public GameObject Carrot;
    public GameObject SeedsDropzone;
    public GameObject Earth;
    public GameObject Particles;
    public Animator MoleAnimator;

    bool _isParticlesShowed;
    bool _isClick;

    public override void Awake()
    {
        base.Awake();

        // The mole's world z depends on the hole's local height, in three bands: y below 0 gives
        // -0.65, y up to 0.258 gives -0.599, and anything higher gives -0.498. For example, y 0.1
        // gives -0.599.
        var pos = Mole.transform.position;

        if (transform.localPosition.y < 0)
            pos.z = -0.65f;
        else if (transform.localPosition.y <= 0.258f)
            pos.z = -0.599f;
        else
            pos.z = -0.498f;

        Mole.transform.position = pos;
    }

    public override void ResetToDefault()
    {
        base.ResetToDefault();

        SeedsDropzone.gameObject.SetActive(false);
        EarthAnimator.enabled = false;
        _isParticlesShowed = false;
        _isClick = false;
    }

    public void UpdateProgress()
    {
        SceneManager.UpdateProgress();
    }

    public void ScaleDown()
    {
        ScaleScript.ScaleDown();
        SeedsDropzone.gameObject.SetActive(true);
    }

    public void ActivateCarrot()
    {
        Carrot.SetActive(true);
        SeedsDropzone.SetActive(false);
    }

    public void ShowParticles()
    {
        // Particles spawn only once until the next reset, as a child that is destroyed after one
        // second.
        if (_isParticlesShowed) return;

        _isParticlesShowed = true;

        var obj = Instantiate(Particles, transform.position, Quaternion.identity, transform);

        Destroy(obj, 1f);
    }

    public void OnMoleClick()
    {
        // _isClick blocks repeat clicks until the hide finishes, so each mole counts only once.
        if (_isClick)
            return;

        _isClick = true;

        StartCoroutine(_OnMoleClick());
    }

    IEnumerator _OnMoleClick()
    {
        GameManager.Instance.PlayFarmSound("MagicShort", 1);
        GameManager.Instance.PlaySoundWithDelay(SoundType.Farm, "KillMole", 1, 0.3f);

        MoleAnimator.SetTrigger("IsHide");

        yield return new WaitForSeconds(0.25f);

        Mole.gameObject.SetActive(false);

        UpdateProgress();

        _isClick = false;
    }

    public void HideMole()
    {
        StartCoroutine(_HideMole());
    }

    IEnumerator _HideMole()
    {
        if (!Mole.gameObject.activeSelf)
            yield break;

        // This is set during the timed hide, so a click on a retracting mole is ignored.
        _isClick = true;

        GameManager.Instance.PlayFarmSound("MoleJoin");
        MoleAnimator.SetTrigger("IsHide");

        yield return new WaitForSeconds(0.25f);

        Mole.gameObject.SetActive(false);
        _isClick = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.gameObject.CompareTag("Water")) return;

        // Only the first water contact starts the animation and its completion poll; later
        // contacts just resume it by restoring the speed.
        if (!EarthAnimator.enabled)
        {
            EarthAnimator.enabled = true;
            EarthAnimator.Play("Earth");

            StartCoroutine(CheckAnimationDone(UpdateProgress));
        }

        EarthAnimator.speed = 1f;
    }

    IEnumerator CheckAnimationDone(Action action)
    {
        // Polls roughly once a frame by starting a fresh coroutine each time, and invokes the
        // action once layer 0 reaches an Idle-tagged state.
        if (EarthAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
        {
            action?.Invoke();

            yield break;
        }

        yield return new WaitForSeconds(Time.deltaTime);

        StartCoroutine(CheckAnimationDone(action));
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.gameObject.CompareTag("Water")) return;

        // Zero speed freezes the earth animation while no water touches the hole.
        EarthAnimator.speed = 0f;
    }
}
