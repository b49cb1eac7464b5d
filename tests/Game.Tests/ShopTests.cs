// J25–J28: the shop opened from the HUD (coin packs bought through the store stand-in, coin buys of
// boosts, the maelstrom and the daily monsters) and the payment test screen.
using System;
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	/// <summary>
	/// Each test builds its own World, drives it through World.Run's text commands (tap, frames,
	/// screen, back) and checks both the screen dump and the static game managers. The GoogleIAB
	/// test flags are static and outlive a World, so every test that sets them clears them again in
	/// a finally block.
	/// </summary>
	public class ShopTests
	{
		/// <summary>
		/// These are hierarchy paths as the screen dump prints them. View ends in a slash, so tab
		/// names, row paths and child names can be appended to it directly.
		/// </summary>
		const string ShopBtn = Hud + "uig_bottom/btn_shop";
		const string Shop = "TopUI/Canvas/windows/ShopList(Clone)";
		const string View = Shop + "/ShopListView(Clone)/";
		const string CoinTab = View + "tab/tglGroup/btn_coin";
		const string SpecialTab = View + "tab/tglGroup/btn_special";

		/// <summary>Row n (from 1) of the list: an item or coin pack, or a daily monster.</summary>
		static string Row(int n) { return View + "scroll/Viewport/Content/ShopListPlate(Clone)[" + n + "]/ShopListPlateView(Clone)/"; }
		/// <summary>
		/// Daily monsters use their own plate type, so their index counts separately from Row's.
		/// Monster(1) is the first monster plate even when item rows come before it.
		/// </summary>
		static string Monster(int n) { return View + "scroll/Viewport/Content/ShopListMonsterPlate(Clone)[" + n + "]/ShopListMonsterPlateView(Clone)/"; }

		/// <summary>MainGame with its store answers in; optionally today's three daily monsters fixed.</summary>
		static World Game(string data = null, int[] daily = null)
		{
			// A null data argument gives the World no earlier save directory. Passing the Data of
			// an earlier World restarts on that World's files.
			World w = new World("MainGame", data);
			if (daily != null)
			{
				// DayTime is set to now before the three ids. The shop redraws when DayTime falls
				// on another date (see DayChecksCompareTheWholeDate), so this keeps the fixed ids.
				// The daily array must hold at least three ids, and only indexes 0 to 2 are read.
				ShopManager.DayTime = DateTime.Now;
				ShopManager.MonsterData1 = daily[0];
				ShopManager.MonsterData2 = daily[1];
				ShopManager.MonsterData3 = daily[2];
			}
			// Ten frames let the scene finish starting before any test taps into it.
			w.Run("frames 10");
			return w;
		}

		/// <summary>The player's tap on row n's buy button, the store's answer in.</summary>
		static string Buy(World w, int n) { return w.Run("tap " + Row(n) + "btn_buy", "frames 4"); }

		/// <summary>
		/// Counts the dump's lines that contain part. For example, three monster plates give three
		/// "ShopListMonsterPlateView(Clone)/name:" lines, so the count is 3.
		/// </summary>
		static int Count(string text, string part) { return text.Split('\n').Count(l => l.Contains(part)); }

		//------------------------------------------------------------ J25
		[Fact]
		public void ShopListsDailyMonstersItemsAndCoinPacksAndClosesByButtonAndBackKey()
		{
			// The shop opens on the special tab, which shows the three daily monsters with a
			// change timer and then the item rows.
			using (World w = Game(daily: new[] { 1, 4, 5 }))
			{
				string special = w.Run("tap " + ShopBtn, "screen");
				Assert.Contains(SpecialTab + "/Text_00: \"Special\"", special);
				Assert.Contains(View + "time/Text_01: \"Next change in", special);
				Assert.Equal(3, Count(special, "ShopListMonsterPlateView(Clone)/name:"));
				Assert.Contains("name: \"Wolf\"", special);
				// Each pair holds a row's name and the label on its buy button, checked for rows 1
				// to 3 in order.
				string[][] items = { new[] { "Maelstrom", "500" }, new[] { "Coins x2", "200" }, new[] { "Coins x3", "500" } };
				for (int i = 0; i < items.Length; i++)
				{
					Assert.Contains(Row(i + 1) + "name: \"" + items[i][0] + "\"", special);
					Assert.Contains(Row(i + 1) + "btn_buy/Text_00: \"" + items[i][1] + "\"", special);
				}

				// Switching to the coin tab replaces the list: no monster plates and no timer
				// remain, only five coin packs priced in yen.
				string coins = w.Run("tap " + CoinTab, "screen");
				Assert.Equal(0, Count(coins, "ShopListMonsterPlateView"));
				Assert.DoesNotContain(View + "time/", coins);
				string[][] packs = { new[] { "500", "¥120" }, new[] { "2,000", "¥480" }, new[] { "5,000", "¥1,200" }, new[] { "15,000", "¥3,600" }, new[] { "30,000", "¥6,000" } };
				Assert.Equal(5, Count(coins, "ShopListPlateView(Clone)/name:"));
				for (int i = 0; i < packs.Length; i++)
				{
					Assert.Contains(Row(i + 1) + "name: \"" + packs[i][0] + " Coins\"", coins);
					Assert.Contains(Row(i + 1) + "btn_buy/Text_00: \"" + packs[i][1] + "\"", coins);
				}

				// The back key closes the shop and gives touch focus back to the game. The
				// footer's back button is then checked to close it the same way.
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
				// GoogleIAB.TestPays is false here, so the store answers the buy as cancelled.
				int coins = MedalMng.GetTotalMedalNum();
				w.Run("tap " + ShopBtn, "tap " + CoinTab, "tap " + Row(1) + "btn_buy");
				Assert.Equal("The purchase was cancelled.", w.Shown(Msg + "Text_00"));
				w.Run("tap " + Msg + "btn0");
				// A cancelled buy leaves the total, the bought pool (still 0) and the header's
				// coin label all unchanged.
				Assert.Equal(coins, MedalMng.GetTotalMedalNum());
				Assert.Equal(0, MedalMng.CryptMedalBuyNum.val);
				Assert.Equal(coins.ToString(), w.Shown(View + "header/coin/Text_00"));
				Assert.Null(Engine.FindPath(Msg));
			}
		}

		[Fact]
		public void PaidCoinPackGoesToTheBoughtPoolIntoTheCloudRecordAndTheSave()
		{
			string data;
			int free, bought;
			// TestPays is reset in finally, so a failed assertion cannot leave later tests with a
			// paying store.
			try
			{
				// FromTitle registers an account, which the cloud record below needs for its
				// FirebaseID key.
				using (World w = FromTitle("Shopper"))
				{
					data = w.Data;
					free = MedalMng.CryptMedalNum.val;
					bought = MedalMng.CryptMedalBuyNum.val;
					GoogleIAB.TestPays = true;
					w.Run("tap " + ShopBtn, "tap " + CoinTab, "tap " + Row(1) + "btn_buy", "frames 4");
					// A paid pack adds only to CryptMedalBuyNum, and the free pool stays as it
					// was. The header shows the sum: with free 100 and bought 0, it reads "600".
					Assert.Equal(bought + 500, MedalMng.CryptMedalBuyNum.val);
					Assert.Equal(free, MedalMng.CryptMedalNum.val);
					Assert.Null(Engine.FindPath(Msg));
					Assert.Equal((free + bought + 500).ToString(), w.Shown(View + "header/coin/Text_00"));
					// The cloud record is read from cloud/database.json under the data directory.
					// Its users are keyed by FirebaseID, and the purchase should appear as exactly
					// one iap entry for 500 coins.
					LitJson.JsonData iap = LitJson.JsonMapper.ToObject(File.ReadAllText(Path.Combine(data, "cloud", "database.json")))["users"][ServiceMng.FirebaseID()]["iap"];
					Assert.Equal(1, iap.Count);
					Assert.Equal("buddycoin.coin1", (string)iap[0]["productid"]);
					Assert.Equal(500, (int)iap[0]["item"]);
				}
			}
			finally { GoogleIAB.TestPays = false; }
			// A new World on the same data reads the save back, so the bought pool must still hold
			// the extra 500.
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
					// TestFailNextConsume makes the next paid purchase fail after it is paid. It
					// shows an error and gives no coins, and the purchase stays on record.
					GoogleIAB.TestFailNextConsume = true;
					w.Run("tap " + ShopBtn, "tap " + CoinTab);
					Buy(w, 2);	// 2,000 coins
					Assert.Equal("The purchase failed. (error 0)", w.Shown(Msg + "Text_00"));
					Assert.Equal(0, MedalMng.CryptMedalBuyNum.val);
					w.Run("tap " + Msg + "btn0");

					// The second buy of the same pack recovers that purchase. It gives the 2,000
					// coins and shows a bought message.
					Buy(w, 2);
					Assert.Equal("You bought 2,000 Coins.", w.Shown(Msg + "Text_00"));
					Assert.Equal(2000, MedalMng.CryptMedalBuyNum.val);
					w.Run("tap " + Msg + "btn0");

					// A later buy of another pack is a normal buy: it adds 500 (2000 + 500 = 2500)
					// and opens no message.
					Buy(w, 1);	// 500 coins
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
				// The 1,000 bought coins make sure there is enough for both the 200 boost and the
				// 500 maelstrom.
				MedalMng.AddBuyMedal(1000);
				int coins = MedalMng.GetTotalMedalNum();
				w.Run("tap " + ShopBtn);
				Buy(w, 2);	// Coins x2
				Assert.Equal(coins - 200, MedalMng.GetTotalMedalNum());
				Assert.Equal(2, GimmickMng.GetCoinTwice());
				// While the boost runs, its button label shows the cooldown left. The label reads
				// "4:00", or "3:59" once a second has passed.
				Assert.Contains(w.Shown(Row(2) + "btn_buy/Text_00"), new[] { "4:00", "3:59" });
				Assert.Equal("[button, disabled]", w.Shown(Row(2) + "btn_buy"));
				// Coins x3 stays buyable while Coins x2 is running.
				Assert.Equal("[button]", w.Shown(Row(3) + "btn_buy"));

				Assert.Contains("item_buy (item_id=2)", Buy(w, 1));	// Maelstrom, logged as IapMng does
				// After both buys the total is down 200 + 500 = 700.
				Assert.Equal(coins - 700, MedalMng.GetTotalMedalNum());
				Assert.True(GimmickMng.IsMaelStromHave());
				Assert.NotNull(Engine.FindPath(Hud + "uig_bottom/btn_maelstrom"));
				// Coins still cover the 500 price, so the disabled maelstrom button comes from
				// holding one, not from its cost.
				Assert.True(MedalMng.GetTotalMedalNum() >= 500);
				Assert.Equal("[button, disabled]", w.Shown(Row(1) + "btn_buy"));
			}
		}

		[Fact]
		public void DailyMonsterIsBoughtWithItsPopupThenSoldOutUntilTheNextDay()
		{
			using (World w = Game(daily: new[] { 4, 5, 6 }))
			{
				MedalMng.AddBuyMedal(5000);
				int coins = MedalMng.GetTotalMedalNum();
				// Monster 4 must not be owned beforehand, so the purchase itself is what makes
				// IsGetMonster true.
				Assert.False(MonsterStatus.IsGetMonster(new CryptInt(4)));
				w.Run("tap " + ShopBtn, "tap " + Monster(1) + "btn_buy");
				Assert.Equal(coins - 2000, MedalMng.GetTotalMedalNum());
				Assert.True(MonsterStatus.IsGetMonster(new CryptInt(4)));
				string popup = w.Screen();
				// The acquisition popup and the sold-out button appear in the same dump right
				// after the buy.
				Assert.Contains("MonsterAcquisition", popup);
				Assert.Contains(Monster(1) + "btn_buy/Text_00: \"SOLD OUT\"", popup);
				Assert.Contains(Monster(1) + "btn_buy: [button, disabled]", popup);

				// Monster1 holds the buy date for slot 1. Moving it back a day and stepping one
				// frame turns the label back to the price.
				ShopManager.Monster1 = DateTime.Now.AddDays(-1);
				w.Run("frames 1");
				Assert.Equal("2000", w.Shown(Monster(1) + "btn_buy/Text_00"));
			}
		}

		//------------------------------------------------------------ J28
		[Fact]
		public void PaymentTestScreenListsProductsBuysRestoresAndShowsTheLog()
		{
			// Item ends at the index bracket, so each use appends a number and "]".
			const string Log = "Canvas/log/Text", Menu = "Canvas/menu/", Item = "Canvas/list/Content/PaymentDebugBtn(Clone)[";
			using (World w = new World())
			{
				string screen = w.Run("scene PaymentDebug", "tap " + Menu + "btn_product", "screen");
				for (int i = 1; i <= 4; i++) Assert.Contains(Item + i + "]/btn/Text: \"Test Item " + i + "\"", screen);
				// The product list holds exactly four entries, and buying one with TestPays off is
				// logged as a failure in which nothing was paid.
				Assert.DoesNotContain(Item + "5]", screen);
				Assert.Contains("product : com.dalvador.paymenttest.item4", w.Shown(Log));

				w.Run("tap " + Item + "2]/btn", "frames 4");
				Assert.Contains("purchaseFailedEvent", w.Shown(Log));
				Assert.Contains("nothing was paid for com.dalvador.paymenttest.item2", w.Shown(Log));
				// Restore only starts here; the test checks just the start line in the log.
				w.Run("tap " + Menu + "btn_restore");
				Assert.Contains("Restore start...", w.Shown(Log));

				// The debug list (17 entries of one id) still gives a button per entry of the screen's 4-entry list.
				screen = w.Run("tap " + Menu + "btn_debugmode", "screen");
				// Exactly four buttons are shown, and no engine error may have a stack trace
				// through PaymentDebugUI.
				Assert.Contains(Item + "4]/btn: [button]", screen);
				Assert.DoesNotContain(Item + "5]", screen);
				Assert.DoesNotContain(Engine.Errors, e => e.StackTrace != null && e.StackTrace.Contains("PaymentDebugUI"));
			}
		}

		//------------------------------------------------------------ rules the jobs rest on
		[Fact]
		public void DayChecksCompareTheWholeDate()
		{
			// A date one month back can share its day of the month with today. This case passes
			// only if the shop compares the whole date.
			DateTime lastMonth = DateTime.Now.AddMonths(-1);
			using (World w = Game(daily: new[] { 4, 5, 6 }))
			{
				ShopManager.DayTime = lastMonth;
				ShopManager.Monster1 = lastMonth;
				w.Run("tap " + ShopBtn);
				// Opening the shop redraws for today, stamps DayTime with today's date, and frees
				// slot 1 from sold out.
				Assert.Equal(DateTime.Now.Date, ShopManager.DayTime.Date);
				Assert.NotEqual("SOLD OUT", w.Shown(Monster(1) + "btn_buy/Text_00"));
			}
		}

		[Fact]
		public void ANewDaysDrawEndsWhenEveryMonsterIsAtItsMaxLevel()
		{
			using (World w = Game())
			{
				// Every monster of rarities 0 to 4 is replaced with a single entry at its table's
				// max level, so no draw candidate can level up.
				for (int rarity = 0; rarity < 5; rarity++)
					foreach (int id in MonsterTbl.Instance.GetRarityList(rarity))
					{
						MonsterStatus.GetMonsterList().RemoveAll(m => m.MonsterID.val == id);
						MonsterStatus.AddMonsterList(new CryptInt(id), new CryptInt(MonsterTbl.Instance.GetData(id).MaxLV), false);
					}
				// A DayTime of yesterday makes CreateMonster start a new day's draw.
				ShopManager.DayTime = DateTime.Now.AddDays(-1);
				// Run aside, so a draw that never ends fails the test instead of hanging it.
				Assert.True(System.Threading.Tasks.Task.Run(() => ShopManager.Instance().CreateMonster()).Wait(TimeSpan.FromSeconds(10)));
				// The draw finishing within the wait is not enough: it must also stamp today's
				// date.
				Assert.Equal(DateTime.Now.Date, ShopManager.DayTime.Date);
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
				// The first World draws the day's monsters. Their three names are read and
				// LocalFileMng.Save writes them before the World closes.
				names = new[] { 1, 2, 3 }.Select(i => w.Shown(Monster(i) + "name")).ToArray();
				Assert.All(names, Assert.NotNull);
				LocalFileMng.Save();
			}
			using (World w = Game(data))
			{
				w.Run("tap " + ShopBtn);
				// Restarting on the same data and the same day must show the same three names in
				// the same order.
				Assert.Equal(names, new[] { 1, 2, 3 }.Select(i => w.Shown(Monster(i) + "name")).ToArray());
			}
		}

		[Fact]
		public void DailyMonsterTooDearWhenTheShopOpenedIsBuyableOnceTheCoinsSuffice()
		{
			using (World w = Game(daily: new[] { 4, 5, 6 }))
			{
				w.Run("tap " + ShopBtn);
				// No coins were added, so at opening the 2,000 price is more than the player has.
				Assert.Equal("[button, disabled]", w.Shown(Monster(1) + "btn_buy"));
				MedalMng.AddBuyMedal(5000);
				int coins = MedalMng.GetTotalMedalNum();
				// One frame lets the plate see the new total, so the button is enabled again
				// before the tap.
				w.Run("frames 1", "tap " + Monster(1) + "btn_buy");
				Assert.Equal(coins - 2000, MedalMng.GetTotalMedalNum());
				Assert.Equal("SOLD OUT", w.Shown(Monster(1) + "btn_buy/Text_00"));
			}
		}
	}
}
