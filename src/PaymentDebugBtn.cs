/*
 * Debug button that buys its product through PaymentManager when pressed and labels itself with
 * the item name. A non-zero debugcode puts PaymentManager into post-debug mode with that code
 * before each buy, and the label then shows the matching ErrorCode name. BtnOn runs either the
 * plain buy or the start-URL buy, whose callback reads the transaction ID; Update repeats a plain
 * buy when m_State is 2.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;
/*
 	注意、このスクリプトは購入ボタンに入れないでください
 
*/

public class PaymentDebugBtn : MonoBehaviour 
{
    public SPaymentData m_PaymentData;
	public SProductDat m_ProductData;

	public delegate void CallBackBtnOn(SPaymentData data, int index);
	public CallBackBtnOn m_CallBackBtnOn = null;

	public GameObject m_BtnText;
	
	public void BtnOn()
	{
		m_Post = new WWWForm();
		m_Post.AddField ("PlatformID", (int)PaymentInterface.PlatformID.ANDROID);
		m_Post.AddField ("UserID", 123456789);
		m_Post.AddField ("ProductID", m_PaymentData.productid);
		m_Post.AddField ("Num", 1);
		// Price is the parsed store price cut to an int, e.g. 0.99 becomes 0.
		m_Post.AddField ("Price", (int)m_PaymentData.price_value);		
		
		if(m_ProductData.debugcode != 0)
		{
			PaymentManager.PostDebugMode (true);
			PaymentManager.SetPostDebugCode (m_ProductData.debugcode);
		}

		if(start_url == string.Empty)
		{
			PaymentManager.ProductBuy(m_PaymentData.productid, 1);	
		}
		else
		{
			PaymentManager.ProductBuy(m_PaymentData.productid, 1, start_url, m_Post, StartPurchaseCallBack);
		}
		if(m_CallBackBtnOn != null)m_CallBackBtnOn(m_PaymentData, 0);
		// State 1 leaves Update idle.
		m_State = 1;
	}
	
	private PaymentInterface.StartResult StartPurchaseCallBack(string json)
	{
		PaymentInterface.StartResult res = PaymentInterface.StartResult.NONE;
		
		JsonData data = JsonMapper.ToObject(json);
		
		// Result 0 stores the returned tid as the transaction ID and reports SUCCESS; any other
		// value reports ERROR.
		long result = (long)data["result"];
		
		//解析中なら
		if(result == 0)
		{
			transactionID = (string)data["tid"];
			PaymentManager.SetTransactionID(transactionID);
			res = PaymentInterface.StartResult.SUCCESS;
		}
		else
		{
			res = PaymentInterface.StartResult.ERROR;
		}
		
		return res;
	}

	#region 【編集不可】Unityイベント関数

	// Use this for initialization
	void Start () 
	{
		m_State = 0;
		Text txt = m_BtnText.GetComponent<Text>();
		//要求のデバックModeでは、データが帰ってこないので
		if(m_ProductData.debugcode == 0)
		{
			txt.text = m_PaymentData.itemname;		
		}else{
			txt.text = ((PaymentInterface.ErrorCode)m_ProductData.debugcode).ToString();
		}

	}
	
	// Update is called once per frame
	void Update () 
	{
		switch(m_State)
		{
		case 1: break;//レシートモードなら、レシートまで待つ
		case 2:
			Debug.Log(m_PaymentData.productid);
			if(m_ProductData.debugcode != 0)
			{
				PaymentManager.PostDebugMode (true);
				PaymentManager.SetPostDebugCode (m_ProductData.debugcode);
			}

			PaymentManager.ProductBuy(m_PaymentData.productid, 1);

			if(m_CallBackBtnOn != null)m_CallBackBtnOn(m_PaymentData, 0);
			// Returns to state 0, so the repeat buy runs once.
			m_State = 0;
			
			break;//レシートの検証
		}
		
	}
	#endregion
	#region 【編集可】上からユーザーが変数を設定してください
	private int m_State = 0;
	private WWW m_www = null;
	private WWWForm m_Post = null;
	private string transactionID;
	private string start_url = string.Empty;
	#endregion
}
