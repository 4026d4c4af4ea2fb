/*
 * Runs the farm screen. It switches a store mode on and off behind a fade, swapping the shop
 * button between two sprites and showing or hiding the icon of each farm item. SetItem finds the
 * first farm item of a given type and applies the chosen index. It then closes the shop and, one
 * second later, spawns short-lived particles at that item's positions. While the store is
 * toggling, input stays blocked until GameManager.UnblockInput, passed to BeginFade as its second
 * callback, releases it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FarmManager : MonoBehaviour
{
    public Transform ParticlePrefab;
    public SceneHolder SceneHolder;
    public ShopManager ShopManager;
    public List<FarmItem> FarmItems;
    public SpriteRenderer ShopButtonSpriteRenderer;
    public Sprite ShopSprite, BearSprite;
    /// <summary>
    /// Store-mode flag: OnShopClick flips it, and OnCoinsClick reads it to choose between opening
    /// the shop after a delay and switching the content of the shop that is already open.
    /// </summary>
    bool _isOpen;
    void Start()
    {
        foreach (FarmItem item in FarmItems)
        {
            item.Start();
        }

    }
    public void SetItem(FarmItemType type, int index)
    {
        if (GeneralSettings.IsBlockInput)
            return;

        // When several items share a type, only the first is changed; an unmatched type does
        // nothing.
        FarmItem item = FarmItems.FirstOrDefault(x => x.Type == type);
        if (item == null)
            return;

        item.SetItem(index);
        ShopManager.Close();
        StartCoroutine(ShowParticles(item.ParticlesPositions));
    }
    IEnumerator ShowParticles(Transform[] transforms)
    {
        yield return new WaitForSeconds(1);
        GameManager.Instance.PlayFarmSound("MagicShort");
        for (int i = 0; i < transforms.Length; i++)
        {
            var targetPosition = transforms[i].position;
            // Each particle takes the anchor's x and y but a fixed z of -8.
            targetPosition.z = -8;
            Transform instance = Instantiate(ParticlePrefab, targetPosition, ParticlePrefab.rotation);
            // Each instance is destroyed after 3 seconds, so repeated purchases don't pile up
            // particle objects.
            Destroy(instance.gameObject, 3);
        }
    }
    public void OnShopClick()
    {
        if (GeneralSettings.IsBlockInput)
            return;

        // Input is blocked before the toggle, so a second click during the fade returns at the
        // check above.
        GameManager.BlockInput();
        if (_isOpen)
        {
            print("Tovar Closed");
            _isOpen = false;
            HideStoreMode();
        }
        else
        {
            print("Tovar Open");
            _isOpen = true;
            OpenStoreMode();
        }
    }
    public void OnCoinsClick()
    {
        // Unlike the other handlers here, this one does not check GeneralSettings.IsBlockInput.
        ShopManager.CloseBuyCoinsScreen();
        if (!_isOpen)
        {
            print("BuyCoint");
            StartCoroutine(ShopManager._OpenWithDelay(1,0));
        }
            
        else
        {
            print("bbbbb");
            ShopManager.ChangeContent(0);
        }
    }
    public void OpenStoreMode()
    {
        print("IOIOI");
        var fade = SceneHolder.Fade;
        StartCoroutine(fade.BeginFade(() =>
        {
            ShopButtonSpriteRenderer.sprite = BearSprite;
            SceneHolder.OnShopButtonClick();
            foreach (FarmItem item in FarmItems)
            {
                StartCoroutine(item.UpdateLineRenderer());
                item.ShowIcon();
            }

        }, GameManager.UnblockInput));        
    }

    public void HideStoreMode()
    {
        // OpenStoreMode does not set _isOpen, but this method clears it itself, so a direct call
        // still leaves the next shop click opening the store.
        _isOpen = false;
        var fade = SceneHolder.Fade;
        StartCoroutine(fade.BeginFade(() =>
        {
            ShopButtonSpriteRenderer.sprite = ShopSprite;
            SceneHolder.OnCloseShop();
            foreach (FarmItem item in FarmItems)
                item.HideIcon();

        }, GameManager.UnblockInput));
        
        
    }
}
