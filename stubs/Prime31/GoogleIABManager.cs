// Stand-in for Prime31's Google Play billing plugin (Prime31.GoogleIABManager): the static events
// through which the store answers. As with the real plugin, whose answers come back from the store
// later on the main thread, every answer is raised on the next engine frame: GoogleIAB queues it,
// and a GoogleIABManager component on a hidden object kept across scenes raises the answers queued
// before that frame in its Update. (The game needs this: PaymentManager calls init in Awake but
// attaches its handlers in OnEnable, and AndroidPayment sets its state right after it asks.)
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class GoogleIABManager : MonoBehaviour
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		static GoogleIABManager s_Instance;
		readonly List<Action> m_Answers = new List<Action>();

		// The answers wait on the component: when the engine is reset (a test's fresh start) the
		// component goes and its unsent answers with it.
		static void Queue(Action answer)
		{
			if (!s_Instance)
			{
				GameObject go = new GameObject("GoogleIABManager");
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<GoogleIABManager>();
			}
			s_Instance.m_Answers.Add(answer);
		}

		void Update()
		{
			if (m_Answers.Count == 0) return;
			// Answers queued while these run (a handler asking again) wait for the next frame.
			Action[] now = m_Answers.ToArray();
			m_Answers.Clear();
			foreach (Action a in now) a();
		}

		internal static void BillingNotSupported(string error) { Queue(() => { if (billingNotSupportedEvent != null) billingNotSupportedEvent(error); }); }
		internal static void BillingSupported() { Queue(() => { if (billingSupportedEvent != null) billingSupportedEvent(); }); }
		internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			Queue(() => { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); });
		}
		internal static void QueryInventoryFailed(string error) { Queue(() => { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error); }); }
		internal static void PurchaseSucceeded(GooglePurchase p) { Queue(() => { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }); }
		internal static void PurchaseFailed(string error, int response) { Queue(() => { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }); }
		internal static void ConsumeSucceeded(GooglePurchase p) { Queue(() => { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }); }
		internal static void ConsumeFailed(string error) { Queue(() => { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }); }
	}
}
