/*
 * Pairs a shop item type with its scene and character; GetReward returns a random 5–10.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SceneHolderItem
{
    public ShopItemType Type;
    public GameObject Scene;
    public Character Character;

    public int GetReward()
    {
        return Random.Range(5, 11);
    }
}
