/*
 * Moves a Transform to a target after Delay seconds by handing the motion to
 * MoveUtils.MoveToPosition and raising OnMoveDone when that reports completion. The target is
 * either the fixed MovePosition or the current position of MoveTransformPositiom, chosen by
 * IsMoveByTransform, which SetPosition and SetTransformPosition switch. A move starts on enable,
 * after enough progress calls, or on a direct call; the Vector3 overload cancels any running move
 * first.
 */
using UnityEngine;
using UnityEngine.Events;

public class Move : MonoBehaviour
{
    public Transform Transform;

    public bool IsUseSceenDifference;
    
    public bool IsMoveOnEnable;

    public bool IsMoveByTransform;

    public bool IsMoveOnProgress;
    
    public Vector3 MovePosition;

    public float Delay;
    
    public Transform MoveTransformPositiom;

    public UnityEvent OnMoveDone;

    [Header("Minimal dstance to finish move (1/Precision)")]
    public float Precision = 1000;

    public float Speed = 1f;

    public bool IsBlockInput = true;
    
    public int DestroyOnProgress = 0;
    
    public MoveUtils MoveUtils = new MoveUtils();

    private int _progress = 0;
    
    public Vector3[] MovePositions;

    private void Awake()
    {
        // Any Transform assigned in the inspector is replaced here by this object's own.
        Transform = GetComponent<Transform>();
    }
    
    private void OnEnable()
    {
        if (IsMoveOnEnable)
        {
            StartMove();
        }
    }

    public void UpdateProgress()
    {
        _progress++;
        
        // Same threshold rule as Destroy: 0 or 1 starts the move on the first call.
        if (_progress >= DestroyOnProgress)
        {
            StartMove();
        }
    }

    public void SetPosition(Vector3 position)
    {
        MovePosition = position;

        IsMoveByTransform = false;
    }

    public void SetTransformPosition(Transform transformPosition)
    {
        MoveTransformPositiom = transformPosition;

        IsMoveByTransform = true;
    }

    public void StartMove()
    {
        // The target transform's position is read now, so its later movement is not followed.
        var movePosition = IsMoveByTransform ? MoveTransformPositiom.position : MovePosition;
        
        StartCoroutine(MoveToPositionDelay(Delay, movePosition));
    }

    public void StartMove(Vector3 position)
    {
        StopAllCoroutines();

        // Unity will not start coroutines on an inactive object, so this logs and returns.
        if (!gameObject.activeInHierarchy)
        {
            Debug.Log("Cannot move, object not active");
            
            return;
        }
        
        StartCoroutine(MoveToPositionDelay(Delay, position));
    }

    public void StopMove()
    {
        GameManager.UnblockInput();

        StopAllCoroutines();
    }

    private System.Collections.IEnumerator MoveToPositionDelay(float delay, Vector3 destination)
    {
        yield return new WaitForSeconds(delay);

        var finalDestination = destination;
        if (IsUseSceenDifference)
        {
            // Only x is scaled; with a ScreenDifference of 0.5, a target x of 4 becomes 2.
            finalDestination.x *= GeneralSettings.ScreenDifference;
        }

        StartCoroutine(MoveUtils.MoveToPosition(Transform, finalDestination, Precision, Speed, OnMoveDoneAction,
            IsBlockInput));
    }

    private void OnMoveDoneAction()
    {
        OnMoveDone.Invoke();
    }
}
