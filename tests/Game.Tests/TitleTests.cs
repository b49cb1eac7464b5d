// Title, account, saving, options and texts (J1-J7, J36), run through the start's scene builders
// with the game server stand-in.
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Firebase.Database;
using LitJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TitleTests
	{
		const string Start = "Canvas/TitleMain/title(Clone)/null/btn_start";
		const string NameField = "Canvas/TitleMain/NameWindow(Clone)/null/inputField";
		const string NameOk = "Canvas/TitleMain/NameWindow(Clone)/null/btn0";
		const string Msg = "UIMessageWindow/CommonMessageWindow(Clone)/MessageWindow00(Clone)/MessageWindow00_ui(Clone)/null/";
		const string Hud = "TopUI/Canvas/GameUI/";
		const string Options = "TopUI/Canvas/windows/OptionWindowController(Clone)/";
		const string Help = Options + "Help(Clone)/HelpWindow(Clone)/null/";

		static readonly HttpClient s_Http = new HttpClient();

		/// <summary>The first start from the title: name, sign-in, registration, cloud read, MainGame.</summary>
		static string FirstStart(World w, string name = "Alice")
		{
			return w.Run("wait 2", "tap " + Start, "type " + NameField + " " + name, "tap " + NameOk, "wait 5", "screen");
		}

		/// <summary>The HUD's value at a path below GameUI, as the screen prints it.</summary>
		static string Shown(string screen, string path)
		{
			foreach (string line in screen.Split('\n'))
				if (line.StartsWith(Hud + path + ": ")) return line.Substring(Hud.Length + path.Length + 2).Trim().Trim('"');
			return null;
		}

		/// <summary>The user's name on the game server.</summary>
		static string ServerName(int userId)
		{
			string json = s_Http.PostAsync("http://127.0.0.1:81/appli/buddycoin/Game/GetUserInfoList.php",
				new FormUrlEncodedContent(new Dictionary<string, string>())).Result.Content.ReadAsStringAsync().Result;
			foreach (JsonData u in JsonMapper.ToObject(json)["UserInfoList"])
				if ((int)u["userID"] == userId) return (string)u["userName"];
			return null;
		}

		static object Cloud(string path)
		{
			return FirebaseDatabase.DefaultInstance.GetReference("users/" + ServiceMng.FirebaseID() + "/" + path).GetValueAsync().Result.Value;
		}

		[Fact]
		public void FirstStartRefusesEmptyDigitsAndNgNamesThenRegistersAndReachesTheGame()
		{
			Server.Start();
			using (World w = new World("Title"))
			{
				w.Run("wait 2", "tap " + Start);
				foreach (KeyValuePair<string, TextTag> bad in new Dictionary<string, TextTag>
				{
					{ "", TextTag.NameError_None }, { "12345", TextTag.NameError_Num }, { "myshit", TextTag.NameError_Other },
				})
				{
					string screen = w.Run("type " + NameField + " " + bad.Key, "tap " + NameOk, "screen");
					Assert.Contains(Msg + "Text_00: \"" + TextManager.GetText(bad.Value) + "\"", screen);
					w.Run("tap " + Msg + "btn0");
				}
				Assert.Equal(-1, ServiceMng.UserID());

				string hud = w.Run("type " + NameField + " Alice", "tap " + NameOk, "wait 5", "screen");
				Assert.NotNull(Shown(hud, "uig_top/txt_coin"));
				Assert.Equal("1", Shown(hud, "uig_top/txt_lv"));
				Assert.DoesNotContain("NameWindow", hud);
				Assert.NotEqual(string.Empty, ServiceMng.FirebaseID());
				Assert.Equal("Alice", ServerName(ServiceMng.UserID()));
				Assert.Equal("Alice", Cloud("name"));
				Assert.True(File.Exists(Path.Combine(w.Data, "persistent", "cb.dat")));
			}
		}

		[Fact]
		public void ReturningStartSkipsNameDialogAndRegistration()
		{
			Server.Start();
			string data;
			int userId;
			using (World w = new World("Title"))
			{
				FirstStart(w);
				data = w.Data;
				userId = ServiceMng.UserID();
			}
			using (World w = new World("Title", data))
			{
				string log = w.Run("wait 2", "tap " + Start, "frames 2", "find NameWindow", "wait 3", "screen");
				Assert.Contains("none", log);
				Assert.DoesNotContain("login success", log);
				Assert.Equal(userId, ServiceMng.UserID());
				Assert.Equal("Alice", BCProfile.Name);
				Assert.NotNull(Shown(log, "uig_top/txt_coin"));
			}
		}

		[Fact]
		public void TextsComeFromTheJapaneseTableForAJapaneseSystem()
		{
			using (World w = new World())
			{
				Engine.Language = SystemLanguage.Japanese;
				Engine.LoadSceneNow("Title");
				string screen = w.Run("wait 2", "tap " + Start, "screen");
				Assert.Contains("NameWindow(Clone)/null/Text_00: \"名前を入力してください\"", screen);
			}
		}

		[Fact]
		public void BackKeyOnTheTitleQuits()
		{
			using (World w = new World("Title"))
			{
				w.Run("wait 2", "back");
				Assert.True(Engine.QuitRequested);
			}
		}

		[Fact]
		public void CloudRestoreBringsBackCoinsLevelStageEnemyLevelAndMonstersWithoutALocalSave()
		{
			Server.Start();
			string data;
			using (World w = new World("Title"))
			{
				FirstStart(w);
				// what the game sends on level-up, stage change, monster gain and coin change
				Fdb.PlayerLevel(7);
				Fdb.UpdateEnemyLv(2);
				Fdb.UpdateStage(3);
				Fdb.UpdateMonster(4, 3);
				Fdb.UpdateCoin(1234, 5);
				data = w.Data;
			}
			Directory.Delete(Path.Combine(data, "persistent"), true);
			using (World w = new World("Title", data))
			{
				string hud = FirstStart(w);
				Assert.Equal("1239", Shown(hud, "uig_top/txt_coin"));
				Assert.Equal("7", Shown(hud, "uig_top/txt_lv"));
				Assert.Equal(3, Stage.StageLV.val);
				Assert.Equal(2, Stage.EnemyLv.val);
				Assert.Contains(MonsterStatus.GetMonsterList(), m => m.MonsterID.val == 4 && m.Level.val == 3);
			}
		}

		[Fact]
		public void OptionsWindowShowsHelpPagesRenamesEverywhereAndClosesByButtonAndBackKey()
		{
			Server.Start();
			string data;
			using (World w = new World("Title"))
			{
				FirstStart(w);
				int id = ServiceMng.UserID();
				data = w.Data;
				w.Run("tap " + Hud + "uig_bottom/btn_option", "tap " + Options + "OptionWindow(Clone)/null/btn_help");
				Transform list = Engine.FindPath(Help + "mask/list").transform;
				Assert.Equal(22f, list.localPosition.y);
				w.Run("tap " + Help + "tabs/btn_icon3");
				Assert.Equal(3229f, list.localPosition.y);
				w.Run("back", "wait 1");
				Assert.Null(Engine.FindPath(Options + "Help(Clone)"));

				string screen = w.Run("tap " + Options + "OptionWindow(Clone)/null/btn_name", "screen");
				Assert.Contains(Options + "NameWindow(Clone)/null/inputField: [field \"Alice\"]", screen);
				w.Run("type " + Options + "NameWindow(Clone)/null/inputField Bob", "tap " + Options + "NameWindow(Clone)/null/btn0", "wait 1");
				Assert.Null(Engine.FindPath(Options + "NameWindow(Clone)"));
				Assert.Equal("Bob", ServerName(id));
				Assert.Equal("Bob", Cloud("name"));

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
			Server.Start();
			using (World w = new World("Title"))
			{
				FirstStart(w);
				string save = Path.Combine(w.Data, "persistent", "tds.dat");
				Assert.Contains(Msg + "Text_00: \"Quit the game?\"", w.Run("back", "screen"));
				File.Delete(save);
				w.Run("wait 5.5");
				Assert.False(File.Exists(save));
				w.Run("tap " + Msg + "btn2", "wait 5.5");
				Assert.False(Engine.QuitRequested);
				Assert.True(File.Exists(save));
				File.Delete(save);
				w.Run("back", "tap " + Msg + "btn1");
				Assert.True(Engine.QuitRequested);
				Assert.True(File.Exists(save));
			}
		}

		static IMedalBase[] Board() { return MedalMng.GetMedalParent().GetComponentsInChildren<IMedalBase>(); }

		/// <summary>Frames until the game save is written again (the file deleted first).</summary>
		static int FramesToSave(string file)
		{
			File.Delete(file);
			int n = 0;
			while (!File.Exists(file) && n < 400) { Engine.Step(); n++; }
			return n;
		}

		[Fact]
		public void AutosaveEveryFiveSecondsKeepsCoinsLevelExpAndBoardAcrossARestart()
		{
			Server.Start();
			string data, coins;
			int level, exp, medals;
			using (World w = new World("Title"))
			{
				FirstStart(w);
				data = w.Data;
				Status.AddExp(new CryptInt(45));
				w.Run("touch 360 900", "wait 1");
				string save = Path.Combine(data, "persistent", "tds.dat");
				FramesToSave(save);
				Assert.InRange(FramesToSave(save), 298, 304);
				coins = Shown(w.Screen(), "uig_top/txt_coin");
				level = Status.Level;
				exp = Status.LevelExp;
				medals = Board().Length;
			}
			Assert.Equal(2, level);
			using (World w = new World("Title", data))
			{
				string screen = w.Run("wait 2", "tap " + Start, "wait 3", "screen");
				Assert.Equal(coins, Shown(screen, "uig_top/txt_coin"));
				Assert.Equal(level.ToString(), Shown(screen, "uig_top/txt_lv"));
				Assert.Equal(exp, Status.LevelExp);
				Assert.Equal(medals, Board().Length);
			}
		}

		[Fact]
		public void NameLevelStageEnemyLevelCoinsAndMonstersReachTheCloud()
		{
			Server.Start();
			using (World w = new World("Title"))
			{
				FirstStart(w);
				Assert.Equal("Alice", Cloud("name"));
				Assert.Equal(1L, Cloud("monster/monster1/level"));
				w.Run("touch 360 900");
				Status.AddExp(new CryptInt(45));
				w.Run("wait 1");
				Assert.Equal(2L, Cloud("playerlevel"));
				Assert.Equal((long)MedalMng.GetMedalNum(), Cloud("freecoin"));

				Stage.StageLV = new CryptInt(5);
				EnemyMng.Damage(new CryptInt(100000), 0f);
				for (int i = 0; i < 60 * 60 && Stage.StageLV.val != 1; i++) Engine.Step();
				Assert.Equal(1L, Cloud("stage"));
				Assert.Equal(2L, Cloud("enemylv"));
			}
		}

		[Fact]
		public void ASaveRequestedDuringAWriteStartsOverSoTheBoardIsSavedAsRequested()
		{
			Server.Start();
			string data;
			int medals;
			using (World w = new World("Title"))
			{
				FirstStart(w);
				data = w.Data;
				FramesToSave(Path.Combine(data, "persistent", "tds.dat"));
				LocalFileMng.ReqGameDataSave();
				Engine.Step();	// the board is written first
				MedalMng.CreateRequestItem(new MedalMng.SRequestDat { Type = MedalMng.EReqType.EREQ_NORMAL });
				LocalFileMng.ReqGameDataSave();
				w.Run("frames 3");
				medals = Board().Length;
			}
			using (World w = new World("Title", data))
			{
				w.Run("wait 2", "tap " + Start, "wait 1");
				Assert.Equal(medals, Board().Length);
			}
		}

		[Fact]
		public void HudButtonsOpenTheShopMonsterListAndSummonAndUseTheMaelstromAndGimmickTimersShow()
		{
			Server.Start();
			using (World w = new World("Title"))
			{
				FirstStart(w);
				Assert.False(Engine.FindPath(Hud + "uig_bottom/btn_maelstrom").activeInHierarchy);
				GimmickMng.MaelStromGet();
				w.Run("frames 1", "tap " + Hud + "uig_bottom/btn_maelstrom");
				Assert.True(GimmickMng.IsMaelStromUse());

				GimmickMng.WallStart();
				string screen = w.Run("wait 1", "screen");
				Assert.Contains(Hud + "uig_effecacy/wall/EffecacyMedal(Clone)/icon: [image effecacy0]", screen);
				Assert.Matches("uig_effecacy/wall/EffecacyMedal\\(Clone\\)/time: \"00:[0-9]{2}\"", screen);

				w.Run("tap " + Hud + "uig_bottom/btn_shop");
				Assert.Equal(TouchManager.Focus.SHOP, TouchManager.GetFocus());
				Assert.NotEmpty(Engine.FindPath("TopUI/Canvas/windows").GetComponentsInChildren<ShopListController>());
				w.Run("back", "wait 1");
				Assert.Equal(TouchManager.Focus.GAME, TouchManager.GetFocus());

				w.Run("tap " + Hud + "uig_team/slot1/MonsterThumbnail(Clone)/view(Clone)/frame");
				Assert.NotEmpty(Engine.FindPath("TopUI/Canvas/windows").GetComponentsInChildren<MonsterListController>());
				w.Run("back", "wait 1");
				Assert.Equal(TouchManager.Focus.GAME, TouchManager.GetFocus());

				w.Run("tap " + Hud + "uig_bottom/btn_gacha");
				Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Gacha").isLoaded);
				Assert.False(Engine.FindPath(Hud.TrimEnd('/')).activeInHierarchy);
			}
		}
	}
}
