using System;
using UnityEngine;

/// <summary>
///     Содержимое баскета для определенного типа товара.
/// </summary>
[Serializable]
public class BaksetItem
{
    public ShopItemType Type;
    public GameObject Content;

    public void Activate(bool isActivate)
    {
        // Only the Content object is toggled; the BaksetItem itself holds no state, so Activate
        // can be called any number of times.
        Content.gameObject.SetActive(isActivate);
    }
}
