// Stand-in for Prime31's Google Play billing plugin (Prime31.GooglePurchase, Prime31.GoogleSkuInfo):
// a purchase as the store reports it, read from its originalJson (Google's purchase data), and a
// product of the store's catalogue.
using System;
using LitJson;

namespace Prime31
{
	/// <summary>
	/// Builds a purchase from the store's purchase JSON, keeping the raw text and the signature; an
	/// absent text key gives an empty string, an absent purchaseTime gives 0 and an absent
	/// purchaseState gives Purchased, while GoogleSkuInfo only holds the four strings it is given.
	/// </summary>
	public class GooglePurchase
	{
		public enum GooglePurchaseState { Purchased = 0, Canceled = 1, Refunded = 2 }

		public string packageName;
		public string orderId;
		public string productId;
		public string developerPayload;
		public string type;
		public long purchaseTime;
		public GooglePurchaseState purchaseState;
		public string purchaseToken;
		public string signature;
		public string originalJson;

		/// <summary>The purchase described by Google's purchase data (JSON) and its signature.</summary>
		internal GooglePurchase(string originalJson, string signature, string type)
		{
			JsonData d = JsonMapper.ToObject(originalJson);
			this.originalJson = originalJson;
			this.signature = signature;
			this.type = type;
			packageName = Text(d, "packageName");
			orderId = Text(d, "orderId");
			productId = Text(d, "productId");
			developerPayload = Text(d, "developerPayload");
			purchaseToken = Text(d, "purchaseToken");
			purchaseTime = d.ContainsKey("purchaseTime") ? Convert.ToInt64(d["purchaseTime"].ToString()) : 0L;
			purchaseState = d.ContainsKey("purchaseState") ? (GooglePurchaseState)Convert.ToInt32(d["purchaseState"].ToString()) : GooglePurchaseState.Purchased;
		}

		static string Text(JsonData d, string key)
		{
			return d.ContainsKey(key) && d[key] != null ? d[key].ToString() : string.Empty;
		}

		public override string ToString()
		{
			return string.Format("<GooglePurchase> packageName: {0}, orderId: {1}, productId: {2}, developerPayload: {3}, purchaseToken: {4}, purchaseState: {5}, signature: {6}, type: {7}, json: {8}",
				packageName, orderId, productId, developerPayload, purchaseToken, purchaseState, signature, type, originalJson);
		}
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string title;
		public string price;
		public string description;

		internal GoogleSkuInfo(string productId, string title, string description, string price)
		{
			this.productId = productId;
			this.title = title;
			this.description = description;
			this.price = price;
		}

		public override string ToString()
		{
			return string.Format("<GoogleSkuInfo> productId: {0}, title: {1}, price: {2}, description: {3}", productId, title, price, description);
		}
	}
}
