using UnityEngine;

public static class MethodExtensionForMonoBehaviourTransform
{
    /// <summary>
    /// Gets or add a component. Usage example:
    /// BoxCollider boxCollider = transform.GetOrAddComponent<BoxCollider>();
    /// </summary>
    static public T GetOrAddComponent<T>(this Component child) where T : Component
    {
        T result = child.GetComponent<T>();
        if (result == null)
        {
            result = child.gameObject.AddComponent<T>();
        }
        return result;
    }
}



public class Enums
{

    /// <summary>
    /// Coin pack identifiers; the number is the pack size in each name. The rewarded ad is the
    /// 5-coin pack.
    /// </summary>
    public enum BuyMoney
    {
        buymoney_5,
        buymoney_10,
        buymoney_25,
        buymoney_50,
        buymoney_100,
        buymoney_Rewarded = buymoney_5,
    }

}
