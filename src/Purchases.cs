/*
 * Connects the game to Unity IAP to sell and restore one non-consumable premium product. Start
 * stores the singleton, defines the product and starts initialization asynchronously.
 * OnInitialized keeps the controller, builds the products dictionary from the available items and
 * calls Recheck, which turns premium on if that product already has a receipt. TryPurchase starts
 * a purchase, and ProcessPurchase grants premium when it succeeds. The premium pref starts null
 * and is filled by Initialize from SaveCentral, so Initialize must run before Recheck or
 * ProcessPurchase reads premium.content.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing;

public class Purchases : MonoBehaviour, IStoreListener
{
	public static Purchases instance;

    // Unity IAP objects 
    private IStoreController m_Controller;
    private IAppleExtensions m_AppleExtensions;         // Our store-specific code, for Apple
    /// <summary>
    /// Set to true by TryPurchase and set back to false by ProcessPurchase, OnPurchaseFailed and
    /// OnDeferred.
    /// </summary>
    [HideInInspector]
    public bool m_PurchaseInProgress;

    /// <summary>
    /// Stays null until OnInitialized runs and holds only products that are available to purchase,
    /// keyed by product id.
    /// </summary>
    public static Dictionary<string, Product> products;
    
    public static PrefBool premium = null;

    UnityEngine.UI.Selectable m_InteractableSelectable;
    
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        m_Controller = controller;
        
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
        // Deferred purchases only log and clear the in-progress flag; nothing is granted until
        // ProcessPurchase is called.
        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

        products = new Dictionary<string, Product>();
        Debug.Log("Available items:");
        foreach (Product product in controller.products.all)
        {
            if (product.availableToPurchase)
            {
                products.Add(product.definition.id, product);

                Debug.Log(string.Join(" - ",
                    new[]
                    {
                        product.metadata.localizedTitle,
                        product.metadata.localizedDescription,
                        product.metadata.isoCurrencyCode,
                        product.metadata.localizedPrice.ToString(),
                        product.metadata.localizedPriceString
                    }));
            }
        }

        Recheck();
    }

    /// <summary>
    /// Returns without action until the store has initialized and SaveCentral is ready, so it has
    /// to be called again once both are ready. Premium is granted, and the labels, zones and
    /// analytics updated, only on the change from false to true.
    /// </summary>
    public void Recheck()
    {
        if (products == null)
            return;

        if(!SaveCentral.initialized)
            return;

        foreach(var item in products)
        {
            if(item.Value.hasReceipt && item.Value.definition.id == premiumSKU)
            {
                if(!premium.content)
                {
                    premium.SetValue(true, false);
                    Interface.instance.currentPremiumLabel = false;
                    Interface.instance.currentPremiumLabelNova = false;
                    IfcZone.RefreshAll();
                    Analytics.PurcheasedPremium();
                }
            }
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Billing failed to initialize!");
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                // Ask the user if billing is disabled in device settings.
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                // Developer configuration error; check product metadata.
                Debug.Log("No products available for purchase!");
                break;
        }
    }
	public const string premiumSKU = "symmetria.spremium";

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        Debug.Log("Receipt: " + e.purchasedProduct.receipt);
        // Cleared before the id check, so purchases of any product end the in-progress state.
        m_PurchaseInProgress = false;
        if(e.purchasedProduct.definition.id == premiumSKU)
        {
            if(!premium.content)
            {
                premium.SetValue(true, false);
                Interface.instance.currentPremiumLabel = false;
                Interface.instance.currentPremiumLabelNova = false;
                IfcZone.RefreshAll();
                Analytics.PurcheasedPremium();

                if(Interface.instance.premium.gameObject.activeSelf)
                    Interface.instance.premium.HidePurchase();
                // If the purchase happens while a game is paused, hints are turned on and the
                // reward popup is shown.
                if(Game2.instance.inGame && Game2.instance.pause)
                {
                    Options.hints.SetValue(true, false);
                    Interface.instance.popupPremReward.Show(true);
                }
            }
        }
        // Complete tells Unity IAP the purchase is finished, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }
    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        Debug.Log("Purchase failed: " + item.definition.id);
        Debug.Log(r);
        m_PurchaseInProgress = false;
    }

    /// <summary>
    /// Ids that are unknown or not yet loaded are ignored silently and leave m_PurchaseInProgress
    /// false.
    /// </summary>
    public void TryPurchase(string _s)
    {
        if(products != null && products.ContainsKey(_s))
        {
            m_PurchaseInProgress = true;
            m_Controller.InitiatePurchase(products[_s]);
        }
    }
    private void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
    }

    public void RestorePurchases()
    {
    }
    private void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
        m_PurchaseInProgress = false;
    }

    public void Start()
    {
		instance = this;

         var module = StandardPurchasingModule.Instance();

        // The FakeStore supports: no-ui (always succeeding), basic ui (purchase pass/fail), and 
        // developer ui (initialization, purchase, failation).
        module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

        var builder = ConfigurationBuilder.Instance(module);
        builder.Configure<IMicrosoftConfiguration>().useMockBillingSystem = true;
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(string.Empty);

        // Define our products.
        // In this case our products have the same identifier across all App stores (Google Play, MacOS, Nvidia and Microsoft)
		builder.AddProduct(premiumSKU, ProductType.NonConsumable);
        
        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public static void Initialize()
    {
        premium = SaveCentral.GetPref("premium") as PrefBool;
    }
}
