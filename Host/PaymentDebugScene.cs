// Scene "PaymentDebug": the payment test screen (PaymentDebugUI), a debug scene that no script
// loads (the start's "scene PaymentDebug" reaches it). Its buttons are bound in the inspector to
// PaymentDebugUI's methods; each product button (PaymentDebugBtn) buys its product; the debug
// menu (PaymentDebugMode) sets the payment debug switches.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class PaymentDebugScene
	{
		public static void Build()
		{
			Common.Managers();
			MainGameShop.Payment();

			GameObject canvas = Make.Canvas("Canvas");
			PaymentDebugUI ui = canvas.At("PaymentDebugUI").Add<PaymentDebugUI>();
			ui.TextField = canvas.At("log/Text");
			ui.TextField.Text();
			ui.ItemParent = canvas.At("list/Content");
			ui.btnprefab = ProductButton();
			ui.DebugModeUIPrefab = DebugMenu();

			string[][] menu =
			{
				new[] { "btn_product", "Product List", "Product" },
				new[] { "btn_restore", "Restore", "Restore" },
				new[] { "btn_debugmode", "Debug List", "DebugMode" },
				new[] { "btn_deletebackup", "Delete Backup", "DeleteBackUp" },
				new[] { "btn_finish", "Transaction Finish", "TransactionFinish" },
				new[] { "btn_transactions", "Transactions", "GetTransactionList" },
				new[] { "btn_debugmenu", "Debug Menu", "JumpDebugMode" },
			};
			foreach (string[] m in menu) canvas.At("menu/" + m[0]).Button(m[1]).onClick.AddPersistentListener(ui, m[2]);
		}

		/// <summary>A product's button: the script sits on the row, the button calls its BtnOn.</summary>
		static GameObject ProductButton()
		{
			return Make.Prefab("PaymentDebugBtn", p =>
			{
				PaymentDebugBtn b = p.Add<PaymentDebugBtn>();
				p.At("btn").Button("", "Text").onClick.AddPersistentListener(b, "BtnOn");
				b.m_BtnText = p.At("btn/Text");
			});
		}

		/// <summary>The debug menu (found by name by PaymentDebugMode.Start).</summary>
		static GameObject DebugMenu()
		{
			return Make.Prefab("PaymentDebugMode", p =>
			{
				p.Add<Canvas>();
				PaymentDebugMode m = p.Add<PaymentDebugMode>();
				p.At("AllDebugBtn").Button("").onClick.AddPersistentListener(m, "AllDebugBtn");
				p.At("AllDebugText").Text("Debug mode off: purchases go to the store.");
				p.At("StartDebugFlgBtn").Button("").onClick.AddPersistentListener(m, "StartDebugBtn");
				Dropdown(p, "StartDebugDropdown", typeof(PaymentInterface.StartResult)).onValueChanged.AddPersistentListener(m, "StartValueChanged");
				p.At("ResultDebugFlgBtn").Button("").onClick.AddPersistentListener(m, "ResultDebugBtn");
				Dropdown(p, "ResultDebugDropdown", typeof(PaymentInterface.PaymentResult)).onValueChanged.AddPersistentListener(m, "ResultValueChanged");
				p.At("PostDebugBtn").Button("").onClick.AddPersistentListener(m, "PostDebugBtn");
				Dropdown(p, "PostDebugDropdown", null).onValueChanged.AddPersistentListener(m, "PostValueChanged");
				p.At("RecieptDebugDeleteToggle").Toggle().onValueChanged.AddPersistentListener(m, "RecieptDeleteValueChanged");
				p.At("AllRecieptDeleteBtn").Button("Delete Receipts").onClick.AddPersistentListener(m, "AllRecieptDeleteDebugBtn");
				p.At("btn_reflesh").Button("Reflesh Transactions").onClick.AddPersistentListener(m, "AllRefleshTransactionDebugBtn");
				p.At("btn_close").Button("Close").onClick.AddPersistentListener(m, "DebugModeEnd");
			});
		}

		/// <summary>A dropdown listing an enum's values from 1 on (the codes are stored 1-based); none for the post codes, which the script fills.</summary>
		static Dropdown Dropdown(GameObject p, string name, System.Type codes)
		{
			Dropdown d = p.At(name).Add<Dropdown>();
			d.captionText = p.At(name + "/Label").Text();
			if (codes != null)
			{
				string[] names = System.Enum.GetNames(codes);
				for (int i = 1; i < names.Length; i++) d.options.Add(new Dropdown.OptionData(names[i]));
			}
			return d;
		}
	}
}
