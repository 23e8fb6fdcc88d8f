using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System;

[Serializable]
public class MarketResponse
{
    public AndroidPurchaseData Payload;
    public string Store = string.Empty;
    public string TransactionID = string.Empty;
}

[Serializable]
public class AndroidPurchaseData
{
    public string json = string.Empty;
    public string signature = string.Empty;
}


/// <summary>
/// Unity IAP store listener. The controller and extension provider are static, so initialization
/// happens once per app run across instances.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    private static IStoreController m_StoreController; // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider;
    // The store-specific Purchasing subsystems.
    public static string gadir15 = "gadir15";
    public static string gadir25 = "gadir25";
    public static string gadir50 = "gadir50";


    public object PurchasedUserObj = null;
    public delegate void OnPurchaseCallback(string productId, object userObj);
    public delegate void OnPurchaseFailCallback();
    public OnPurchaseCallback OnPurchase;
    public OnPurchaseFailCallback OnPurchaFail;
    private static Action<bool> callback;

    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }


    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(gadir15, ProductType.Consumable);
        builder.AddProduct(gadir25, ProductType.Consumable);
        builder.AddProduct(gadir50, ProductType.Consumable);
        builder.AddProduct("removeads", ProductType.NonConsumable);
        builder.AddProduct("red_cyan_glasses", ProductType.NonConsumable);
        builder.AddProduct("eye_magic", ProductType.NonConsumable);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }
    bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyItem(String item = "gadir15")
    {
        BuyProductID(item);
    }
    public Product GetProduct(string productId)
    {
        if (IsInitialized())
        {
            
            Product product = m_StoreController.products.WithID(productId);
            return product;
        }
        return null;
    }
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // This logs the collection object, not each product.
            Debug.Log("All Products " + m_StoreController.products.all);
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiialization.
        }
    }

    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The restore result is ignored. Restored items arrive through ProcessPurchase.
                return;
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
          
        }
    }


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    private bool isValidPurchase(PurchaseEventArgs args)
    {

        // The editor bypasses validation because it has no real store receipt.
        if(Application.isEditor)
        {
            return true;
        }
        // Presume valid for platforms with no R.V.

        bool validPurchase = true;
        var validator = new UnityEngine.Purchasing.Security.CrossPlatformValidator(UnityEngine.Purchasing.Security.GooglePlayTangle.Data(),
            UnityEngine.Purchasing.Security.AppleTangle.Data(), Application.identifier);
        try {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(args.purchasedProduct.receipt);
            // For informational purposes, we list the receipt(s)
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt productReceipt in result) {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }
        } catch (IAPSecurityException) {
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
        }
        if (validPurchase == true)
        {
   
        }
        return validPurchase;
    }
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (isValidPurchase(args) == true)
        {
            string receiptJson = args.purchasedProduct.receipt;
            // The unified receipt's Payload and signature are Google Play fields. On other stores
            // Payload may be empty.
            MarketResponse response = JsonUtility.FromJson<MarketResponse>(receiptJson);
            AnaliticsTest.MakeTransaction(args.purchasedProduct.definition.id, args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.receipt,response.Payload.signature);
            if (OnPurchase != null)
            {
                OnPurchase(args.purchasedProduct.definition.id, PurchasedUserObj);
            }
        }
 
        else
        {
            
            if (OnPurchaFail != null)
            {
                OnPurchaFail();
            }
        }
        // Callbacks are cleared after each purchase, so callers must set OnPurchase again before
        // every buy.
        OnPurchase = null;
        PurchasedUserObj = null;
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (OnPurchaFail != null)
        {
            OnPurchaFail();
        }
    }
}
