// J22–J24: the summon (scene "Gacha", loaded over MainGame by the HUD's summon button): the coin
// summon, the paid summon through the store stand-in, the summon list page and the way back.
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	/// <summary>
	/// Drives the summon scene end to end through World's commands. Each test starts a game, mostly
	/// from the title through Game, and taps the HUD summon button to load the summon over it. It
	/// then acts on the menu, result, purchase message or list page, and checks the screen dump,
	/// coin totals, owned levels, touch focus and scene state. The helpers share the scene's single
	/// GachaMain, so Drawn only has an answer once a summon has started. One test calls
	/// GachaManager directly to check the weighted draw over many runs.
	/// </summary>
	public class GachaTests
	{
		const string SummonBtn = Hud + "uig_bottom/btn_gacha";
		/// <summary>
		/// Menu, Result and Web are path prefixes inside the summon canvas; asserts append a child
		/// name and the dump's rendering of it, such as coin/Text_00 with its text.
		/// </summary>
		const string Menu = "GachaCanvas/gacha_main(Clone)/gacha_view(Clone)/";
		const string Result = "GachaCanvas/gacha_result(Clone)/";
		const string Web = "GachaCanvas/gacha_main(Clone)/gacha_web(Clone)/";
		/// <summary>The summon from the coin button to the result window, in game seconds.</summary>
		const string Summon = "wait 5";

		/// <summary>The first start from the title to the game screen, with coins given on top of the start's 500.</summary>
		static World Game(int coins, string data = null)
		{
			// A fresh start passes a player name and no data; a start from saved data passes null
			// for the name along with the data.
			World w = FromTitle(data == null ? "Gacha" : null, data);
			// The coins are added as bought coins on top of the start's, so Game(1500) gives the
			// 2000 that the menu shows.
			MedalMng.AddBuyMedal(coins);
			return w;
		}

		/// <summary>Waits out the summon and reads the screen; a level-up popup over the result (a
		/// monster already owned was drawn) is then closed by a touch, as the player does.</summary>
		static string Summoned(World w)
		{
			// The screen is read before any popup is closed, so the result window's texts are
			// captured even when a level-up popup covers them.
			string screen = w.Run(Summon, "screen");
			// The composition popup appears only when the drawn monster was already owned; a touch
			// at the screen centre closes it and a second of waiting lets it go.
			if (Object.FindObjectOfType<MonsterCompositionController>() != null) w.Run("touch 360 640", "wait 1");
			return screen;
		}

		/// <summary>
		/// Gives 0 for a monster not owned, so callers can compare before and after a summon: a new
		/// monster goes from 0 to 1, an owned one from n to n+1.
		/// </summary>
		static int Level(int id) { return MonsterStatus.IsGetMonster(new CryptInt(id)) ? Owned(id).Level.val : 0; }
		/// <summary>
		/// Gives null when the monster is not owned, which is why Level checks IsGetMonster before
		/// reading through it.
		/// </summary>
		static MonsterStatus.SInfo Owned(int id) { return MonsterStatus.GetMonsterList().FirstOrDefault(m => m.MonsterID.val == id); }
		static GachaMain Gacha() { return Object.FindObjectOfType<GachaMain>(); }
		/// <summary>
		/// The draw is read from the scene's GachaMain, so this works only while the summon scene
		/// is loaded.
		/// </summary>
		static MonsterData Drawn() { return Gacha().GetResult()[0]; }

		//------------------------------------------------------------ J22
		[Fact]
		public void CoinSummonTakesAndSaves1000CoinsShowsTheDrawnMonsterAndAddsIt()
		{
			string data;
			using (World w = Game(1500))
			{
				// The restart at the end of the test uses this data and must show the 1000 coins
				// left after the summon, so the spending has to reach the save.
				data = w.Data;
				string menu = w.Run("tap " + SummonBtn, "screen");
				// 2000 is the start's 500 plus the 1500 given by Game.
				Assert.Contains(Menu + "coin/Text_00: \"2000\"", menu);
				Assert.Contains(Menu + "btn_coin: [button]", menu);
				Assert.Equal(TouchManager.Focus.GACHA, TouchManager.GetFocus());

				// The tap takes the 1000 coins at once and fixes the draw, but the monster is only
				// added once the summon has played, so its level is read here as the before value.
				w.Run("tap " + Menu + "btn_coin");
				Assert.Equal(1000, MedalMng.GetTotalMedalNum());
				MonsterData drawn = Drawn();
				int level = Level(drawn.ID);
				Assert.False(w.Active(Menu));
				string result = Summoned(w);
				// The drawn monster's model must end the summon at full size.
				Assert.Equal(Vector3.one, GameObject.Find("GachaMain/GachaMonster(Clone)").transform.localScale);
				Assert.Contains(Result + "name: \"" + drawn.Name + "\"", result);
				Assert.Contains(Result + "number: \"No." + drawn.MonsterNo + "\"", result);
				Assert.Contains(Result + "atk: \"" + drawn.AtkBase + "\"", result);
				Assert.Contains(Result + "rare: [image rarity" + drawn.Rarity + "]", result);
				// The drawn monster is added exactly once: one level more, or level 1 if it was
				// new.
				Assert.Equal(level + 1, Level(drawn.ID));

				// The result's back button, then the menu's: the game screen with its music.
				Assert.Contains(Menu + "coin/Text_00: \"1000\"", w.Run("tap " + Result + "btn_back", "screen"));
				// Two back taps are needed: the result's back leaves the menu showing 1000, and
				// the menu's back unloads the Gacha scene.
				string game = w.Run("tap " + Menu + "btn_back", "screen");
				Assert.Contains(SummonBtn + ": [button]", game);
				Assert.Contains(Hud + "uig_top/txt_coin: \"1000\"", game);
				Assert.False(SceneManager.GetSceneByName("Gacha").isLoaded);
				Assert.Equal(TouchManager.Focus.GAME, TouchManager.GetFocus());
				// Leaving the summon must restart the main game's music.
				Assert.Equal(SoundDataManager.Instance().GetSoundBGMMasterInfo("MainBGM").soundID, SoundManager.GetPlayBGMSoundID());
			}
			// Zero coins are added here, so the 1000 can only come from the saved data.
			using (World w = Game(0, data))
				Assert.Equal(1000, MedalMng.GetTotalMedalNum());
		}

		[Fact]
		public void CoinSummonIsRefusedUnder1000Coins()
		{
			// 499 plus the start's 500 makes 999, one coin short of a summon.
			using (World w = Game(499))
			{
				w.Run("tap " + SummonBtn);
				Assert.Contains(Menu + "btn_coin: [button, disabled]", w.Screen());
				// Run reports the tap on a disabled button as not interactable; waiting a full
				// summon after it shows that nothing was charged or drawn.
				Assert.Contains("not interactable", w.Run("tap " + Menu + "btn_coin", Summon));
				Assert.Equal(999, MedalMng.GetTotalMedalNum());
				Assert.Empty(Gacha().GetResult());
				Assert.Null(Engine.FindPath(Result));
			}
		}

		[Fact]
		public void SummonOfAnOwnedMonsterLevelsItUpWithItsPopup()
		{
			// Game(1000) leaves 1500 coins, enough for one summon.
			using (World w = Game(1000))
			{
				// Every monster in the table is made owned at level 1, so whatever is drawn must
				// be a level-up to 2.
				for (int i = 0; i < MonsterTbl.Count; i++)
				{
					CryptInt id = new CryptInt(MonsterTbl.Instance.GetDataFormIndex(i).ID);
					if (!MonsterStatus.IsGetMonster(id)) MonsterStatus.AddMonsterList(id, new CryptInt(1), false);
				}
				w.Run("tap " + SummonBtn, "tap " + Menu + "btn_coin", Summon);
				Assert.Equal(2, Owned(Drawn().ID).Level.val);
				Assert.Contains("MonsterComposition(Clone)/composition(Clone)/null/lv/after: \"2\"", w.Screen());
				// A touch closes the popup and hands the focus back to the summon.
				w.Run("touch 360 640", "wait 1");
				Assert.Null(Object.FindObjectOfType<MonsterCompositionController>());
				Assert.Equal(TouchManager.Focus.GACHA, TouchManager.GetFocus());
			}
		}

		[Fact]
		public void RetryPaysAndDrawsAgainAndOnlyReturnsToTheMenuUnder1000Coins()
		{
			// 2000 coins pay for exactly two summons, so the second retry finds 0 coins.
			using (World w = Game(1500))
			{
				w.Run("tap " + SummonBtn, "tap " + Menu + "btn_coin");
				Summoned(w);
				// Retry pays and draws again straight from the result, without passing through the
				// menu.
				w.Run("tap " + Result + "btn_retry");
				Assert.Equal(0, MedalMng.GetTotalMedalNum());
				Assert.False(w.Active(Menu));
				MonsterData second = Drawn();
				int level = Level(second.ID);
				Assert.Contains(Result + "name: \"" + second.Name + "\"", Summoned(w));
				Assert.Equal(level + 1, Level(second.ID));

				// With 0 coins the retry charges nothing, draws nothing and goes back to the menu,
				// whose coin button is then disabled.
				w.Run("tap " + Result + "btn_retry");
				Assert.Equal(0, MedalMng.GetTotalMedalNum());
				Assert.Contains(Menu + "btn_coin: [button, disabled]", w.Run(Summon, "screen"));
				Assert.Null(Engine.FindPath(Result));
			}
		}

		[Fact]
		public void DrawsOnlyMonstersInsideTheirWindowByTheirWeight()
		{
			// The shipped table with the horse's window ended, the gold dragon's not begun and the
			// silver wolf's weight 0: those three never come, the rest by TyusenDis.
			using (new World())
			{
				// The windows are in Unix seconds: the horse's ended a minute ago and the gold
				// dragon's opens in an hour.
				long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				MonsterTbl.Instance.GetData(3).TyusenEnd = now - 60;
				MonsterTbl.Instance.GetData(100).TyusenStart = now + 3600;
				MonsterTbl.Instance.GetData(7).TyusenDis = 0;
				// A fixed seed makes the 20000 draws the same on every run, so the tolerance check
				// cannot fail by chance.
				Random.InitState(7);
				GachaManager gacha = new GachaManager();
				gacha.ExecGacha(20000);
				Dictionary<int, int> drawn = gacha.GetResult().GroupBy(m => m.ID).ToDictionary(g => g.Key, g => g.Count());
				Assert.Equal(20000, gacha.GetResult().Count);
				// Only the seven monsters that are in their window and have a weight above 0 may
				// appear.
				Assert.Equal(new[] { 1, 2, 4, 5, 6, 70, 150 }, drawn.Keys.OrderBy(id => id));
				int total = new[] { 1, 2, 4, 5, 6, 70, 150 }.Sum(id => MonsterTbl.Instance.GetData(id).TyusenDis);
				foreach (KeyValuePair<int, int> d in drawn)
				{
					// Each monster's expected count is its share of the total weight; a monster
					// with a tenth of the weight expects 2000 draws and passes between 1600 and
					// 2400.
					float expected = 20000f * MonsterTbl.Instance.GetData(d.Key).TyusenDis / total;
					Assert.InRange(d.Value, expected * 0.8f, expected * 1.2f);
				}
			}
		}

		//------------------------------------------------------------ J23
		[Fact]
		public void PaidSummonUnpaidShowsTheMessageAndDrawsNothing()
		{
			// The paid summon does not use coins, so none are added.
			using (World w = Game(0))
			{
				w.Run("tap " + SummonBtn, "wait 1");
				int owned = MonsterStatus.GetMonsterList().Count;
				// Ten frames give the store's answer time to arrive before the screen is read.
				string msg = w.Run("tap " + Menu + "btn_money", "frames 10", "screen");
				Assert.Contains(Msg + "Text_00: \"The purchase was cancelled.\"", msg);
				Assert.Empty(Gacha().GetResult());
				// Closing the message must leave the menu active, with no result and no monster
				// added.
				w.Run("tap " + Msg + "btn0", Summon);
				Assert.True(w.Active(Menu));
				Assert.Null(Engine.FindPath(Result));
				Assert.Equal(owned, MonsterStatus.GetMonsterList().Count);
			}
		}

		[Fact]
		public void PaidSummonPaidDrawsAMonsterAndRecordsThePurchaseInTheCloud()
		{
			// TestPays is static, so the finally resets it and later tests meet an unpaid store
			// again.
			try
			{
				using (World w = Game(0))
				{
					// Set after the world is built and before the tap, so only this purchase is
					// paid.
					GoogleIAB.TestPays = true;
					w.Run("tap " + SummonBtn, "wait 1", "tap " + Menu + "btn_money", "frames 10");
					MonsterData drawn = Drawn();
					int level = Level(drawn.ID);
					Assert.Contains(Result + "name: \"" + drawn.Name + "\"", Summoned(w));
					Assert.Equal(level + 1, Level(drawn.ID));
					// The cloud's iap node holds one entry per purchase; Single fails unless
					// exactly one was recorded.
					Dictionary<string, object> record = ((Dictionary<string, object>)Cloud("iap")).Values.Cast<Dictionary<string, object>>().Single();
					Assert.Equal("buddycoin.gacha", record["productid"]);
					// The record's item is the drawn monster's ID; Convert.ToInt64 accepts
					// whatever integer type the cloud value was stored as.
					Assert.Equal((long)drawn.ID, System.Convert.ToInt64(record["item"]));
				}
			}
			finally { GoogleIAB.TestPays = false; }
		}

		//------------------------------------------------------------ J24
		[Fact]
		public void ListPageOpensAndClosesByItsButtonAndTheBackKey()
		{
			using (World w = Game(0))
			{
				w.Run("tap " + SummonBtn, "wait 1");
				string page = w.Run("tap " + Menu + "btn_0", "screen");
				// The list page is a web view that must be visible and pointed at the summon
				// list's address.
				WebViewObject view = Object.FindObjectOfType<WebViewObject>();
				Assert.True(view.Visible);
				Assert.Equal("https://gacha-list.example/index_e.html", view.Url);
				Assert.Contains(Web + "uig_web_window/btn0", page);
				Assert.Equal(TouchManager.Focus.GACHALIST, TouchManager.GetFocus());
				// The page's close button removes the page and gives the focus back to the summon
				// menu.
				w.Run("tap " + Web + "uig_web_window/btn0");
				Assert.Null(Engine.FindPath(Web));
				Assert.Equal(TouchManager.Focus.GACHA, TouchManager.GetFocus());

				// The back key closes the page the same way as the button.
				w.Run("tap " + Menu + "btn_0", "back");
				Assert.Null(Engine.FindPath(Web));
				Assert.Equal(TouchManager.Focus.GACHA, TouchManager.GetFocus());

				// The back key on the summon: the game screen again.
				w.Run("back");
				Assert.False(SceneManager.GetSceneByName("Gacha").isLoaded);
				Assert.Contains(SummonBtn + ": [button]", w.Screen());
			}
		}

		[Fact]
		public void BonusMonstersOfTheEnteredEventShowHighestFirst()
		{
			// Each pair sets a monster and its bonus in percent: 7 at 150 shows as x1.5 and 4 at
			// 120 as x1.2.
			Server.Start();
			Server.Admin("bonus", "4:120,7:150");
			// The finally clears the bonuses so that later tests enter the event without them.
			try
			{
				using (World w = Game(0))
				{
					// The bonuses are those of the event entered at the start, so an entry must
					// exist.
					Assert.NotEqual(-1, RankingManager.entryEventID);
					string menu = w.Run("tap " + SummonBtn, "wait 1", "screen");
					Assert.Contains(Menu + "atk/Text_00: \"Pickup! 10% more likely\"", menu);
					// Slots fill from the highest bonus down: slot 3 holds the x1.5 monster and
					// slot 2 the x1.2 one, and with only two bonuses slot 1 stays empty.
					Assert.Contains(Menu + "atk/3/Text_00: \"Points x1.5\"", menu);
					Assert.Contains(Menu + "atk/3/thumb/MonsterThumbnail(Clone)/view(Clone)/monster: [image mt7]", menu);
					Assert.Contains(Menu + "atk/2/Text_00: \"Points x1.2\"", menu);
					Assert.Contains(Menu + "atk/2/thumb/MonsterThumbnail(Clone)/view(Clone)/monster: [image mt4]", menu);
					Assert.DoesNotContain(Menu + "atk/1/", menu);
					Assert.Contains(Menu + "btn_0/Text: \"Summon list\"", menu);
				}
			}
			finally { Server.Admin("bonus", ""); }
		}
	}
}
