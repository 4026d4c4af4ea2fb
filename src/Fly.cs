/*
 * Makes the object wander around the point it occupied when StartFly was called. Each cycle picks
 * a random target within Radius on x and y, moves there through MoveUtils, waits Delay seconds and
 * starts the next cycle, until Stop cancels the coroutines.
 */
using System.Collections;
using UnityEngine;

public class Fly : MonoBehaviour
{
    private Transform _transform;

    private Vector3 _centerPosition;

    public float Radius = 1f;

    public float Speed = 1f;

    public float Delay = 0.5f;

    private readonly MoveUtils _moveUtils = new MoveUtils();


    public void StartFly()
    {
        _transform = transform;
        
        // The center is captured once, so targets stay within Radius of the starting point instead
        // of drifting.
        _centerPosition = _transform.position;
        
        StartCoroutine(_StartFly());
    }

    private IEnumerator _StartFly()
    {
        var position = new Vector3(Random.Range(_centerPosition.x - Radius, _centerPosition.x + Radius),
            Random.Range(_centerPosition.y - Radius, _centerPosition.y + Radius), _centerPosition.z);
        
        yield return _moveUtils.MoveToPosition(_transform, position, 100f, Speed, null, false);
        
        yield return new WaitForSeconds(Delay);
        
        StartCoroutine(_StartFly());
    }

    public void Stop()
    {
        StopAllCoroutines();
    }
}
