// Stand-in for Prime31's Google Play billing plugin (Prime31.GoogleIAB) and the store behind it.
// The store holds a catalogue of the game's products (ids, titles, descriptions, prices in yen)
// and its own record of purchases not yet consumed, kept in Engine.DataFolder/store/purchases.json
// (so a purchase left unconsumed is still owned on the next run, as on the real store). Nobody pays
// here: a purchase is answered unpaid (purchaseFailedEvent, response 1 "user cancelled") unless a
// test's own call set GoogleIAB.TestPays. Every answer comes through GoogleIABManager's events on
// the next engine frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;

namespace Prime31
{
	public static class GoogleIAB
	{
		// Google Play's billing response codes that the answers carry.
		const int UserCanceled = 1, BillingUnavailable = 3, ItemUnavailable = 4, ItemAlreadyOwned = 7;
		const string PackageName = "buddycoin.standin";

		/// <summary>TEST ONLY: when true, the store takes payment for the purchases asked for (they
		/// succeed); when false (the default), every purchase is answered unpaid.</summary>
		public static bool TestPays;

		/// <summary>TEST ONLY: when true, the next consumeProduct answers consumePurchaseFailedEvent
		/// and leaves the purchase owned and unconsumed (then the switch turns itself off), so that
		/// the game's recovery of a pending purchase can be tried.</summary>
		public static bool TestFailNextConsume;

		sealed class Product
		{
			public readonly string Id, Title, Description, Price;
			public Product(string id, string title, string description, string price) { Id = id; Title = title; Description = description; Price = price; }
		}

		static readonly Product[] s_Catalogue =
		{
			new Product("buddycoin.coin1", "500 Coins", "A pack of 500 coins.", "¥120"),
			new Product("buddycoin.coin2", "2,000 Coins", "A pack of 2,000 coins.", "¥480"),
			new Product("buddycoin.coin3", "5,000 Coins", "A pack of 5,000 coins.", "¥1,200"),
			new Product("buddycoin.coin4", "15,000 Coins", "A pack of 15,000 coins.", "¥3,600"),
			new Product("buddycoin.coin5", "30,000 Coins", "A pack of 30,000 coins.", "¥6,000"),
			new Product("buddycoin.gacha", "Summon Ticket", "One summon of a monster.", "¥300"),
			// The payment test screen's products (PaymentDebugUI).
			new Product("com.dalvador.paymenttest.item1", "Test Item 1", "Payment test item 1.", "¥100"),
			new Product("com.dalvador.paymenttest.item2", "Test Item 2", "Payment test item 2.", "¥100"),
			new Product("com.dalvador.paymenttest.item3", "Test Item 3", "Payment test item 3.", "¥100"),
			new Product("com.dalvador.paymenttest.item4", "Test Item 4", "Payment test item 4.", "¥100"),
		};

		static readonly object s_Lock = new object();
		static bool s_SetUp;
		static string s_Key;

		static Product Find(string id)
		{
			foreach (Product p in s_Catalogue) if (p.Id == id) return p;
			return null;
		}

		/// <summary>Sets billing up with the app's public key; answers billingSupportedEvent.</summary>
		public static void init(string publicKey)
		{
			if (string.IsNullOrEmpty(publicKey))
			{
				s_SetUp = false;
				GoogleIABManager.BillingNotSupported("billing not set up: the app's public key is missing");
				return;
			}
			s_Key = publicKey;
			s_SetUp = true;
			GoogleIABManager.BillingSupported();
		}

		/// <summary>Answers the catalogue entries of the ids asked for (unknown ids are left out)
		/// and every purchase owned and not consumed.</summary>
		public static void queryInventory(string[] skus)
		{
			if (!s_SetUp) { GoogleIABManager.QueryInventoryFailed("billing not set up: call init first"); return; }
			List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
			if (skus != null)
				foreach (string id in skus)
				{
					Product p = Find(id);
					if (p != null && !infos.Exists(i => i.productId == id)) infos.Add(new GoogleSkuInfo(p.Id, p.Title, p.Description, p.Price));
				}
			List<GooglePurchase> owned = new List<GooglePurchase>();
			foreach (Record r in Purchases.Load()) owned.Add(r.ToPurchase());
			GoogleIABManager.QueryInventorySucceeded(owned, infos);
		}

		/// <summary>Buys a product: unpaid unless TestPays; a paid purchase is owned until consumed.</summary>
		public static void purchaseProduct(string sku)
		{
			if (!s_SetUp) { GoogleIABManager.PurchaseFailed("billing not set up: call init first", BillingUnavailable); return; }
			Product p = Find(sku);
			if (p == null) { GoogleIABManager.PurchaseFailed("item unavailable: " + sku, ItemUnavailable); return; }
			lock (s_Lock)
			{
				List<Record> owned = Purchases.Load();
				if (owned.Exists(r => r.ProductId == sku)) { GoogleIABManager.PurchaseFailed("item already owned: " + sku, ItemAlreadyOwned); return; }
				if (!TestPays)
				{
					Debug.Log("GoogleIAB: purchase of " + sku + " not paid (user cancelled, payment declined)");
					GoogleIABManager.PurchaseFailed("user cancelled: payment declined, nothing was paid for " + sku, UserCanceled);
					return;
				}
				Record rec = Record.New(sku, s_Key);
				owned.Add(rec);
				Purchases.Save(owned);
				Debug.Log("GoogleIAB: purchase of " + sku + " paid " + p.Price + ", order " + rec.OrderId);
				GoogleIABManager.PurchaseSucceeded(rec.ToPurchase());
			}
		}

		/// <summary>Consumes an owned purchase (it is then no longer owned and may be bought again).</summary>
		public static void consumeProduct(string sku)
		{
			lock (s_Lock)
			{
				List<Record> owned = Purchases.Load();
				Record rec = owned.Find(r => r.ProductId == sku);
				if (!s_SetUp) { GoogleIABManager.ConsumeFailed("billing not set up: call init first"); return; }
				if (rec == null) { GoogleIABManager.ConsumeFailed("item not owned: " + sku); return; }
				if (TestFailNextConsume)
				{
					TestFailNextConsume = false;
					Debug.Log("GoogleIAB: consume of " + sku + " failed (test switch); the purchase stays owned");
					GoogleIABManager.ConsumeFailed("consume failed: the store could not be reached (" + sku + ")");
					return;
				}
				owned.Remove(rec);
				Purchases.Save(owned);
				Debug.Log("GoogleIAB: consumed " + sku + ", order " + rec.OrderId);
				GoogleIABManager.ConsumeSucceeded(rec.ToPurchase());
			}
		}

		//------------------------------------------------------------ the store's record
		sealed class Record
		{
			public string OriginalJson, Signature;
			public string ProductId, OrderId;

			public static Record New(string sku, string key)
			{
				string token = RandomText(48);
				StringBuilder sb = new StringBuilder();
				JsonWriter w = new JsonWriter(sb);
				w.WriteObjectStart();
				string order = "GPA." + RandomDigits(4) + "-" + RandomDigits(4) + "-" + RandomDigits(4) + "-" + RandomDigits(5);
				w.WritePropertyName("orderId"); w.Write(order);
				w.WritePropertyName("packageName"); w.Write(PackageName);
				w.WritePropertyName("productId"); w.Write(sku);
				w.WritePropertyName("purchaseTime"); w.Write(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
				w.WritePropertyName("purchaseState"); w.Write((int)GooglePurchase.GooglePurchaseState.Purchased);
				w.WritePropertyName("developerPayload"); w.Write("");
				w.WritePropertyName("purchaseToken"); w.Write(token);
				w.WriteObjectEnd();
				string json = sb.ToString();
				// The store signs the purchase data; here an HMAC with the app's key stands in for
				// Google's signature.
				string sig;
				using (HMACSHA256 h = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? ""))) sig = Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(json)));
				return new Record { OriginalJson = json, Signature = sig, ProductId = sku, OrderId = order };
			}

			public GooglePurchase ToPurchase() { return new GooglePurchase(OriginalJson, Signature, "inapp"); }
		}

		static string RandomDigits(int n)
		{
			byte[] b = new byte[n];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(b);
			StringBuilder sb = new StringBuilder();
			foreach (byte x in b) sb.Append((char)('0' + x % 10));
			return sb.ToString();
		}
		static string RandomText(int n)
		{
			const string chars = "abcdefghijklmnopqrstuvwxyz";
			byte[] b = new byte[n];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(b);
			StringBuilder sb = new StringBuilder();
			foreach (byte x in b) sb.Append(chars[x % chars.Length]);
			return sb.ToString();
		}

		// The owned purchases, read from and written to the store's file in the current data folder.
		static class Purchases
		{
			static string FilePath
			{
				get
				{
					string dir = Path.Combine(Engine.DataFolder, "store");
					Directory.CreateDirectory(dir);
					return Path.Combine(dir, "purchases.json");
				}
			}

			public static List<Record> Load()
			{
				List<Record> list = new List<Record>();
				string file = FilePath;
				if (!File.Exists(file)) return list;
				JsonData d = JsonMapper.ToObject(File.ReadAllText(file));
				if (!d.IsArray) return list;
				for (int i = 0; i < d.Count; i++)
				{
					JsonData e = d[i];
					string json = (string)e["originalJson"];
					JsonData p = JsonMapper.ToObject(json);
					list.Add(new Record { OriginalJson = json, Signature = (string)e["signature"], ProductId = (string)p["productId"], OrderId = (string)p["orderId"] });
				}
				return list;
			}

			public static void Save(List<Record> list)
			{
				JsonWriter w = new JsonWriter { PrettyPrint = true };
				w.WriteArrayStart();
				foreach (Record r in list)
				{
					w.WriteObjectStart();
					w.WritePropertyName("originalJson"); w.Write(r.OriginalJson);
					w.WritePropertyName("signature"); w.Write(r.Signature);
					w.WriteObjectEnd();
				}
				w.WriteArrayEnd();
				string file = FilePath, tmp = file + ".tmp";
				File.WriteAllText(tmp, w.ToString());
				if (File.Exists(file)) File.Replace(tmp, file, null); else File.Move(tmp, file);
			}
		}
	}
}
