/*
 * Moves a fish along MoveDirection at a random speed between 0.5 and 0.8, taking one step per
 * wait. A trigger tagged Respawn hands the fish to Boat.AddFish and resets it, while one tagged
 * FishRod disables its collider and reports it to Boat.CatchFish.
 */
using System.Collections;
using UnityEngine;

public class Fish : Reset
{
    private Transform _transform;
    public Boat Boat;
    public BoxCollider2D BoxCollider2D;
    public FishType Type;
    public bool IsFlip;
    public Vector3 MoveDirection = Vector3.left;
    public float Speed = 0.1f;

    private void OnEnable()
    {
        Speed = Random.Range(0.5f, 0.8f);
        _transform = transform;
        StartCoroutine(Move());
    }
    public void StartMove()
    {
        // An inactive object cannot run coroutines, so the call is skipped.
        if (!gameObject.activeSelf) return;        
        StartCoroutine(Move());
    }

    private IEnumerator Move()
    {       
        // Scaling by deltaTime keeps speed per second; e.g. speed 0.6 at 0.02 s moves 0.012 units.
        _transform.Translate(MoveDirection * Time.deltaTime * Speed);

        yield return new WaitForSeconds(Time.deltaTime);

        StartCoroutine(Move());
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Respawn"))
        {
            Boat.AddFish(this);
            ResetToDefault();
        }
        else if (collision.CompareTag("FishRod"))
        {
            BoxCollider2D.enabled = false;
            Boat.CatchFish(this);
        }
    }
    public void Stop()
    {
        StopAllCoroutines();
    }
}
