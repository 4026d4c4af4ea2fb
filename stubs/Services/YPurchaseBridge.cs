// Plain stand-in for the YPurchaseBridge billing service, which can't be reached here: it answers
// unpaid unless a test asks it to pay.
using UnityEngine;

public class YPurchaseBridge : MonoBehaviour
{
    private static YPurchaseBridge _instance;
    private static bool _isPaying;

    public static void Create()
    {
        if (_instance != null)
            return;

        _instance = new GameObject("YPurchaseBridge").AddComponent<YPurchaseBridge>();
        _isPaying = false;
    }

    public static void PayForTests(bool pay)
    {
        _isPaying = pay;
    }

    public static void BuyConsumable(int pack)
    {
        var buyMoney = (Enums.BuyMoney)pack;
        if (!_isPaying)
        {
            Debug.Log(string.Format("YPurchaseBridge: pack {0} was not paid, nothing is given", buyMoney));
            return;
        }

        Object.FindObjectOfType<ShopManager>().OnPurchases(buyMoney);
    }
}
