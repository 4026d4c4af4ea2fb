/*
 * Moves a tractor through MovePositions one leg at a time: each arrival advances the index,
 * re-enables seed dragging and at chosen steps opens the next hole's dropzone, and a dropped seed
 * starts the next leg. At step 4 it mirrors itself and moves on without waiting for a seed; after
 * the last position it resets and hides itself. Input stays blocked during each move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tractor : Reset
{
    public SunfloweSceneManager SceneManager;
    public Vector3[] MovePositions;
    public DragBehaviour Seeds;
    public Transform SeedTransform;
    public Transform SeedPosition;
    public Reset Seed;
    public Transform SeedSmall;
    public List<DragBehaviour> SeedsList;

    private int _moveIndex = 0;
    private Transform _transform;

    void OnEnable()
    {
        _transform = transform;
        StartMove();
        GameManager.Instance.PlayFarmSound("MachineArrived", 4);
    }

    public void OnMoveDone()
    {
        _moveIndex += 1;

        if (_moveIndex >= MovePositions.Length)
        {
            ResetToDefault();
            gameObject.SetActive(false);
            GameManager.Instance.StopRepeatSound();
            return;
        }
        GameManager.Instance.StopSound(SoundType.Farm, 4);
        GameManager.Instance.PlayRepeatSound("IdleWorkingMachineSound");
        foreach (DragBehaviour item in SeedsList)
        {
            item.enabled = true;
        }
        // Dropzones open at arrivals 1 to 3 and 5 to 8, seven in all; arrival 4 is the turn point.
        if (_moveIndex >= 1 && _moveIndex <= 3 || _moveIndex >= 5 && _moveIndex <= 8)
        {
            SceneManager.ActivateHoleDropzone();
        }
        if (_moveIndex == 4)
        {
            // A negative x scale mirrors the tractor; ResetToDefault sets this Transform back to
            // scale one.
            Vector3 scale = Transform.localScale;
            Transform.localScale = new Vector3(-1, scale.y, scale.z);
            StartMove();
        }
    }

    void StartMove()
    {
        // The first leg skips this because OnEnable plays the arrival sound instead.
        if (_moveIndex != 0)
        {
            GameManager.Instance.StopRepeatSound();
            GameManager.Instance.PlayFarmSound("MachineMoveForward", 4);
        }
        foreach (DragBehaviour item in SeedsList)
        {
            item.enabled = false;
        }
        Vector3 destination = MovePositions[_moveIndex];
        Debug.Log($"pos {destination} index {_moveIndex}");
        StartCoroutine(MoveToPosition(_transform, destination));
    }

    public void OnSeedDrop(GameObject seed)
    {
        seed.gameObject.SetActive(false);
        StartMove();
    }

    public override void ResetToDefault()
    {
        _moveIndex = 0;

        UpdateTransform();
        Transform.localScale = Vector3.one;
        foreach (var item in SeedsList)
        {
            item.gameObject.SetActive(true);
            item.GetComponent<Reset>().ResetToDefault();
        }
        base.ResetToDefault();
    }

    IEnumerator MoveToPosition(Transform objectTransform, Vector3 destination)
    {
        GameManager.BlockInput();
        Vector3 currentPos = objectTransform.position;
        // Steps at most Time.deltaTime units per frame, about one world unit per second.
        Vector3 newPos = Vector3.MoveTowards(currentPos, destination, Time.deltaTime);
        objectTransform.position = newPos;
        // The check uses the position from before this step, so the snap to destination happens on
        // the frame after getting within 0.01.
        if (Vector3.Distance(currentPos, destination) < 0.01f)
        {
            objectTransform.position = destination;
            GameManager.UnblockInput();
            OnMoveDone();
            yield break;
        }
        yield return new WaitForSeconds(Time.deltaTime);
        // Nests one coroutine per frame until arrival; only then is input unblocked and OnMoveDone
        // called.
        yield return MoveToPosition(objectTransform, destination);
    }
}
