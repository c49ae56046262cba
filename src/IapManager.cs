/*
 * Handles Google Play in-app purchases for four products that are credited as gold. Start
 * initializes billing and queries the inventory. OnEnable and OnDisable attach and detach the
 * GoogleIABManager handlers. Purchases already found in the inventory are consumed after half a
 * second. A successful purchase credits gold through GoldShop.BoughtGold using the product's array
 * index and then consumes the product.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;


public class IapManager : MonoBehaviour {

	public static IapManager Instance;
	private string[] productIds;
    /// <summary>
    /// Starts true, so BuyGold works until billingNotSupportedEvent sets it to false.
    /// </summary>
    bool canMakePayment = true;
	
	void Awake() {
		Instance = this;
	}
    // Use this for initialization
    void Start()
    {
		string publicKey = string.Empty;
		

		publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		
		GoogleIAB.init (publicKey);
 		
        // The array order is the index shared by BuyGold and purchaseSucceededEvent: index 2 buys
        // item3 and credits GoldShop.BoughtGold(2).
        productIds = new string[] { "item1", 
                                     "item2", 
                                     "item3", 
                                     "item4" };
			
		// A successful query triggers queryInventorySucceededEvent, which consumes any purchases
		// returned.
		GoogleIAB.queryInventory(productIds);
    }

	void OnEnable()
	{
		// Each subscription here is removed in OnDisable. A new event needs both lines, or a
		// disabled component keeps receiving callbacks.
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}

	void OnDisable()
	{
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}
	
	/// <summary>
	/// Shows a message and stops when payment is unavailable or the index is -1. Any other
	/// out-of-range index throws. productIds is only set in Start. The second argument is the
	/// encrypted file name string made from the product id.
	/// </summary>
	public void BuyGold(int i_selectedItemIndex)
	{
		if( canMakePayment == false )
		{
			MessageBox.GetInstance().ShowMessage("현재 플랫폼에서의 결제가 불가합니다 ! ", null, null, null, 0f, false, null, true, null, false);
			return;
		}
		
        if (i_selectedItemIndex == -1)
        {
			MessageBox.GetInstance().ShowMessage("IapManager BuyItem Exception i_selectedItemIndex is -1 ! ", null, null, null, 0f, false, null, true, null, false);
			return; 
		}

		GoogleIAB.purchaseProduct(productIds[i_selectedItemIndex], GlobalConfig.GetInstance().GetEncryptFileNameString(productIds[i_selectedItemIndex])); 
	}
	
	/// <summary>
    /// 처리되지 않은 상품 소비 시키기.
    /// </summary>
    IEnumerator ConsumeProducts(List<GooglePurchase> purchases)
    {
		// Waits half a second, then consumes every purchase in order.
		yield return new WaitForSeconds(0.5f);

		for (int i = 0, count = purchases.Count; i < count; ++i)
		{
			GooglePurchase purchase = purchases[i];
			// Consume outcomes arrive through the consume events, whose handlers are empty.
			GoogleIAB.consumeProduct(purchase.productId);
			UnityEngine.Debug.Log("아이템 " + purchase.productId + " 소진");
		}
	}

	
#region event listeners
	
	void billingSupportedEvent()
	{
		UnityEngine.Debug.Log( "billingSupportedEvent" );
		canMakePayment = true;
	}

	// Listens for 'This version of Google Play app does not support In-app Billing.' response
	void billingNotSupportedEvent( string error )
	{
		UnityEngine.Debug.Log( "billingNotSupportedEvent: " + error );
		canMakePayment = false;
	}

	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		// An empty purchase list starts no coroutine; the skus list is not read.
		if( purchases.Count > 0 ) { 
			// 처리되지 않은 아이템 처리하기.
			StartCoroutine(this.ConsumeProducts(purchases)); 
		}
	}

	// Listen for failure to query inventory
	void queryInventoryFailedEvent( string error )
	{
		Debug.Log( "queryInventoryFailedEvent: " + error );
	}

	// Listen for successful purchases
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		// 구글 영수증 확인 필요 없음.
    }
    
    void purchaseSucceededEvent( GooglePurchase purchase )
    {        
        // A product id not in productIds gives -1, so that purchase is neither credited nor
        // consumed.
        int indexItem = Array.FindIndex(productIds, item => item.Equals(purchase.productId));
        if (indexItem != -1)
        {
            MainPanelScript.Instance.GoldShop.BoughtGold(indexItem);
            // Consumes an item. Each Product (in-app item) will need to be consumed before it can be purchased again.
			GoogleIAB.consumeProduct( purchase.productId );
        }
    }

	// Listen for failure of purchases
	void purchaseFailedEvent( string error, int response )
	{
		Debug.Log( "purchaseFailedEvent: " + error + ", response: " + response );
	}

	/// <summary>
	/// Consume results are not acted on: this handler and consumePurchaseFailedEvent are both
	/// empty.
	/// </summary>
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
	}

	void consumePurchaseFailedEvent( string error )
	{
	}
#endregion
}
