/*
 * Holds FishItem entries looked up by FishType; activating one marks it active only once, but
 * always asks the scene manager to update progress, even when it was already active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Board : Reset
{
    public BaseSceneManager SceneManager;
    public List<FishItem> FishItems;
    public Transform GetItemPosition(FishType type)
    {
        // First throws InvalidOperationException when no item has the type.
        FishItem item = FishItems.First(x => x.Type == type);
        return item.Transform;
    }
    
    public void ActivateColliders() {
        foreach (var item in FishItems)
        {
            item.BoxCollider2D.enabled = true;
        }
    }
    public override void ResetToDefault()
    {
        base.ResetToDefault();
    }
    public void Activate(FishType type)
    {
        FishItem item = FishItems.First(x => x.Type == type);
        if (!item.IsActive)
        {
            item.Activate();
        }
        SceneManager.UpdateProgress();
    }
}
