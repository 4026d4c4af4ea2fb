using System.Collections;
using UnityEngine;

/// <summary>
/// A laid egg travels away from its hen at Speed until the player picks it up.
/// </summary>
public class Egg : MonoBehaviour
{
    public float Speed;

    private Transform _transform;
    private Vector3 _direction;

    private void Awake()
    {
        GetComponent<DragBehaviour>().OnBeginDragEvent.AddListener(StopAllCoroutines);
    }

    private void OnEnable()
    {
        _transform = transform;

        // The direction is taken once, from the hen (the parent) to the egg, in the scene plane.
        var direction = _transform.position - _transform.parent.position;
        direction.z = 0;
        _direction = direction.normalized;

        StartCoroutine(Move());
    }

    private IEnumerator Move()
    {
        _transform.position += _direction * Time.deltaTime * Speed;

        yield return new WaitForSeconds(Time.deltaTime);

        StartCoroutine(Move());
    }
}
