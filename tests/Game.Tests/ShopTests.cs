// J25–J28: the shop opened from the HUD (coin packs bought through the store stand-in, coin buys of
// boosts, the maelstrom and the daily monsters) and the payment test screen.
using System;
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ShopTests
	{
		const string ShopBtn = "TopUI/Canvas/GameUI/uig_bottom/btn_shop";
		const string Shop = "TopUI/Canvas/windows/ShopList(Clone)";
		const string View = Shop + "/ShopListView(Clone)/";
		const string CoinTab = View + "tab/tglGroup/btn_special";
		const string SpecialTab = View + "tab/tglGroup/btn_coin";
		const string Monster1 = View + "scroll/Viewport/Content/ShopListMonsterPlate(Clone)/ShopListMonsterPlateView(Clone)/";
		const string FirstPack = View + "scroll/Viewport/Content/ShopListPlate(Clone)/ShopListPlateView(Clone)/btn_buy";
		const string Msg = "UIMessageWindow/CommonMessageWindow(Clone)/MessageWindow00(Clone)/MessageWindow00_ui(Clone)/null/";
		const string TitlePath = "Canvas/TitleMain/";

		/// <summary>MainGame with its store answers in; optionally today's three daily monsters fixed.</summary>
		static World Game(string data = null, int[] daily = null)
		{
			World w = new World(null, data);
			RerunStaticInitializers(); // SCRATCH: back to new World("MainGame", data)
			Engine.LoadSceneNow("MainGame");
			if (daily != null)
			{
				ShopManager.DayTime = DateTime.Now;
				ShopManager.MonsterData1 = daily[0];
				ShopManager.MonsterData2 = daily[1];
				ShopManager.MonsterData3 = daily[2];
			}
			w.Run("frames 10");
			return w;
		}

		static void RerunStaticInitializers() // SCRATCH: World.ResetStatics' TypeInitializer.Invoke doesn't run them again on .NET 10
		{
			foreach (Type t in typeof(MedalMng).Assembly.GetTypes())
			{
				if (t.ContainsGenericParameters || t.TypeInitializer == null || (t.Namespace != null && t.Namespace.StartsWith("UnityEngine"))) continue;
				System.Reflection.Emit.DynamicMethod m = new System.Reflection.Emit.DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
				System.Reflection.Emit.ILGenerator il = m.GetILGenerator();
				il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
				il.Emit(System.Reflection.Emit.OpCodes.Ret);
				((Action)m.CreateDelegate(typeof(Action)))();
			}
		}

		static ShopListPlateView Plate(string name)
		{
			return UnityEngine.Object.FindObjectsOfType<ShopListPlateView>().First(v => v.itemNameText.text == name);
		}

		/// <summary>The player's tap on a row's buy button (rows share one name, so found by their label).</summary>
		static void Buy(World w, string name)
		{
			Assert.True(Plate(name).buyBtn.Press(), name + " not buyable");
			w.Run("frames 10");
		}

		static int Count(string text, string part) { return text.Split('\n').Count(l => l.Contains(part)); }

		//------------------------------------------------------------ J25
		[Fact]
		public void ShopListsDailyMonstersItemsAndCoinPacksAndClosesByButtonAndBackKey()
		{
			using (World w = Game(daily: new[] { 1, 4, 5 }))
			{
				string special = w.Run("tap " + ShopBtn, "screen");
				Assert.Contains(SpecialTab + "/Text_00: \"Special\"", special);
				Assert.Contains(View + "time/Text_01: \"Next change in", special);
				Assert.Equal(3, Count(special, "ShopListMonsterPlateView(Clone)/name:"));
				Assert.Contains("name: \"Wolf\"", special);
				foreach (string item in new[] { "Maelstrom\"", "Coins x2\"", "Coins x3\"" }) Assert.Contains("name: \"" + item, special);
				Assert.Equal("200", Plate("Coins x2").priceText.text);
				Assert.Equal("500", Plate("Coins x3").priceText.text);
				Assert.Equal("500", Plate("Maelstrom").priceText.text);

				string coins = w.Run("tap " + CoinTab, "screen");
				Assert.Equal(0, Count(coins, "ShopListMonsterPlateView"));
				Assert.DoesNotContain(View + "time/", coins);
				string[][] packs = { new[] { "500", "¥120" }, new[] { "2,000", "¥480" }, new[] { "5,000", "¥1,200" }, new[] { "15,000", "¥3,600" }, new[] { "30,000", "¥6,000" } };
				Assert.Equal(5, Count(coins, "ShopListPlateView(Clone)/name:"));
				foreach (string[] p in packs) Assert.Equal(p[1], Plate(p[0] + " Coins").priceText.text);

				w.Run("back");
				Assert.Null(Engine.FindPath(Shop));
				Assert.Equal(TouchManager.Focus.GAME, TouchManager.GetFocus());
				w.Run("tap " + ShopBtn, "tap " + View + "footer/btn_back");
				Assert.Null(Engine.FindPath(Shop));
			}
		}

		//------------------------------------------------------------ J26
		[Fact]
		public void UnpaidCoinPackShowsThePaymentMessageAndGivesNoCoins()
		{
			using (World w = Game())
			{
				int coins = MedalMng.GetTotalMedalNum();
				w.Run("tap " + ShopBtn, "tap " + CoinTab, "tap " + FirstPack);
				Assert.Contains(Msg + "Text_00: \"The purchase was cancelled.\"", w.Screen());
				w.Run("tap " + Msg + "btn0");
				Assert.Equal(coins, MedalMng.GetTotalMedalNum());
				Assert.Equal(0, MedalMng.CryptMedalBuyNum.val);
				Assert.Equal(coins.ToString(), Engine.FindPath(View + "header/coin/Text_00").GetComponent<Text>().text);
				Assert.Null(Engine.FindPath(Msg));
			}
		}

		[Fact]
		public void PaidCoinPackGoesToTheBoughtPoolIntoTheCloudRecordAndTheSave()
		{
			try { Server.Admin(); } // SCRATCH: Server.Start starts a second server when one runs on 81
			catch (Exception) { Server.Start(); }
			string data;
			int free, bought;
			try
			{
				using (World w = new World(null))
				{
					RerunStaticInitializers(); // SCRATCH: back to new World("Title")
					Engine.LoadSceneNow("Title");
					w.Run("wait 1", "tap " + TitlePath + "title(Clone)/null/btn_start", "type " + TitlePath + "NameWindow(Clone)/null/inputField Shopper",
						"tap " + TitlePath + "NameWindow(Clone)/null/btn0", "wait 3");
					data = w.Data;
					free = MedalMng.CryptMedalNum.val;
					bought = MedalMng.CryptMedalBuyNum.val;
					GoogleIAB.TestPays = true;
					w.Run("tap " + ShopBtn, "tap " + CoinTab, "tap " + FirstPack, "frames 4");
					Assert.Equal(bought + 500, MedalMng.CryptMedalBuyNum.val);
					Assert.Equal(free, MedalMng.CryptMedalNum.val);
					Assert.Null(Engine.FindPath(Msg));
					Assert.Equal((free + bought + 500).ToString(), Engine.FindPath(View + "header/coin/Text_00").GetComponent<Text>().text);
					LitJson.JsonData iap = LitJson.JsonMapper.ToObject(File.ReadAllText(Path.Combine(data, "cloud", "database.json")))["users"][ServiceMng.FirebaseID()]["iap"];
					Assert.Equal(1, iap.Count);
					Assert.Equal("buddycoin.coin1", (string)iap[0]["productid"]);
					Assert.Equal(500, (int)iap[0]["item"]);
				}
			}
			finally { GoogleIAB.TestPays = false; }
			using (World w = Game(data))
			{
				Assert.Equal(bought + 500, MedalMng.CryptMedalBuyNum.val);
			}
		}

		[Fact]
		public void UnconsumedPurchaseIsRecoveredOnTheNextBuyOfThatPackAndLaterBuysAreNotRecoveries()
		{
			using (World w = Game())
			{
				try
				{
					GoogleIAB.TestPays = true;
					GoogleIAB.TestFailNextConsume = true;
					w.Run("tap " + ShopBtn, "tap " + CoinTab);
					Buy(w, "2,000 Coins");
					Assert.Contains(Msg + "Text_00: \"The purchase failed. (error 0)\"", w.Screen());
					Assert.Equal(0, MedalMng.CryptMedalBuyNum.val);
					w.Run("tap " + Msg + "btn0");

					Buy(w, "2,000 Coins");
					Assert.Contains(Msg + "Text_00: \"You bought 2,000 Coins.\"", w.Screen());
					Assert.Equal(2000, MedalMng.CryptMedalBuyNum.val);
					w.Run("tap " + Msg + "btn0");

					Buy(w, "500 Coins");
					Assert.Equal(2500, MedalMng.CryptMedalBuyNum.val);
					Assert.Null(Engine.FindPath(Msg));
				}
				finally { GoogleIAB.TestPays = false; GoogleIAB.TestFailNextConsume = false; }
			}
		}

		//------------------------------------------------------------ J27
		[Fact]
		public void CoinsBuyX2WithItsCooldownAndTheMaelstromOnlyWhenNoneIsHeld()
		{
			using (World w = Game())
			{
				MedalMng.AddBuyMedal(1000);
				int coins = MedalMng.GetTotalMedalNum();
				w.Run("tap " + ShopBtn);
				Buy(w, "Coins x2");
				Assert.Equal(coins - 200, MedalMng.GetTotalMedalNum());
				Assert.Equal(2, GimmickMng.GetCoinTwice());
				Assert.Contains(Plate("Coins x2").priceText.text, new[] { "4:00", "3:59" });
				Assert.False(Plate("Coins x2").buyBtn.interactable);
				Assert.True(Plate("Coins x3").buyBtn.interactable);

				Buy(w, "Maelstrom");
				Assert.Equal(coins - 700, MedalMng.GetTotalMedalNum());
				Assert.True(GimmickMng.IsMaelStromHave());
				Assert.NotNull(Engine.FindPath("TopUI/Canvas/GameUI/uig_bottom/btn_maelstrom"));
				Assert.True(MedalMng.GetTotalMedalNum() >= 500);
				Assert.False(Plate("Maelstrom").buyBtn.interactable);
			}
		}

		[Fact]
		public void DailyMonsterIsBoughtWithItsPopupThenSoldOutUntilTheNextDay()
		{
			using (World w = Game(daily: new[] { 4, 5, 6 }))
			{
				MedalMng.AddBuyMedal(5000);
				int coins = MedalMng.GetTotalMedalNum();
				Assert.False(MonsterStatus.IsGetMonster(new CryptInt(4)));
				w.Run("tap " + ShopBtn, "tap " + Monster1 + "btn_buy");
				Assert.Equal(coins - 2000, MedalMng.GetTotalMedalNum());
				Assert.True(MonsterStatus.IsGetMonster(new CryptInt(4)));
				string popup = w.Screen();
				Assert.Contains("MonsterAcquisition", popup);
				Assert.Contains(Monster1 + "btn_buy/Text_00: \"SOLD OUT\"", popup);
				Assert.Contains(Monster1 + "btn_buy: [button, disabled]", popup);

				ShopManager.Monster1 = DateTime.Now.AddDays(-1);
				w.Run("frames 1");
				Assert.Equal("2000", Engine.FindPath(Monster1 + "btn_buy/Text_00").GetComponent<Text>().text);
			}
		}

		//------------------------------------------------------------ J28
		[Fact]
		public void PaymentTestScreenListsProductsBuysRestoresAndShowsTheLog()
		{
			const string Log = "Canvas/log/Text", Menu = "Canvas/menu/", Item = "Canvas/list/Content/PaymentDebugBtn(Clone)/btn";
			using (World w = new World(null))
			{
				RerunStaticInitializers(); // SCRATCH
				w.Run("scene PaymentDebug", "tap " + Menu + "btn_product");
				Assert.Equal(4, Count(w.Screen(), Item + ": [button]"));
				Assert.Contains("product : com.dalvador.paymenttest.item4", Engine.FindPath(Log).GetComponent<Text>().text);

				w.Run("tap " + Item, "frames 4");
				Assert.Contains("purchaseFailedEvent", Engine.FindPath(Log).GetComponent<Text>().text);
				w.Run("tap " + Menu + "btn_restore");
				Assert.Contains("Restore start...", Engine.FindPath(Log).GetComponent<Text>().text);

				// The debug list (17 entries of one id) still gives a button per entry of the screen's 4-entry list.
				w.Run("tap " + Menu + "btn_debugmode");
				Assert.Equal(4, Count(w.Screen(), Item + ": [button]"));
				Assert.DoesNotContain(Engine.Errors, e => e.StackTrace != null && e.StackTrace.Contains("PaymentDebugUI"));
			}
		}

		//------------------------------------------------------------ rules the jobs rest on
		[Fact]
		public void DayChecksCompareTheWholeDate()
		{
			DateTime lastMonth = DateTime.Now.AddMonths(-1);
			using (World w = Game(daily: new[] { 4, 5, 6 }))
			{
				ShopManager.DayTime = lastMonth;
				ShopManager.Monster1 = lastMonth;
				w.Run("tap " + ShopBtn);
				Assert.Equal(DateTime.Now.Date, ShopManager.DayTime.Date);
				Assert.NotEqual("SOLD OUT", Engine.FindPath(Monster1 + "btn_buy/Text_00").GetComponent<Text>().text);
			}
		}

		[Fact]
		public void DailyMonstersStayAfterARestartOnTheSameDay()
		{
			string data;
			string[] names;
			using (World w = Game())
			{
				data = w.Data;
				w.Run("tap " + ShopBtn);
				names = UnityEngine.Object.FindObjectsOfType<ShopListMonsterPlateView>().Select(v => v.nameText.text).ToArray();
				Assert.Equal(3, names.Length);
				LocalFileMng.Save();
			}
			using (World w = Game(data))
			{
				w.Run("tap " + ShopBtn);
				Assert.Equal(names, UnityEngine.Object.FindObjectsOfType<ShopListMonsterPlateView>().Select(v => v.nameText.text).ToArray());
			}
		}

		[Fact]
		public void DailyMonsterTooDearWhenTheShopOpenedIsBuyableOnceTheCoinsSuffice()
		{
			using (World w = Game(daily: new[] { 4, 5, 6 }))
			{
				w.Run("tap " + ShopBtn);
				Assert.Contains(Monster1 + "btn_buy: [button, disabled]", w.Screen());
				MedalMng.AddBuyMedal(5000);
				int coins = MedalMng.GetTotalMedalNum();
				w.Run("frames 1", "tap " + Monster1 + "btn_buy");
				Assert.Equal(coins - 2000, MedalMng.GetTotalMedalNum());
				Assert.Equal("SOLD OUT", Engine.FindPath(Monster1 + "btn_buy/Text_00").GetComponent<Text>().text);
			}
		}
	}
}
