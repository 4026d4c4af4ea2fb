using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    /// <summary>
    /// Access singleton instance through property
    /// </summary>
    public static T Instance
    {
        get
        {
            // Instance required for the first time, we look for it
            if (instance == null)
            {
                instance = FindObjectOfType<T>();

                // Object not found, we create a temporary one
                if (instance == null)
                {
                    // Created object is not marked DontDestroyOnLoad here; only Awake does that.
                    instance = new GameObject() { name = typeof(T).Name }.AddComponent<T>();
                }
            }

            return instance;
        }
    }

    // If no other monobehaviour request the instance in an awake function
    // executing before this one, no need to search the object in find.
    public virtual void Awake()
    {
        // First instance persists across scene loads; later duplicates destroy their whole
        // GameObject.
        if (instance == null)
        {
            instance = this as T;
            DontDestroyOnLoad(instance.gameObject);
        }
        else if(instance != (this as T))
        {
            Destroy(gameObject);
        }
    }
}
