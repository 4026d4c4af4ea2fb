/*
 * Captures a transform's pose in the editor and restores it on demand. OnValidate copies the
 * current local and world position, rotation and scale. ResetToDefault reparents the object,
 * reapplies the pose, fires OnReset and can then deactivate it.
 */
using UnityEngine;
using UnityEngine.Events;

public class Reset : MonoBehaviour, IResetable
{
    public bool IsDisableOnReset;
    public bool IsUseLocalSpace;
    public UnityEvent OnReset;
    public Vector3 Position;
    public Vector3 LocalPosition;
    public Quaternion Rotation;
    public Vector3 Scale;
    public Transform Parent;
    public Transform Transform { get; private set; }

    public virtual void Awake()
    {
        if (Transform == null)
            UpdateTransform();
    }

    public void OnValidate()
    {
        LocalPosition = transform.localPosition; 
        Position = transform.position;
        Rotation = transform.rotation;
        Scale = transform.localScale;
    }

    public virtual void ResetToDefault()
    {
        if (Transform == null)
            UpdateTransform();

        UpdateValues();

        OnReset.Invoke();
        if (IsDisableOnReset)
            gameObject.SetActive(false);
    }

    public void UpdateTransform()
    {
        if (Transform == null)
            Transform = transform;
    }

    void UpdateValues()
    {
        // Reparenting happens first so a local position is applied relative to the new parent;
        // SetParent keeps the world position by default, so a world-space restore is unaffected.
        if (Parent != null)
            Transform.SetParent(Parent);

        if (IsUseLocalSpace)
            Transform.localPosition = LocalPosition;
        else
            Transform.position = Position;

        Transform.localScale = Scale;
        Transform.rotation = Rotation;
    }
}
