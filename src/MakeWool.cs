/*
 * Turns drag gestures into wool balls: each detected drag movement starts one timed rotation, and
 * after a set number of completed rotations a ball is spawned. CreateWool blocks input for one
 * second, sends the ball to the next free wool point, dissolves ground wool once few points
 * remain, and reports progress through the sheep. ResetToDefault destroys spawned balls and
 * restores the point and ground-wool queues.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class MakeWool : Reset, IDragHandler
{
    public float Speed = 1;
    public float MaxRotateTime = 1;
    public int RotateCountToCreateWool = 5;
    public Sheep Sheep;

    public Transform[] WoolPoints;
    public Transform TrashHolder;

    public GameObject WoolPrefab;
    public GameObject Particles;

    public Disolve[] GroundWools;
    private List<Disolve> _currentGroundWools;

    private Vector3 _lastDragPosition;
    private Vector3 _currentDragPosition;
    private readonly List<GameObject> _destroyObjects = new List<GameObject>();

    /// <summary>
    /// Both x and y must change by more than 0.01 world units; a purely horizontal or vertical drag
    /// does not count.
    /// </summary>
    private bool IsPositionChanged => Mathf.Abs(_lastDragPosition.x - _currentDragPosition.x) > 0.01f && Mathf.Abs(_lastDragPosition.y - _currentDragPosition.y) > 0.01f;

    /// <summary>
    /// Guards against a second Rotate chain starting while one is running.
    /// </summary>
    private bool _isRotate;
    private Transform _transform;
    private float _rotationTime;
    private int _currentRotateCount;
    private Camera _camera;
    private List<Transform> _currentWoolPoints;

    public override void ResetToDefault()
    {
        foreach (var item in _destroyObjects)
        {
            Destroy(item);
        }

        // Copies the arrays into lists, which CreateWool consumes, leaving the serialized arrays
        // unchanged.
        _currentGroundWools = GroundWools.ToList();
        _currentWoolPoints = WoolPoints.ToList();
        _currentRotateCount = 0;
        _rotationTime = 0;
        _lastDragPosition = Vector3.zero;
        _currentDragPosition = Vector3.zero;
        base.ResetToDefault();
    }

    void Start()
    {
        _camera = Camera.main;
        _transform = GetComponent<Transform>();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (GeneralSettings.IsBlockInput) return;

        // The screen position is converted with the main camera cached in Start.
        var dragPosition = _camera.ScreenToWorldPoint(eventData.position);  

        _lastDragPosition = _currentDragPosition;
        _currentDragPosition = dragPosition;

        if (IsPositionChanged && !_isRotate)
        {
            _rotationTime = 0;
            _isRotate = true;
            GameManager.Instance.PlayFarmSound("MakeWoolSound", 3);
            StartCoroutine(Rotate());
        }
    }

    /// <summary>
    /// Each step rotates by Time.deltaTime * Speed degrees, waits about a frame, then restarts
    /// itself until MaxRotateTime of accumulated frame time has passed; that counts as one
    /// rotation.
    /// </summary>
    IEnumerator Rotate()
    {
        _transform.Rotate(Vector3.back, Time.deltaTime * Speed);
        yield return new WaitForSeconds(Time.deltaTime);
        
        _rotationTime += Time.deltaTime;
        if (_rotationTime >= MaxRotateTime)
        {
            _currentRotateCount++;
            _isRotate = false;

            // With the default of 5, the fifth completed rotation spawns a ball and CreateWool
            // resets the count.
            if (_currentRotateCount >= RotateCountToCreateWool)
            {
                StartCoroutine(CreateWool());
            }
        }
        else
        {
            StartCoroutine(Rotate());
        }
    }

    public void Hide()
    {
        GameManager.UnblockInput();
        gameObject.SetActive(false);
    }

    IEnumerator CreateWool()
    {
        GameManager.BlockInput();
        _currentRotateCount = 0;

        // The check runs before this ball takes a point: with five points, ground wool starts
        // dissolving on the fourth ball, when two points remain.
        if (_currentGroundWools.Count > 0 && _currentWoolPoints.Count < 3)
        {
            var item = _currentGroundWools.First();
            item.Invert = false;
            item.StartDisolve();
            _currentGroundWools.Remove(item);
        }

        var spawnPosition = Transform.position;
        spawnPosition.y -= 0.15f;
        var particle = Instantiate(Particles, spawnPosition, Quaternion.identity);
        Destroy(particle, 1);

        var ball = Instantiate(WoolPrefab, spawnPosition, Quaternion.identity, TrashHolder);
        _destroyObjects.Add(ball);

        GameManager.Instance.PlayFarmSound("MagicShort", 4);

        ball.gameObject.SetActive(true);
        // When no points remain, the ball stays at its spawn position.
        if (_currentWoolPoints.Count > 0)
        {
            var point = _currentWoolPoints.First();
            ball.GetComponent<Move>().StartMove(point.position);
            _currentWoolPoints.Remove(point);
        }

        ball.GetComponent<Scale>().ScaleUp();
        Sheep.UpdateProgress();

        // Input stays blocked for one second after each ball.
        yield return new WaitForSeconds(1);
        GameManager.UnblockInput();
    }
}
