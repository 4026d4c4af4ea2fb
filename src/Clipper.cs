/*
 * Runs a draggable clipper's cutting animation and work sound while it is dragged over a collider
 * tagged "Wool", and stops them when it leaves the wool, is released or is reset. OnDrag swaps the
 * object's tag between "Clipper" and "Ignore" and sets _isDrag, which the trigger handlers check.
 * _isCutting stops SetState from being called again while a cut is already running. Hide blocks
 * input, moves the clipper off and disables dragging, then resets it six seconds later.
 */
using System.Collections;
using UnityEngine;

public class Clipper : Reset
{
    public Animator Animator;

    private bool _isDrag;
    private bool _isCutting;
    public Collider2D Collider2D;
    public DragBehaviour Drag;
    public Move MoveScript;

    public bool IsDisabled;

    private void OnEnable()
    {
        GameManager.Instance.StopRepeatSound();
        GameManager.Instance.PlayFarmSound("ClipperJoin", 3);
    }

    public override void ResetToDefault()
    {
        _isDrag = false;
        ResetCutting();
        gameObject.tag = "Ignore";
        OnDrag(false);

        base.ResetToDefault();
    }

    public void OnDrag(bool isDrag)
    {
        _isDrag = isDrag;
        // Only a clipper that is being held carries the "Clipper" tag.
        gameObject.tag = isDrag ? "Clipper" : "Ignore";

        // Releasing the clipper ends any cut in progress, so the animation and sound do not keep
        // running after it is dropped.
        if (!_isDrag)
        {
            ResetCutting();
        }
    }

    public void ResetCutting()
    {
        SetState(false);
        _isCutting = false;
    }

    private IEnumerator Reset()
    {
        yield return new WaitForSeconds(6);
        ResetToDefault();
    }

    public void Hide()
    {
        GameManager.BlockInput();
        MoveScript.StartMove(new Vector3(3, 0, -3));
        Drag.enabled = false;
        StartCoroutine(Reset());
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (IsDisabled) return;

        if (other.gameObject.CompareTag("Wool") && _isDrag && !_isCutting)
        {
            _isCutting = true;
            SetState(true);
        }
    }

    /// <summary>
    /// Repeats the Enter check so a cut still starts when dragging begins over wool that is already
    /// overlapping, since Enter does not fire again.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other)
    {
        if (IsDisabled) return;

        if (other.gameObject.CompareTag("Wool") && _isDrag && !_isCutting)
        {
            _isCutting = true;
            SetState(true);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (IsDisabled) return;

        // The _isCutting check keeps the Farm sound from being stopped when no cut was running.
        if (other.gameObject.CompareTag("Wool") && _isCutting)
        {
            _isCutting = false;
            SetState(false);
        }
    }

    private void SetState(bool isCutting)
    {
        // The two bools are always set as opposites: true plays the work sound, false stops sounds
        // of the Farm type.
        Animator.SetBool("IsCutting", isCutting);
        Animator.SetBool("IsIdle", !isCutting);

        if (isCutting)
        {
            GameManager.Instance.PlayFarmSound("ClipperWorkSound");
        }
        else
        {
            GameManager.Instance.StopSound(SoundType.Farm);
        }
    }
}
