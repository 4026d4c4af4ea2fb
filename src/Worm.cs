/*
 * Makes a draggable worm pace left and right within MoveRange of its start, flipping its sprite to
 * face its direction and replaying a movement sound every two seconds. Drag events hide the hint
 * arrow on pickup and restore it on release.
 */
using System.Collections;
using UnityEngine;

public class Worm : MonoBehaviour
{
    public EggsSceneManager EggsSceneManager;

    public GameObject Arrow;

    public float MoveRange = 0.4f;

    private Transform _transform;
    private SpriteRenderer _spriteRenderer;
    private DragBehaviour _dragBehaviour;

    private Vector3 _moveDirection = Vector3.left;
    private float _maxRight;
    private float _maxLeft;

    private void Start()
    {
        GameManager.Instance.PlayFarmSound("MagicWormAppear", 1);
        
        _dragBehaviour = GetComponent<DragBehaviour>();
        _dragBehaviour.OnBeginDragEvent.AddListener(OnBeginDrag);
        _dragBehaviour.OnEndDragEvent.AddListener(OnEndDrag);
        
        _transform = GetComponent<Transform>();

        // The bounds are centred on the start x: at x 1 with range 0.4, the worm turns at 0.8 and
        // 1.2.
        _maxLeft = _transform.position.x - MoveRange / 2;
        _maxRight = _transform.position.x + MoveRange / 2;

        _spriteRenderer = GetComponent<SpriteRenderer>();

        StartMove();

        ShowArrow(true);
    }

    private void OnBeginDrag()
    {
        ShowArrow(false);
        GameManager.Instance.PlaySound(SoundType.Farm, "PickWorm", 4);
    }

    private void OnEndDrag()
    {
        ShowArrow(true);
    }

    private void ShowArrow(bool isShow)
    {
        if (!isShow && Arrow != null)
        {
            Arrow.gameObject.SetActive(false);
        }

        // The arrow is shown only when both references are set and the scene reports its first
        // time.
        if(!isShow || Arrow == null || EggsSceneManager == null)
            return;
        
        if (EggsSceneManager.IsFirstTime)
        {
            Arrow.gameObject.SetActive(true);
        }
    }

    public void StartMove()
    {
        // StartCoroutine fails on an inactive object, so an inactive worm just stays still.
        if (!gameObject.activeSelf)
            return;
        
        StartCoroutine(Move());
        StartCoroutine(MoveSound());
    }

    private IEnumerator MoveSound()
    {
        GameManager.Instance.PlaySound(SoundType.Farm, "WormMove", 3);
        yield return new WaitForSeconds(2f);
        StartCoroutine(MoveSound());
    }

    private IEnumerator Move()
    {
        _spriteRenderer.flipX = _moveDirection == Vector3.right;

        // Moves 0.1 units per second in the current direction; each step then starts a fresh
        // coroutine instead of looping.
        _transform.Translate(_moveDirection * Time.deltaTime * 0.1f);
        yield return new WaitForSeconds(Time.deltaTime);
        
        var position = _transform.position;
        if (position.x >= _maxRight)
        {
            _moveDirection = Vector3.left;
        }

        if (_transform.position.x <= _maxLeft)
        {
            _moveDirection = Vector3.right;
        }

        StartCoroutine(Move());
    }
}
