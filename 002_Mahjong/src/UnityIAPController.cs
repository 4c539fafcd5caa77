/*
 * Registers each coin pack, and each life entry that has a key, as a consumable Unity IAP product,
 * then starts Unity Purchasing with this component as listener. The store controller arrives in
 * OnInitialized, and BuyProductID goes through it, so a purchase can start only after that
 * callback. Completed and failed purchases are handed on to the subscribers of the two events.
 */
using System;
using Mahjong.Model;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store for the products the game sells for money: the coin packs and the extra life.
/// Results come back through OnPurchase and OnFailed.
/// </summary>
public class UnityIAPController : MonoBehaviour, IStoreListener
{
    private IStoreController controller;

    public event Action<PurchaseEventArgs> OnPurchase;
    public event Action<Product, PurchaseFailureReason> OnFailed;

    void Awake()
    {
        var builder = ConfigurationBuilder.Instance();
        var coins = new CoinsCollection();
        for (int i = 0; i < coins.Length; i++)
        {
            builder.AddProduct(coins[i].codeName, ProductType.Consumable);
        }
        var lifes = new LifesCollection();
        for (int i = 0; i < lifes.Length; i++)
        {
            // A life entry with a null key is left out of the catalogue, so it cannot be bought.
            if (lifes[i].key != null)
            {
                builder.AddProduct(lifes[i].key, ProductType.Consumable);
            }
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProductID(string productId)
    {
        controller.InitiatePurchase(productId);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("Billing not initialized: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (OnPurchase != null)
        {
            OnPurchase(e);
        }
        // Complete confirms the purchase at once, so Unity IAP will not deliver it again; the
        // OnPurchase subscribers must grant the goods during the event.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (OnFailed != null)
        {
            OnFailed(product, failureReason);
        }
    }
}
