/*
 * Gives each pooled bubble a random sprite and speed on every activation, then drifts it upward
 * through a self-restarting coroutine until it touches a trigger tagged "Destroy" and returns to
 * the pool.
 */
using System.Collections;
using UnityEngine;

public class Bubble : PooledObject
{
    private Transform _transform;
    public Sprite[] Sprites;
    public SpriteRenderer SpriteRenderer;

    private float _speed;
    public float MaxSpeed = .5f;
    public float MinSpeed = .1f;

    private void Start()
    {
        _transform = transform;
    }

    private void OnEnable()
    {
        SpriteRenderer.sprite = Sprites[Random.Range(0, Sprites.Length)];

        StopAllCoroutines();
        // On first activation OnEnable runs before Start, so the transform is cached here too.
        if (!_transform)
            _transform = transform;
        _speed = Random.Range(MinSpeed, MaxSpeed);
        StartCoroutine(MoveUp());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator MoveUp()
    {
        _transform.Translate(Vector3.up * Time.deltaTime * _speed);
        yield return new WaitForSeconds(Time.deltaTime);
        // Each step starts a new coroutine instead of looping, and StopAllCoroutines ends the
        // chain.
        StartCoroutine(MoveUp());
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Destroy"))
        {
            ReturnToPool();
        }
    }
}
