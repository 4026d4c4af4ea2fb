/*
 * Keeps the player's coin balance in PlayerPrefs and on up to three labels, and drives the shop
 * panel: its open and close animations, the buy-coins screen and paging through content panels.
 * BuyItem is the central path. Coin packs go to the rewarded-ad or purchase bridge and come back
 * through OnRewarded or OnPurchases to End, while other items spend coins and then open a scene or
 * apply a farm item. _isClosing is set while the panel closes and makes BuyItem ignore item
 * purchases until _Close finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
	public FarmManager FarmManager;
	public SceneHolder SceneHolder;
	public AnimationCurveBehaviour Shop;
	public Disolve Background;
	public Disolve BuyCoinsScreenBackground;

	public ShopScroll ShopScroll;
    
	/// <summary>
	/// Loaded from PlayerPrefs in Awake. Every change goes through UpdateCoins, which writes it
	/// back.
	/// </summary>
	public int CurrentCoins;
	public TextMesh CurrentCoinsText;
	public TextMesh MainSceneCoinsText;
	public UnityEngine.UI.Text CurrentCoinsTextUi;
	
	public List<Transform> Contents;
	public Transform Parent;
	private bool _isOpening;

	/// <summary>
	/// Horizontal spacing between content pages in local units, so page n sits at x = -2.5 * n.
	/// </summary>
	private float _contentOffset = 2.5f;
	
	[Header("Not used")]
	public Transform Container;
	
	private bool _isClosing;
	/// <summary>
	/// The page the pager is showing, clamped to a valid range in MoveByIndex.
	/// </summary>
	private int _currentContentIndex = 0;
    public Transform _currentContent;

    public Image[] Buttons;
    public Sprite ActiveButtonSprite;
    public Sprite ButtonSprite;

	public AnimationCurveBehaviour BuyCoinsScreen;
	private bool _isBuyCoinsScreenOpen;

	private Coroutine _moveCoroutine;
	
	private void Awake()
	{
		CurrentCoins = PlayerPrefs.GetInt("Coins", 0);
		UpdateCoins();
	}

	private void Start()
	{
		if (ShopScroll != null)
		{
			ShopScroll.OnEndDragEvent.AddListener(OnEndDrag);
		}
	}

	/// <summary>
	/// Saves the balance before refreshing the labels, so every change on screen is also stored.
	/// Unassigned labels are skipped through Unity's object null check.
	/// </summary>
	public void UpdateCoins()
	{
		PlayerPrefs.SetInt("Coins", CurrentCoins);

		string strCoins = string.Format("{0}", CurrentCoins);

		if (CurrentCoinsText)
		{
			CurrentCoinsText.text = strCoins;
		}

		if (CurrentCoinsTextUi)
		{
			CurrentCoinsTextUi.text = strCoins;
		}

		if (MainSceneCoinsText)
		{
			MainSceneCoinsText.text = strCoins;
		}
	}
    
	public void ResetCoins()
	{
		CurrentCoins = 0;
		UpdateCoins();
	}

	/// <summary>
	/// Coin items never change the balance here; their coins arrive later through OnRewarded or
	/// OnPurchases. For any other item that is not yet bought and costs more than the balance, the
	/// buy-coins screen opens instead.
	/// </summary>
	public void BuyItem(ShopItem item)
	{
		var itemType = item.Type;
		var itemCost = item.ItemCost;
        int identifier = (int)item.s_identifier;

		if (itemType == ShopItemType.Coin)
		{
            GameManager.Instance.PlaySound(SoundType.UI, "WhenBuyCoins");

            if (item.s_identifier == Enums.BuyMoney.buymoney_Rewarded)
            {
                YManager.RewardShow(
                    gameObject, "OnRewarded", 
                    identifier.ToString(), 
                    item.ItemCost.ToString());
            }
            else
            {
                YPurchaseBridge.BuyConsumable(identifier);
            }

            return;
		}
		else if (itemType != ShopItemType.Coin && CurrentCoins < itemCost && !item.IsBought)
		{
			OpenBuyCoinsScreen();
			return;
		}

		if (_isClosing) return;

		// An item already bought is applied again at no cost. For example, with 30 coins and an
		// unbought 25-coin fence, the balance drops to 5 and the fence is placed.
		if (!item.IsBought)
		{
            GameManager.Instance.PlaySound(SoundType.UI, "WhenBuyCouns_MainSound");
            CurrentCoins -= itemCost;
        }

        switch (itemType)		
		{
			case ShopItemType.Carrot:
			case ShopItemType.Apple:
			case ShopItemType.Hay:
			case ShopItemType.Fish:
			case ShopItemType.Honey:
			case ShopItemType.Sunflower:
			case ShopItemType.Tomatoes:
			case ShopItemType.Milk:
            case ShopItemType.Eggs:
            case ShopItemType.Wool:

                // These consumable types open the scene for their type. They never set IsBought
                // here, so they are charged on every purchase.
                SceneHolder.OpenScene(itemType);
				break;
			
			// Permanent items are flagged as bought and saved, then the farm switches to the
			// variant that matches the item's identifier value.
			case ShopItemType.Fence:
				item.BuyPermanentItem();
				FarmManager.SetItem(FarmItemType.Fence, identifier);
				break;
			
			case ShopItemType.FarmHay:
				item.BuyPermanentItem();
				FarmManager.SetItem(FarmItemType.Hay, identifier);
				break;
			
			case ShopItemType.House:
				item.BuyPermanentItem();
				FarmManager.SetItem(FarmItemType.House, identifier);
				break;
			
			case ShopItemType.Road:
				item.BuyPermanentItem();
				FarmManager.SetItem(FarmItemType.Road, identifier);
				break;
			
			case ShopItemType.Background:
				item.BuyPermanentItem();
				FarmManager.SetItem(FarmItemType.Background, identifier);
				break;
		}
		
		UpdateCoins();
	}


    public void OnRewarded(object[] _data)
    {
        Debug.LogError("!!!!! OnRewarded");
        // The first element is read as a success flag and the third as the coin amount. Nothing is
        // added when the flag is false.
        if (bool.Parse(_data[0].ToString()))
        {
            End(int.Parse(_data[2].ToString()));
        }
    }

    public void OnPurchases(Enums.BuyMoney _buyMoney)
    {
        Debug.LogError("!!!!! OnPurchases =" + _buyMoney);
        // Any value not listed here, including the rewarded one, grants 100 coins.
        switch (_buyMoney)
        {
            case Enums.BuyMoney.buymoney_10:

                End(10);

                break;

            case Enums.BuyMoney.buymoney_25:

                End(25);

                break;

            case Enums.BuyMoney.buymoney_50:

                End(50);

                break;

            case Enums.BuyMoney.buymoney_100:
            default:

                End(100);

                break;
        }
    }

    private void End(int _countMoney)
    {
        Debug.LogError("!!!!! End_FUNCTION = " + _countMoney);
        // Queued through the main-thread dispatcher, so the balance change, the PlayerPrefs write
        // and the label updates run on Unity's main thread, whatever thread delivered the result.
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            Debug.LogError("!!!!! End_FUNCTION = OKOKOK = " + _countMoney);
            CurrentCoins += _countMoney;
            UpdateCoins();
        });
        
    }

    public void ChangeContent(int index)
	{
		// An index past the end is ignored. A negative index passes this check and opens the shop
		// with every page hidden.
		if (Contents.Count <= index)
		{
			return;
		}
		
		Open();

		for (int i = 0; i < Contents.Count; i++)
		{
			Contents[i].gameObject.SetActive((index == i));
		}
	}

	public void AddCoins(int count)
	{
		CurrentCoins += count;
		UpdateCoins();
	}

	public void OpenWithDelay(float delay, int content)
	{
		StartCoroutine(_OpenWithDelay(delay, content));
	}

	public IEnumerator _OpenWithDelay(float delay, int content)
	{
		yield return new WaitForSeconds(delay);

		ChangeContent(content);
	}
	
	public void Open()
	{
		gameObject.SetActive(true);
		Parent.gameObject.SetActive(true);
		_isOpening = true;
		CheckPosition();
		StartCoroutine(_Open());
	}

	private IEnumerator _Open()
	{
		// The slide-in lasts one second. The background dissolve is primed in inverted mode,
		// started after the slide, and input is released one second after that.
		Shop.Duration = 1.0f;
		Shop.StartAnimate();
		
		Background.Invert = true;
		Background.IsInvertReset = false;
		Background.ResetToDefault();

		yield return new WaitForSeconds(1f);
		
		Background.StartDisolve();

		_isOpening = false;
		
		yield return new WaitForSeconds(1f);
		
		GameManager.UnblockInput();
	}
	
	/// <summary>
	/// _OpenBuyCoinsScreen passes false, so Parent stays active while the shop slides away behind
	/// the coin screen. At the end, _isClosing is cleared and input is unblocked, about 1.1 seconds
	/// after the start.
	/// </summary>
	private IEnumerator _Close(bool isDisable = true)
	{
		Background.Invert = false;
		Background.IsInvertReset = false;
		Background.ResetToDefault();

		Background.StartDisolve();

		
		yield return new WaitForSeconds(0.5f);

		Shop.Duration = 0.5f;
		Shop.Revert();
		
		yield return new WaitForSeconds(0.6f);

		if (isDisable)
		{
			Parent.gameObject.SetActive(false);
		}
		
		_isClosing = false;
		
		GameManager.UnblockInput();
	}

	public void OpenBuyCoinsScreen()
	{
		// The _isBuyCoinsScreenOpen flag turns repeated open or close calls into no-ops.
		if (_isBuyCoinsScreenOpen)
		{
			return;
		}
		
		StartCoroutine(_OpenBuyCoinsScreen());
	}
	
	public void CloseBuyCoinsScreen()
	{
		if (!_isBuyCoinsScreenOpen)
		{
			return;
		}
		
		StartCoroutine(_CloseBuyCoinsScreen());
	}

	private IEnumerator _OpenBuyCoinsScreen()
	{
        GameManager.Instance.PlaySound(SoundType.UI, "OpenMenuSound");

        // Setting _isClosing makes BuyItem ignore item purchases while the shop closes behind this
        // screen. _Close clears it when it finishes.
        GameManager.BlockInput();
		_isBuyCoinsScreenOpen = true;
		_isClosing = true;
		
		StartCoroutine(_Close(false));
		
		BuyCoinsScreen.StartAnimate();
		
		BuyCoinsScreenBackground.Invert = true;
		BuyCoinsScreenBackground.IsInvertReset = false;
		BuyCoinsScreenBackground.ResetToDefault();

		yield return new WaitForSeconds(1f);
		
		BuyCoinsScreenBackground.StartDisolve();
		
		GameManager.UnblockInput();
	}
	
	private IEnumerator _CloseBuyCoinsScreen()
	{
        GameManager.Instance.PlaySound(SoundType.UI, "CloseMenuSound");

        _isBuyCoinsScreenOpen = false;
		
		BuyCoinsScreenBackground.Invert = false;
		BuyCoinsScreenBackground.IsInvertReset = false;
		BuyCoinsScreenBackground.ResetToDefault();

		BuyCoinsScreenBackground.StartDisolve();
		
		yield return new WaitForSeconds(0.5f);

		BuyCoinsScreen.Revert();
		
		yield return new WaitForSeconds(1.1f);
		
		GameManager.UnblockInput();
	}

	public void Close()
	{
		// Ignored while input is blocked or a close is already running. Otherwise input stays
		// blocked until _Close finishes.
		if (GeneralSettings.IsBlockInput) return;
		
		if (_isClosing)
		{
			return;
		}

		GameManager.BlockInput();

		_isClosing = true;

        GameManager.Instance.PlaySound(SoundType.UI, "CloseMenuSound");

        StartCoroutine(_Close(true));
	}

    

    public void ChangeScroll(int index)
	{

	}
	
	public void ChangeItem(int index)
	{

	}

	private void CheckPosition()
	{
		// Origin and target get the same x, so the panel stays fixed horizontally during the
		// animation: x is 3.55 in the menu scene and 0 elsewhere.
		if (SceneHolder.IsMenuScene)
		{
			Shop.Origin.x = 3.55f;
			Shop.Target.x = 3.55f;
		}
		else
		{
			Shop.Origin.x = 0;
			Shop.Target.x = 0;
		}
	}

	public void MoveRight()
	{
		_currentContentIndex++;
		MoveByIndex(_currentContentIndex);
	}

	public void MoveLeft()
	{
		_currentContentIndex--;
		MoveByIndex(_currentContentIndex);
	}

	private void OnEndDrag()
	{
		// Snaps to the nearest page from where the drag left the container. For example, x = -6
		// gives -6 / 2.5 = -2.4, which rounds to -2, so the target is page 2 at x = -5.
		// Convert.ToInt32 rounds exact halves to the even integer.
		_currentContentIndex = Convert.ToInt32(Container.localPosition.x / _contentOffset) * -1;
		MoveByIndex(_currentContentIndex);
	}

	private void MoveByIndex(int index)
	{
		// Clamps _currentContentIndex to 0..Contents.Count-1, then stops any running slide so that
		// only one coroutine moves Container.
		if (_currentContentIndex < 0)
		{
			_currentContentIndex = 0;
		}

		if (_currentContentIndex >= Contents.Count)
		{
			_currentContentIndex = Contents.Count - 1;
		}
		
		if (_moveCoroutine != null)
		{
			StopCoroutine(_moveCoroutine);
		}

		_moveCoroutine = StartCoroutine(MoveToPosition(new Vector3(-1 * _contentOffset * _currentContentIndex, Container.localPosition.y, Container.localPosition.z)));
	}
	
	private IEnumerator MoveToPosition(Vector3 destination)
	{
		var origin = Container.localPosition;
		// Moves at 10 local units per second and re-enters itself each step. Stopping the outer
		// coroutine in MoveByIndex also ends the nested chain. Arrival is judged from the position
		// before the step, then the position is snapped to the exact destination.
		var result = Vector3.MoveTowards(origin, destination, Time.deltaTime * 10);
		
		Container.localPosition = result;
		
		if (Vector3.Distance(origin, destination) < 0.1f)
		{
			Container.localPosition = destination;
			yield break;
		}
		
		yield return new WaitForSeconds(Time.deltaTime);

		yield return MoveToPosition(destination);
	}
}
