/*
 * Serializable board entry for one fish type: Activate marks it active with opaque sprites, while
 * Reset disables its collider, clears the flag, resets the linked Reset script and dims its
 * sprites to half alpha.
 */
using System;
using UnityEngine;

[Serializable]
public class FishItem
{
    public SpriteRenderer[] Sprites;
    public Reset ResetScript;
    public FishType Type;
    public Transform Transform;
    public BoxCollider2D BoxCollider2D;
    public bool IsActive;
    public void Activate()
    {
        IsActive = true;
        SetAlfa(1);
    }
    public void Reset()
    {
        BoxCollider2D.enabled = false;
        IsActive = false;
        ResetScript.ResetToDefault();
        SetAlfa(0.5f);
    }

    void SetAlfa(float value) {
        foreach (var item in Sprites)
        {
            Color color = item.color;
            color.a = value;
            item.color = color;
        }
    }
}
