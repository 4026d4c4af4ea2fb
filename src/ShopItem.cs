/*
 * Represents one purchasable shop entry: it shows its price, sends clicks to the ShopManager and,
 * for permanent items, stores the purchase in PlayerPrefs so the buy button stays hidden in later
 * sessions.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShopItem : MonoBehaviour
{
	public TextMesh Text;
	public UnityEngine.UI.Text UiText;
	public ShopManager ShopManager;
	public bool IsPermanent;
    [SerializeField] private Enums.BuyMoney Identifier;

    public int ItemCost;
	public string Sign = "$";
	public ShopItemType Type;
	public GameObject Button;
	public bool IsBought;

    public Enums.BuyMoney s_identifier
    {
        get { return Identifier; }
        set { Identifier = value; }
    }

    private void OnValidate()
	{
		UpdateText();
	}

	private void Start()
	{
		// A permanent item marked bought in the inspector is saved now. Otherwise the stored flag
		// decides: Type House with identifier X reads the key "Shop_House_X", where 1 means bought
		// and a missing key defaults to 0.
		if (IsPermanent)
		{
			if (IsBought)
			{
				BuyPermanentItem();
			}
			else
			{
				IsBought = (PlayerPrefs.GetInt(string.Format("Shop_{0}_{1}", Type, Identifier), 0) == 1);
				Button.gameObject.SetActive(!IsBought);
			}
		}
		
		UpdateText();
	}

	public void OnPointerClick(PointerEventData eventData)
    {
	    ShopManager.BuyItem(this);
	}

	public void OnClick()
	{
		ShopManager.BuyItem(this);
	}

	public void BuyPermanentItem()
	{
		IsBought = true;
		PlayerPrefs.SetInt(string.Format("Shop_{0}_{1}", Type, Identifier), 1);
		Button.gameObject.SetActive(!IsBought);
	}

	/// <summary>
	/// Either text target may be unassigned. An ItemCost of 25 with the default sign shows "25 $".
	/// </summary>
	private void UpdateText()
	{
		if (Text != null)
		{
			Text.text = string.Format("{0} {1}", ItemCost, Sign);
		}
		
		if (UiText != null)
		{
			UiText.text = string.Format("{0} {1}", ItemCost, Sign);
		}
	}
}
