using UnityEngine;

public class PooledObject : MonoBehaviour
{
    internal ObjectPool Pool { get; set; }

    /// <summary>
    /// An object that did not come from a pool is only deactivated.
    /// </summary>
    public void ReturnToPool()
    {
        gameObject.SetActive(false);

        if (Pool != null)
            Pool.AddObject(this);
    }

    public void SetParent(Transform parent)
    {
        transform.SetParent(parent);
    }
}
