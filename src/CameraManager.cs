/*
 * Moves the main camera either instantly to fixed scene or menu positions or gradually toward a
 * target, invoking an optional callback once it arrives. Start must run before any call, since it
 * caches the camera's transform.
 */
using System;
using System.Collections;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public Vector3 SceneCameraPosition;
    public Vector3 MenuCameraPosition;
    
    public float Speed = 10f;

    private Vector3 _movePosition;

    private Transform _transform;
    private Camera _camera;

    public void MoveCamera(Vector3 position, Action action = null)
    {
        _movePosition = position;
        StartCoroutine(Move(action));
    }

    void Start()
    {
        _camera = Camera.main;
        _transform = _camera.GetComponent<Transform>();
    }

    public void SetSceneCamera(Action action = null)
    {
        // Cancels any gradual move in progress, so that move's callback is dropped.
        StopAllCoroutines();
        _transform.position = SceneCameraPosition;
        action?.Invoke();
    }
    
    public void SetMenuCamera(Action action = null)
    {
        StopAllCoroutines();
        _transform.position = MenuCameraPosition;
        action?.Invoke();
    }

    public void MoveToStart(Action action = null)
    {
        _movePosition = new Vector3(0,0, -10);
        StartCoroutine(Move(action));
    }

    /// <summary>
    /// Steps at most Speed times the frame time per call and recurses until the camera is within
    /// 0.01 units, then runs the callback once.
    /// </summary>
    private IEnumerator Move(Action action = null)
    {
        var position = Vector3.MoveTowards(_transform.position, _movePosition, Speed * Time.deltaTime);
        _transform.position = position;
        if (Vector3.Distance(_transform.position, _movePosition) < 0.01f)
        {
            action?.Invoke();
        }
        else
        {
            yield return new WaitForSeconds(Time.deltaTime);
            yield return Move(action);
        }
    }
}
