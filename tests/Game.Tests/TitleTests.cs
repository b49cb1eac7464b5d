// Title, account, saving, options and texts (J1-J7, J36), run through the start's scene builders
// with the game server stand-in.
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	/// <summary>
	/// These tests run from the Title or MainGame scene, use the game server started by
	/// Server.Start, and check the HUD, the save files under the data directory and the cloud
	/// record.
	/// </summary>
	public class TitleTests
	{
		/// <summary>
		/// Help is nested inside the options window, so its path extends Options.
		/// </summary>
		const string Options = "TopUI/Canvas/windows/OptionWindowController(Clone)/";
		const string Help = Options + "Help(Clone)/HelpWindow(Clone)/null/";

		/// <summary>The user's name on the game server.</summary>
		static string ServerName(int userId)
		{
			// Returns null when no listed user has this id.
			foreach (JsonData u in Server.Game("Game/GetUserInfoList.php")["UserInfoList"])
				if ((int)u["userID"] == userId) return (string)u["userName"];
			return null;
		}

		[Fact]
		public void FirstStartRefusesEmptyDigitsAndNgNamesThenRegistersAndReachesTheGame()
		{
			// The server is started before the World, so the title's requests have something to
			// answer them.
			Server.Start();
			using (World w = new World("Title"))
			{
				w.Run("wait 2", "tap " + TitleStart);
				// Each bad name must show its own error text. The dialog is closed before the next
				// name is typed.
				foreach (KeyValuePair<string, TextTag> bad in new Dictionary<string, TextTag>
				{
					{ "", TextTag.NameError_None }, { "12345", TextTag.NameError_Num }, { "myshit", TextTag.NameError_Other },
				})
				{
					string screen = w.Run("type " + NameWindow + "inputField " + bad.Key, "tap " + NameWindow + "btn0", "screen");
					Assert.Contains(Msg + "Text_00: \"" + TextManager.GetText(bad.Value) + "\"", screen);
					w.Run("tap " + Msg + "btn0");
				}
				// UserID stays -1 while no name has been accepted, meaning no registration
				// happened.
				Assert.Equal(-1, ServiceMng.UserID());

				// Five seconds cover registration and the move to the game, after which the HUD
				// shows coins and level 1.
				string hud = w.Run("type " + NameWindow + "inputField Alice", "tap " + NameWindow + "btn0", "wait 5", "screen");
				Assert.NotNull(w.Shown(Hud + "uig_top/txt_coin"));
				Assert.Equal("1", w.Shown(Hud + "uig_top/txt_lv"));
				Assert.DoesNotContain("NameWindow", hud);
				Assert.NotEqual(string.Empty, ServiceMng.FirebaseID());
				Assert.Equal("Alice", ServerName(ServiceMng.UserID()));
				Assert.Equal("Alice", Cloud("name"));
				// Registration also writes cb.dat under persistent and ends the config fetch.
				Assert.True(File.Exists(Path.Combine(w.Data, "persistent", "cb.dat")));
				Assert.True(Config.IsFetchEnd());
			}
		}

		[Fact]
		public void AFailedRequestEndsWithItsErrorAfterItsDialogOrAtOnceWithTheDialogsOff()
		{
			Server.Start();
			using (World w = new World("Title"))
			{
				// No userid: the server answers error 103. Closing the error dialog ends the request.
				bool ended = false;
				// Create, SetURL and then StartAccess is the order each request needs. A fresh
				// WebAct is made for the second request.
				WebAct web = WebAct.Create();
				web.SetURL("User/userregist.php");
				web.StartAccess(() => ended = true);
				w.Run("wait 1");
				Assert.NotNull(w.Shown(Msg + "Text_00"));
				// With the error dialog open, the callback has not run yet.
				Assert.False(ended);
				w.Run("tap " + Msg + "btn0", "frames 2");
				Assert.True(ended && web.IsError());

				ended = false;
				web = WebAct.Create();
				web.SetURL("User/userregist.php");
				// StartAccessOffError runs the callback on the error right away and opens no
				// dialog.
				web.StartAccessOffError(() => ended = true);
				w.Run("wait 1");
				Assert.True(ended && web.IsError());
				Assert.Null(w.Shown(Msg + "Text_00"));
			}
		}

		[Fact]
		public void ReturningStartSkipsNameDialogAndRegistration()
		{
			string data;
			int userId;
			// FromTitle registers "Alice"; the second World restarts on the same data.
			using (World w = FromTitle("Alice"))
			{
				data = w.Data;
				userId = ServiceMng.UserID();
			}
			using (World w = new World("Title", data))
			{
				// "find NameWindow" logs "none" when no name window exists. The missing "login
				// success" line shows that registration was skipped.
				string log = w.Run("wait 2", "tap " + TitleStart, "frames 2", "find NameWindow", "wait 3", "screen");
				Assert.Contains("none", log);
				Assert.DoesNotContain("login success", log);
				Assert.Equal(userId, ServiceMng.UserID());
				Assert.Equal("Alice", BCProfile.Name);
				Assert.NotNull(w.Shown(Hud + "uig_top/txt_coin"));
			}
		}

		[Fact]
		public void TextsComeFromTheJapaneseTableForAJapaneseSystem()
		{
			using (World w = new World())
			{
				// The language is set before the scene loads, so Title picks the Japanese table.
				Engine.Language = SystemLanguage.Japanese;
				Engine.LoadSceneNow("Title");
				string screen = w.Run("wait 2", "tap " + TitleStart, "screen");
				Assert.Contains("NameWindow(Clone)/null/Text_00: \"名前を入力してください\"", screen);
			}
		}

		[Fact]
		public void BackKeyOnTheTitleQuits()
		{
			using (World w = new World("Title"))
			{
				// Two seconds let the title get ready before the back key is pressed.
				w.Run("wait 2", "back");
				Assert.True(Engine.QuitRequested);
			}
		}

		[Fact]
		public void CloudRestoreBringsBackCoinsLevelStageEnemyLevelAndMonstersWithoutALocalSave()
		{
			string data;
			using (World w = FromTitle("Alice"))
			{
				// what the game sends on level-up, stage change, monster gain and coin change
				Fdb.PlayerLevel(7);
				Fdb.UpdateEnemyLv(2);
				Fdb.UpdateStage(3);
				Fdb.UpdateMonster(4, 3);
				// UpdateCoin's two amounts make up the shown total after the restore: 1234 + 5
				// gives "1239".
				Fdb.UpdateCoin(1234, 5);
				data = w.Data;
			}
			// Deleting persistent leaves the cloud as the only copy of the data for the restore.
			Directory.Delete(Path.Combine(data, "persistent"), true);
			using (World w = FromTitle("Alice", data))
			{
				Assert.Equal("1239", w.Shown(Hud + "uig_top/txt_coin"));
				Assert.Equal("7", w.Shown(Hud + "uig_top/txt_lv"));
				Assert.Equal(3, Stage.StageLV.val);
				Assert.Equal(2, Stage.EnemyLv.val);
				Assert.Contains(MonsterStatus.GetMonsterList(), m => m.MonsterID.val == 4 && m.Level.val == 3);
			}
		}

		[Fact]
		public void OptionsWindowShowsHelpPagesRenamesEverywhereAndClosesByButtonAndBackKey()
		{
			string data;
			using (World w = FromTitle("Alice"))
			{
				int id = ServiceMng.UserID();
				data = w.Data;
				w.Run("tap " + Hud + "uig_bottom/btn_option", "tap " + Options + "OptionWindow(Clone)/null/btn_help");
				Transform list = Engine.FindPath(Help + "mask/list").transform;
				// The help list's y position identifies the page: 22 on opening, and 3229 after
				// the third icon tab.
				Assert.Equal(22f, list.localPosition.y);
				w.Run("tap " + Help + "tabs/btn_icon3");
				Assert.Equal(3229f, list.localPosition.y);
				// The back key closes only the help; the options window stays for the rename that
				// follows.
				w.Run("back", "wait 1");
				Assert.Null(Engine.FindPath(Options + "Help(Clone)"));

				string screen = w.Run("tap " + Options + "OptionWindow(Clone)/null/btn_name", "screen");
				// The rename field opens filled with the current name.
				Assert.Contains(Options + "NameWindow(Clone)/null/inputField: [field \"Alice\"]", screen);
				w.Run("type " + Options + "NameWindow(Clone)/null/inputField Bob", "tap " + Options + "NameWindow(Clone)/null/btn0", "wait 1");
				Assert.Null(Engine.FindPath(Options + "NameWindow(Clone)"));
				// The new name must reach the server and the cloud record, and after a restart it
				// must also be what BCProfile loads.
				Assert.Equal("Bob", ServerName(id));
				Assert.Equal("Bob", Cloud("name"));

				// Back closes the options window. It is then reopened and closed by its button,
				// after which focus returns to the game.
				w.Run("back", "wait 1");
				Assert.Null(Engine.FindPath("TopUI/Canvas/windows/OptionWindowController(Clone)"));
				w.Run("tap " + Hud + "uig_bottom/btn_option", "tap " + Options + "OptionWindow(Clone)/null/btn_close", "wait 1");
				Assert.Null(Engine.FindPath("TopUI/Canvas/windows/OptionWindowController(Clone)"));
				Assert.Equal(TouchManager.Focus.GAME, TouchManager.GetFocus());
			}
			using (World w = new World("Title", data))
			{
				w.Run("wait 1");
				Assert.Equal("Bob", BCProfile.Name);
			}
		}

		[Fact]
		public void InGameBackKeyAsksNoResumesAutosaveYesSavesAndQuits()
		{
			using (World w = FromTitle("Alice"))
			{
				// tds.dat is the game save. Deleting it shows whether a save happens in each
				// phase.
				string save = Path.Combine(w.Data, "persistent", "tds.dat");
				Assert.Contains(Msg + "Text_00: \"Quit the game?\"", w.Run("back", "screen"));
				File.Delete(save);
				// While the quit dialog is open, autosave does not run, even after 5.5 s.
				w.Run("wait 5.5");
				Assert.False(File.Exists(save));
				// Button 2 resumes the game, and the next autosave writes the file without
				// quitting.
				w.Run("tap " + Msg + "btn2", "wait 5.5");
				Assert.False(Engine.QuitRequested);
				Assert.True(File.Exists(save));
				File.Delete(save);
				// Button 1 quits, and the game is saved on the way out.
				w.Run("back", "tap " + Msg + "btn1");
				Assert.True(Engine.QuitRequested);
				Assert.True(File.Exists(save));
			}
		}

		static IMedalBase[] Board() { return MedalMng.GetMedalParent().GetComponentsInChildren<IMedalBase>(); }

		/// <summary>Frames until the game save is written again (the file deleted first).</summary>
		static int FramesToSave(string file)
		{
			// Returns 400 if no save appears within 400 steps, which the callers' ranges then
			// reject.
			File.Delete(file);
			int n = 0;
			while (!File.Exists(file) && n < 400) { Engine.Step(); n++; }
			return n;
		}

		[Fact]
		public void AutosaveEveryFiveSecondsKeepsCoinsLevelExpBoardAndEventPointAcrossARestart()
		{
			string data, coins;
			int level, exp, medals;
			using (World w = FromTitle("Alice"))
			{
				data = w.Data;
				Status.AddExp(new CryptInt(45));
				RankingManager.AddPoint(1234);	// the event point, saved as its cval and key
				w.Run("touch 360 900", "wait 1");
				string save = Path.Combine(data, "persistent", "tds.dat");
				// The first call lines up with the autosave cycle. The second one measures a whole
				// period, about 300 frames.
				FramesToSave(save);
				Assert.InRange(FramesToSave(save), 298, 304);
				coins = w.Shown(Hud + "uig_top/txt_coin");
				level = Status.Level;
				exp = Status.LevelExp;
				medals = Board().Length;
			}
			// Adding 45 exp takes a new player from level 1 to level 2.
			Assert.Equal(2, level);
			using (World w = new World("Title", data))
			{
				w.Run("wait 2", "tap " + TitleStart, "wait 3");
				Assert.Equal(coins, w.Shown(Hud + "uig_top/txt_coin"));
				Assert.Equal(level.ToString(), w.Shown(Hud + "uig_top/txt_lv"));
				Assert.Equal(exp, Status.LevelExp);
				Assert.Equal(medals, Board().Length);
				Assert.Equal(1234, RankingManager.point);
			}
		}

		[Fact]
		public void AQuitInTheFrameTheFeverShowerMadeAMedalRestoresTheBeatenBossAndTheBoard()
		{
			string data, coins, level;
			int stage, enemy, medals;
			using (World w = FromTitle("Alice"))
			{
				data = w.Data;
				// Two taps of the debug Monster1 button lead to the fever. Stage.State 6 is its
				// shower, waited for up to 60 s.
				w.Run("tap GameDebug/Buttons/Monster1", "tap GameDebug/Buttons/Monster1");
				Assert.True(Until(() => Stage.State == 6, 60f));	// the fever's shower
				// Quit right after a frame in which the shower made a medal.
				int n = Board().Length, was = n;
				// Steps at most 600 frames until one frame added a medal whose newest board entry
				// is "Medal(Clone)". was holds the count from the frame before.
				for (int i = 0; i < 600 && !(n > was && Board()[n - 1].name == "Medal(Clone)"); i++) { was = n; Engine.Step(); n = Board().Length; }
				Assert.True(n > was);
				coins = w.Shown(Hud + "uig_top/txt_coin");
				level = w.Shown(Hud + "uig_top/txt_lv");
				stage = Stage.StageLV.val;
				enemy = Stage.EnemyCount.val;
				medals = n;
				// Quitting here, in the same frame, is the case under test.
				Application.Quit();
			}
			using (World w = new World("Title", data))
			{
				string log = w.Run("wait 2", "tap " + TitleStart, "wait 3");
				// The log must show the restore path and game_restart, with no load error.
				Assert.Contains("データ復帰", log);
				Assert.DoesNotContain("データ読み込みエラー", log);
				Assert.Contains("game_restart", log);
				Assert.Equal(coins, w.Shown(Hud + "uig_top/txt_coin"));
				Assert.Equal(level, w.Shown(Hud + "uig_top/txt_lv"));
				Assert.Equal(stage, Stage.StageLV.val);
				Assert.Equal(enemy, Stage.EnemyCount.val);
				Assert.InRange(Board().Length, medals, medals + 50);	// and the kept shower drops the rest of its 50
				// Monster 1 must appear once, so the restore does not add the beaten boss's
				// monster a second time.
				Assert.Single(MonsterStatus.GetMonsterList(), m => m.MonsterID.val == 1);
			}
		}

		[Fact]
		public void AChangedPlainGameSaveIsRefusedAndTheGameStartsNew()
		{
			// One byte of the board's plain save changed (the last medal's angle, which reads back
			// fine): its hash no longer matches, so none of the save is used.
			string data;
			using (World w = FromTitle("Alice"))
			{
				data = w.Data;
				Status.AddExp(new CryptInt(45));
				FramesToSave(Path.Combine(data, "persistent", "tds.dat"));
			}
			// Every file whose name starts with tds.dat gets its last byte's lowest bit flipped by
			// the XOR with 0x01.
			foreach (string file in Directory.GetFiles(Path.Combine(data, "persistent"), "tds.dat*"))
			{
				byte[] bytes = File.ReadAllBytes(file);
				bytes[bytes.Length - 1] ^= 0x01;
				File.WriteAllBytes(file, bytes);
			}
			using (World w = new World("Title", data))
			{
				w.Run("wait 2", "tap " + TitleStart, "wait 3");
				// The refused save is gone and the level is back to 1, while the name is kept.
				Assert.False(LocalFileMng.IsFileExists());
				Assert.Equal("1", w.Shown(Hud + "uig_top/txt_lv"));
				Assert.Equal("Alice", BCProfile.Name);
			}
		}

		[Fact]
		public void NameLevelStageEnemyLevelCoinsAndMonstersReachTheCloud()
		{
			using (World w = FromTitle("Alice"))
			{
				Assert.Equal("Alice", Cloud("name"));
				// Numbers read back from the cloud are longs, so the expected values are written
				// as longs too.
				Assert.Equal(1L, Cloud("monster/monster1/level"));
				w.Run("touch 360 900");
				Status.AddExp(new CryptInt(45));
				w.Run("wait 1");
				Assert.Equal(2L, Cloud("playerlevel"));
				Assert.Equal((long)MedalMng.GetMedalNum(), Cloud("freecoin"));

				// Stage 5 and a 100000 hit beat the enemy. The stage then goes back to 1 and the
				// cloud should show stage 1 and enemy level 2.
				Stage.StageLV = new CryptInt(5);
				EnemyMng.Damage(new CryptInt(100000), 0f);
				Until(() => Stage.StageLV.val == 1, 60f);
				Assert.Equal(1L, Cloud("stage"));
				Assert.Equal(2L, Cloud("enemylv"));
			}
		}

		[Fact]
		public void ASaveRequestedDuringAWriteStartsOverSoTheBoardIsSavedAsRequested()
		{
			string data;
			int medals;
			using (World w = FromTitle("Alice"))
			{
				data = w.Data;
				// Waiting for one save first makes sure the next write starts from the request
				// made here.
				FramesToSave(Path.Combine(data, "persistent", "tds.dat"));
				LocalFileMng.ReqGameDataSave();
				Engine.Step();	// the board is written first
				// A medal is made while the first write is under way, followed by a second save
				// request.
				MedalMng.CreateRequestItem(new MedalMng.SRequestDat { Type = MedalMng.EReqType.EREQ_NORMAL });
				LocalFileMng.ReqGameDataSave();
				w.Run("frames 3");
				medals = Board().Length;
			}
			using (World w = new World("Title", data))
			{
				w.Run("wait 2", "tap " + TitleStart, "wait 1");
				// After the restart the board must hold the medal made during the first write.
				Assert.Equal(medals, Board().Length);
			}
		}

		[Fact]
		public void HudButtonsOpenTheShopMonsterListAndSummon()
		{
			// (The maelstrom's use and the gimmick timers on the HUD are the board's tests.)
			using (World w = new World("MainGame"))
			{
				w.Run("wait 1", "tap " + Hud + "uig_bottom/btn_shop");
				Assert.Equal(TouchManager.Focus.SHOP, TouchManager.GetFocus());
				// The shop button moves focus to SHOP and opens a ShopListController. Back returns
				// focus to GAME.
				Assert.NotEmpty(Engine.FindPath("TopUI/Canvas/windows").GetComponentsInChildren<ShopListController>());
				w.Run("back", "wait 1");
				Assert.Equal(TouchManager.Focus.GAME, TouchManager.GetFocus());

				w.Run("tap " + Hud + "uig_team/slot1/MonsterThumbnail(Clone)/view(Clone)/frame");
				Assert.NotEmpty(Engine.FindPath("TopUI/Canvas/windows").GetComponentsInChildren<MonsterListController>());
				w.Run("back", "wait 1");
				Assert.Equal(TouchManager.Focus.GAME, TouchManager.GetFocus());

				w.Run("tap " + Hud + "uig_bottom/btn_gacha");
				Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Gacha").isLoaded);
				// The gacha button loads the Gacha scene and deactivates the HUD. TrimEnd drops
				// the path's final slash for FindPath.
				Assert.False(Engine.FindPath(Hud.TrimEnd('/')).activeInHierarchy);
			}
		}
	}
}
