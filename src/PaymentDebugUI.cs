/*
 * Test screen that drives PaymentManager. Start registers indicator callbacks, the product ID
 * list, an empty receipt URL and local item data. Product requests the list, and Update polls
 * until it ends, then rebuilds one button per item under ItemParent from either the normal or the
 * debug list. A button press builds a purchase form and moves to a state where Update waits for
 * the purchase to end. On every frame, Update also copies PaymentManager's debug log into
 * TextField.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PaymentDebugUI : MonoBehaviour
{

	public GameObject DebugModeUIPrefab;
	public GameObject TextField;
	public GameObject ItemParent;
	public GameObject btnprefab;
	
	//リストの結果
	int m_State = 0;
	string ReceiptURL = string.Empty;

	/// <summary>
	/// ProductListUpdate indexes this array by item position, up to its length (the debug list set by
	/// DebugMode has more items).
	/// </summary>
	SProductDat[] ProductList = new SProductDat[]{
		new SProductDat("com.dalvador.paymenttest.item1",true),
		new SProductDat("com.dalvador.paymenttest.item2",true),
		new SProductDat("com.dalvador.paymenttest.item3",true),
		new SProductDat("com.dalvador.paymenttest.item4",true),
	};

    /// <summary>
    /// Display data for the same four IDs as ProductList, handed to PaymentManager.SetLocalItem in
    /// Start.
    /// </summary>
    SPaymentData[] LocalItem = new SPaymentData[]{
        new SPaymentData("com.dalvador.paymenttest.item1",true,1,"アイテム1","課金アイテム1です。","\\100",100),
        new SPaymentData("com.dalvador.paymenttest.item2",true,1,"アイテム2","課金アイテム2です。","\\100",100),
        new SPaymentData("com.dalvador.paymenttest.item3",true,1,"アイテム3","課金アイテム3です。","\\100",100),
        new SPaymentData("com.dalvador.paymenttest.item4",true,1,"アイテム4","課金アイテム4です。","\\100",100),
    };


	/// <summary>
	/// Every entry shares the item1 ID and differs only in the third argument, so GetItemDat
	/// returns the same item for each debug button.
	/// </summary>
	SProductDat[] ProductList_Debug = new SProductDat[]{
		new SProductDat("com.dalvador.paymenttest.item1",true,11001)	,
		new SProductDat("com.dalvador.paymenttest.item1",true,11002)	,
		new SProductDat("com.dalvador.paymenttest.item1",true,11003)	,

		new SProductDat("com.dalvador.paymenttest.item1",true,20001)	,
		new SProductDat("com.dalvador.paymenttest.item1",true,20002)	,
		new SProductDat("com.dalvador.paymenttest.item1",true,20003)	,
		new SProductDat("com.dalvador.paymenttest.item1",true,20004)	,

		new SProductDat("com.dalvador.paymenttest.item1",true,21000)	,


		new SProductDat("com.dalvador.paymenttest.item1",true,21002)	,
		new SProductDat("com.dalvador.paymenttest.item1",true,21003)	,
		new SProductDat("com.dalvador.paymenttest.item1",true,21004)	,
		new SProductDat("com.dalvador.paymenttest.item1",true,21005)	,
		new SProductDat("com.dalvador.paymenttest.item1",true,21006)	,
		new SProductDat("com.dalvador.paymenttest.item1",true,21007)	,
		new SProductDat("com.dalvador.paymenttest.item1",true,21008)	,


		new SProductDat("com.dalvador.paymenttest.item1",true,22000)	,
		new SProductDat("com.dalvador.paymenttest.item1",true,22001)	,

	};

	WWWForm m_Post;

	/// <summary>
	/// State 1 makes Update wait for the list request to end before rebuilding the buttons.
	/// </summary>
	public void Product()
	{
		PaymentManager.RequestProductList();
		m_State = 1;
	}

	public void Restore()
	{
		PaymentManager.Restore();
	}

	public void DebugMode()
	{
		// Flips debug mode, swaps in the matching product list and requests the list again; Update
		// then picks the builder by the new mode.
		if(PaymentManager.GetDebugMode()){
			PaymentManager.DebugMode(false);
			//リストのセット
			PaymentManager.SetProductList(ProductList);
		}else{
			PaymentManager.DebugMode(true);
			//リストのセット
			PaymentManager.SetProductList(ProductList_Debug);
		}
		Product();
	}

	public void DeleteBackUp()
	{
		PaymentManager.DeleteBackUp();
	}

	public void TransactionFinish()
	{
	}

	public void GetTransactionList()
	{
		PaymentManager.UnfinishedTransaction();
	}

	public void JumpDebugMode()
	{
		// Opens the debug settings panel; PaymentDebugMode destroys it when it closes.
		GameObject DebugModeObj = Instantiate(DebugModeUIPrefab);
	}

	void Start()
	{
		m_State = 0;

		// Callbacks and lists are registered before any request, so the first Product call already
		// has them.
		PaymentManager.DebugLogOn();
		//インジケータのセット
		PaymentManager.SetStartIndicator(StartIndicatorDelegate);
		PaymentManager.SetStopIndicator(StopIndicatorDelegate);
		//リストのセット
		PaymentManager.SetProductList(ProductList);
		//URlのセット
		PaymentManager.SetReceiptURL(ReceiptURL);

        PaymentManager.SetLocalItem(LocalItem);
	}
	void Update()
	{
		switch (m_State)
		{
		case 1:
			// Only a successful list rebuilds the buttons; a failed one leaves state 1 polling.
			if (PaymentManager.IsProductListEnd() && PaymentManager.ProductListSuccess())
			{
				if(PaymentManager.GetDebugMode())
				{
					DebugProductListUpdate();
				}
				else
				{
					ProductListUpdate();
				}
				m_State = 0;
			}
			break;
		case 10:
			// Each listed result returns to idle; any other result, such as TIMEOUT or DIFFICULT,
			// keeps state 10 polling.
			if(PaymentManager.IsBuyEnd())
			{
				switch (PaymentManager.GetPaymentResult())
				{
				case PaymentInterface.PaymentResult.SUCCESS:
					m_State = 0;
					break;
				case PaymentInterface.PaymentResult.FAILED:
					m_State = 0;
					break;
				case PaymentInterface.PaymentResult.CANCEL:
					m_State = 0;
					break;
				case PaymentInterface.PaymentResult.DEFERRED:
					m_State = 0;
					break;
				case PaymentInterface.PaymentResult.LIMIT:
					m_State = 0;
					break;
				}
			}
			break;
		}
		LogUpdate ();
	}
	void LogUpdate()
	{
		Text TextField_t = TextField.GetComponent<Text> ();
		TextField_t.text = PaymentManager.GetDebugLog();
	}

	void ProductListUpdate()
	{
		// GetComponentsInChildren includes ItemParent's own Transform, so the loop skips it and
		// destroys only the descendants.
		Transform[] children = ItemParent.GetComponentsInChildren<Transform>();
		
		Debug.Log("childs " + children.Length);
		for(int i = 0;i < children.Length;i++)
		{
			//親は除く
			if(children[i].gameObject == ItemParent)
			{
				continue;
			}
			
			Destroy(children[i].gameObject);
		}
		
		//データ作成
		for(int i=0;i<PaymentManager.GetItemListNum() && i<ProductList.Length;i++)
		{
			// The count is bounded by both the manager's item count and ProductList, e.g. 6 items
			// and 4 IDs give 4 buttons.
			GameObject btn = Instantiate(btnprefab);
			btn.transform.SetParent(ItemParent.transform);
			PaymentDebugBtn BtnData = btn.GetComponent<PaymentDebugBtn>();
			BtnData.m_PaymentData = PaymentManager.GetItemDat(ProductList[i].productid);
			BtnData.m_ProductData = ProductList[i];
			BtnData.m_CallBackBtnOn = BuyCallBack;
		}
		// Vertical preferred-size fitting lets the parent grow to the height of its buttons.
		ContentSizeFitter fitter = ItemParent.AddComponent<ContentSizeFitter>();
		fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
	}
	void DebugProductListUpdate()
	{
		Transform[] children = ItemParent.GetComponentsInChildren<Transform>();
		
		Debug.Log("childs " + children.Length);
		for(int i = 0;i < children.Length;i++)
		{
			//親は除く
			if(children[i].gameObject == ItemParent)
			{
				continue;
			}
			
			Destroy(children[i].gameObject);
		}
		
		//データ作成
		for(int i=0;i<PaymentManager.GetItemListNum();i++)
		{
			// ProductList_Debug is indexed up to the manager's item count, so that count must not
			// exceed its 17 entries.
			GameObject btn = Instantiate(btnprefab);
			btn.transform.SetParent(ItemParent.transform);
			PaymentDebugBtn BtnData = btn.GetComponent<PaymentDebugBtn>();
			BtnData.m_PaymentData = PaymentManager.GetItemDat(ProductList_Debug[i].productid);
			BtnData.m_ProductData = ProductList_Debug[i];
			BtnData.m_CallBackBtnOn = BuyCallBack;
		}
		ContentSizeFitter fitter = ItemParent.AddComponent<ContentSizeFitter>();
		fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
	}

	void BuyCallBack(SPaymentData data, int index)
	{
		// Builds the purchase form and switches Update to wait for the buy to end; the index
		// argument is not read.
		m_Post = new WWWForm ();
		m_Post.AddField("PlatformID", 2);
		m_Post.AddField("UserID", 123456789);
		m_Post.AddField("ProductID", data.productid);
		m_Post.AddField("Num", 1);
		
		m_State = 10;
	}
	
	void StartIndicatorDelegate(PaymentInterface.IndicateType type)
	{
		// The type argument is ignored, so every request shows the same small spinner.
		Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator ();
	}
	
	void StopIndicatorDelegate(PaymentInterface.IndicateType type)
	{
		Handheld.StopActivityIndicator ();
	}
}
