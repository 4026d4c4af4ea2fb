/*
 * Pulls bubbles from the pool for BubblePrefab and places each under this object at a random x
 * between MinX and MaxX, y -1 and z -3. It then waits a random time between MinSpawnTime and
 * MaxSpawnTime before spawning again, and when disabled it destroys its child bubbles and resets.
 */
using System.Collections;
using UnityEngine;
public class BubbleSpawner : Reset
{
    public Bubble BubblePrefab;
    public float MinSpawnTime;
    public float MaxSpawnTime;
    public float MaxX;
    public float MinX;

    private Transform _transform;
    private ObjectPool _objectPool;

    private void OnEnable()
    {
        _objectPool = ObjectPool.GetPool(BubblePrefab);
        _transform = transform;
        StartCoroutine(Spawn());
    }
    private void OnDisable()
    {
        ResetToDefault();
    }
    private IEnumerator Spawn()
    {
        var bubble = _objectPool.GetObject();
        bubble.SetParent(_transform);
        bubble.transform.position = new Vector3(Random.Range(MinX, MaxX), -1, -3);
        bubble.gameObject.SetActive(true);

        yield return new WaitForSeconds(Random.Range(MinSpawnTime, MaxSpawnTime));

        // Each pass starts a new coroutine rather than looping inside this one.
        StartCoroutine(Spawn());
    }
    public override void ResetToDefault()
    {
        // Iterating a Transform yields its direct children, which are the bubbles parented in
        // Spawn; they are destroyed, not returned to the pool.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
       
        base.ResetToDefault();
    }
}
