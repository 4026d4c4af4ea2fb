using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pool per prefab. Copies are handed out inactive; the caller parents, places and activates
/// them.
/// </summary>
public class ObjectPool
{
    private static readonly Dictionary<PooledObject, ObjectPool> _pools = new Dictionary<PooledObject, ObjectPool>();

    private readonly PooledObject _prefab;
    private readonly Queue<PooledObject> _objects = new Queue<PooledObject>();

    private ObjectPool(PooledObject prefab)
    {
        _prefab = prefab;
    }

    public static ObjectPool GetPool(PooledObject prefab)
    {
        ObjectPool pool;
        if (!_pools.TryGetValue(prefab, out pool))
        {
            pool = new ObjectPool(prefab);
            _pools.Add(prefab, pool);
        }

        return pool;
    }

    public PooledObject GetObject()
    {
        while (_objects.Count > 0)
        {
            // Copies destroyed while waiting here (e.g. with their parent) are dropped.
            var pooledObject = _objects.Dequeue();
            if (pooledObject != null)
                return pooledObject;
        }

        var newObject = Object.Instantiate(_prefab);
        newObject.gameObject.SetActive(false);
        newObject.Pool = this;
        return newObject;
    }

    internal void AddObject(PooledObject pooledObject)
    {
        if (!_objects.Contains(pooledObject))
            _objects.Enqueue(pooledObject);
    }
}
