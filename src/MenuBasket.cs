using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Хранит различные баскеты (с морковкой, яблоками и т.д.).
///     Включает в себя компонент <see cref="Move" />.
/// </summary>
public class MenuBasket : Reset
{
    /// <summary>
    ///     Компонент <see cref="Move" />, отвечающий за перемещение компонента.
    /// </summary>
    public Move MoveScript;

    /// <summary>
    ///     Список различных контентов для баскетов (с морковкой, с яблоками и т.д.)
    /// </summary>
    public List<BaksetItem> ContentItems;

    /// <summary>
    /// Every entry is switched, so exactly the entries whose Type matches stay visible; if none
    /// matches, all contents are hidden.
    /// </summary>
    public void SetItem(ShopItemType type)
    {
        foreach (var item in ContentItems)
            item.Activate(item.Type == type);
    }

    public void SetParent(Transform parent)
    {
        transform.SetParent(parent);
    }

    public void StartMove(float x, float y, float z)
    {
        MoveScript.StartMove(new Vector3(x, y, z));
    }
}
