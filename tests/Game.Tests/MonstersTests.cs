// Monsters (J19-J21): gaining a monster (acquisition, level-up and max-level popups in a queue),
// the monster list opened from the HUD (filter, sorts, team slot) and the monster detail scene,
// run through the start's scene builders and commands.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	/// <summary>
	/// Checks gaining monsters, the monster list opened from a team slot and the monster detail
	/// scene. The tests start from MainGame directly through Game, or from the title. Monsters are
	/// gained through Gain or by pocketing a statue, and SetLevel changes a monster's stored level
	/// and attack before a list is sorted. Each gain's popup is queued behind the one on screen,
	/// and a touch at the screen centre closes the front one. The tests check the popup order,
	/// slots, focus, save file, cloud values, list order and that Engine.Errors stays empty.
	/// </summary>
	public class MonstersTests
	{
		/// <summary>
		/// The slot's index is appended between Slot and Thumb, so Slot + 1 + Thumb + "frame" gives
		/// the path of slot1's thumbnail frame.
		/// </summary>
		const string Slot = Hud + "uig_team/slot";
		const string Thumb = "/MonsterThumbnail(Clone)/view(Clone)/";
		const string Acq = "TopUI/Canvas/MonsterAcquisition(Clone)/acquisition(Clone)/null/";
		const string Comp = "TopUI/Canvas/MonsterComposition(Clone)/composition(Clone)/null/";
		const string List = "TopUI/Canvas/windows/MonsterList(Clone)/MonsterListWindow(Clone)/null/";
		/// <summary>
		/// Plate names a plate without an index; tests use it once a filter leaves one monster or
		/// when only one is listed.
		/// </summary>
		const string Plate = List + "mask/list/MonsterPlate(Clone)/plate(Clone)/";
		const string Desc = "MonsterDescription/MonsterDescriptionView(Clone)/null/";
		const string Model = "MonsterDescription/MonsterDescriptionController(Clone)/MonsterDescriptionModel(Clone)/MonsterMain(Clone)";

		static World Game()
		{
			World w = new World("MainGame");
			// A second of waiting lets the scene finish starting before a test acts.
			w.Run("wait 1");
			return w;
		}

		/// <summary>MainGame with Horse and Bird gained, their popups closed (the list: Horse, Bird, Wolf).</summary>
		static World WithHorseAndBird()
		{
			World w = Game();
			Gain(3);
			Gain(2);
			// Horse and Bird each queue an acquisition popup; two frames let the first appear, and
			// each touch and wait closes one popup.
			w.Run("frames 2", "touch 360 640", "wait 1", "touch 360 640", "wait 1");
			return w;
		}

		/// <summary>A statue of the monster falls into the pocket area and is pocketed (Statue.Pocket).</summary>
		static string PocketStatue(World w, int monsterId)
		{
			// The statue's prefab is chosen by the monster's base type, so Statue3(Clone) and the
			// like must match BaseType.
			int type = MonsterTbl.Instance.GetData(monsterId).BaseType;
			MedalMng.ReqForceItem((int)MedalMng.EExeType.EXE_POCKET, (int)MedalMng.EReqType.EREQ_STATUE, type, monsterId);
			// Two frames let the forced statue appear, the hit drops it into the pocket and six
			// frames let the gain's popup open before the screen is read.
			return w.Run("frames 2", "hit " + Medals + "Statue" + type + "(Clone) pocket", "frames 6", "screen");
		}

		/// <summary>A monster gained as the summon, the shop and the ranking reward do it.</summary>
		static void Gain(int monsterId) { MonsterStatus.ReqMonster(new CryptInt(monsterId), new CryptInt(1)); }

		static void SetLevel(int monsterId, int level, int atk)
		{
			// The info is read, changed and written back with SetMonsterInfo, so the change
			// reaches the stored monster.
			MonsterStatus.SInfo info = MonsterStatus.GetMonsterInfo(new CryptInt(monsterId));
			info.Level.val = level;
			info.Atk.val = atk;
			MonsterStatus.SetMonsterInfo(info);
		}

		static string Sprite(string path) { return Engine.FindPath(path).GetComponent<Image>().sprite.name; }

		/// <summary>The names on the list's plates, top to bottom.</summary>
		static string Plates()
		{
			List<string> names = new List<string>();
			// The plates are read in child order, which is the order shown on the list.
			foreach (Transform plate in Engine.FindPath(List + "mask/list").transform)
				names.Add(plate.Find("plate(Clone)/name").GetComponent<Text>().text);
			// An empty list gives an empty string, which the filter test expects for tgl_1.
			return string.Join(",", names);
		}

		[Fact]
		public void GainedMonstersQueueAcquisitionAndLevelUpPopups()
		{
			using (World w = FromTitle("Mia"))
			{
				Engine.Errors.Clear();	// the title's own are J1's
				// The start's team holds the wolf (mt1) in slot 0.
				Assert.Equal("mt1", Sprite(Slot + 0 + Thumb + "monster"));

				string screen = PocketStatue(w, 3);
				Assert.Contains(Acq + "name: \"Horse\"", screen);
				Assert.Contains(Acq + "atk/Text: \"150\"", screen);
				Assert.Contains(Acq + "skill/skill0: [image skill2]", screen);
				Assert.Contains(Acq + "thumb" + Thumb + "monster: [image mt3]", screen);
				// A newly gained monster also fills the next free team slot, here slot 1.
				Assert.Contains(Slot + 1 + Thumb + "monster: [image mt3]", screen);
				Assert.Equal(TouchManager.Focus.MONSTERGETBOX, TouchManager.GetFocus());
				// The gain is saved at once: the save file exists and the cloud holds the horse at
				// level 1.
				Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "cdlk.dat")));
				Assert.Equal(1L, Cloud("monster/monster3/level"));

				// The same monster's statue and a new one wait behind the open popup.
				PocketStatue(w, 3);
				Gain(2);
				w.Run("frames 6");
				Assert.True(w.Active(Acq + "name"));
				Assert.False(w.Active(Comp + "name"));

				// The first touch shows the second horse as a level-up from 1 to 2, saved locally
				// and in the cloud.
				screen = w.Run("touch 360 640", "wait 1", "screen");
				Assert.DoesNotContain(Acq, screen);
				Assert.Contains(Comp + "level_up: [image level_up]", screen);
				Assert.DoesNotContain("level_max", screen);
				Assert.Contains(Comp + "name: \"Horse\"", screen);
				Assert.Contains(Comp + "lv/before: \"1\"", screen);
				Assert.Contains(Comp + "lv/after: \"2\"", screen);
				Assert.Equal(2, MonsterStatus.GetMonsterInfo(new CryptInt(3)).Level.val);
				Assert.Equal(2L, Cloud("monster/monster3/level"));

				// The second touch shows the bird's acquisition, and the bird takes slot 2.
				screen = w.Run("touch 360 640", "wait 1", "screen");
				Assert.DoesNotContain(Comp, screen);
				Assert.Contains(Acq + "name: \"Bird\"", screen);
				Assert.Contains(Slot + 2 + Thumb + "monster: [image mt2]", screen);

				// The third touch empties the queue and gives the focus back to the game, with
				// three monsters owned.
				screen = w.Run("touch 360 640", "wait 1", "screen");
				Assert.DoesNotContain(Acq, screen);
				Assert.Equal(TouchManager.Focus.GAME, TouchManager.GetFocus());
				Assert.Equal(3, MonsterStatus.GetMonsterList().Count);
				Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
			}
		}

		[Fact]
		public void MonsterAtMaxLevelGivesCoinsWhenItsPopupCloses()
		{
			using (World w = Game())
			{
				// Level 20 is treated as the maximum: another copy shows level_max, adds attack
				// and leaves the level at 20.
				SetLevel(1, 20, 500);
				int coins = MedalMng.GetMedalNum();

				Gain(1);
				string screen = w.Run("frames 6", "screen");
				Assert.Contains(Comp + "level_max: [image level_max]", screen);
				Assert.Contains(Comp + "text/atk: \"+100\"", screen);
				Assert.DoesNotContain(Comp + "text/icon_coin/Text_00", screen);
				// The max-level coins are held back while the popup is open and paid only when it
				// closes: exactly 100.
				Assert.Equal(coins, MedalMng.GetMedalNum());

				w.Run("touch 360 640", "wait 1");
				Assert.False(w.Active(Comp + "name"));
				Assert.Equal(coins + 100, MedalMng.GetMedalNum());
				Assert.Equal(20, MonsterStatus.GetMonsterInfo(new CryptInt(1)).Level.val);
			}
		}

		[Fact]
		public void MonsterListFromTheHudFiltersSortsAndPutsAMonsterIntoTheSlot()
		{
			using (World w = WithHorseAndBird())
			{
				Assert.Equal(TouchManager.Focus.GAME, TouchManager.GetFocus());

				// Tapping a slot's frame opens the list, whose first tab, tgl_0, lists all
				// monsters.
				string screen = w.Run("tap " + Slot + 1 + Thumb + "frame", "screen");
				Assert.Contains(List + "title/Text_00: \"Monsters\"", screen);
				Assert.Contains(List + "tab/tgl_0: [toggle on]", screen);
				Assert.Contains(List + "mask/list/MonsterPlate(Clone)[1]/plate(Clone)/btn_decide/Text: \"Set\"", screen);
				Assert.Equal("Horse,Bird,Wolf", Plates());

				// Each tab filters the list: tgl_3 keeps the bird, tgl_6 the wolf and tgl_1
				// nothing, and tgl_0 brings all three back.
				w.Run("tap " + List + "tab/tgl_3");
				Assert.Equal("Bird", Plates());
				w.Run("tap " + List + "tab/tgl_6");
				Assert.Equal("Wolf", Plates());
				w.Run("tap " + List + "tab/tgl_1");
				Assert.Equal("", Plates());
				w.Run("tap " + List + "tab/tgl_0");
				Assert.Equal("Horse,Bird,Wolf", Plates());

				// A sort acts only while its panel is open; each closes the panel.
				w.Run("tap " + List + "sort/btn_id");
				Assert.Equal("Horse,Bird,Wolf", Plates());
				// The wolf now stands at level 5 with attack 200, the bird at level 3 with attack
				// 100, and the horse stays at level 1 with attack 150.
				SetLevel(1, 5, 200);
				SetLevel(2, 3, 100);
				w.Run("tap " + List + "btn_sort", "tap " + List + "sort/btn_level");
				// The level sort is descending: 5, 3, 1.
				Assert.Equal("Wolf,Bird,Horse", Plates());
				w.Run("tap " + List + "btn_sort", "tap " + List + "sort/btn_rarity");
				Assert.StartsWith("Horse,", Plates());
				w.Run("tap " + List + "btn_sort", "tap " + List + "sort/btn_atk");
				// The attack sort is descending: wolf 200, horse 150, bird 100.
				Assert.Equal("Wolf,Horse,Bird", Plates());
				w.Run("tap " + List + "btn_sort", "tap " + List + "sort/btn_id");
				Assert.Equal("Horse,Bird,Wolf", Plates());

				// Bird (slot 2) goes into slot 1; Horse takes Bird's place.
				w.Run("tap " + List + "tab/tgl_3", "tap " + Plate + "btn_decide", "wait 1");
				Assert.False(w.Active(List + "title"));
				Assert.Equal(TouchManager.Focus.GAME, TouchManager.GetFocus());
				Assert.Equal(2, MonsterStatus.GetSlotMonster(1).MonsterID.val);
				Assert.Equal(3, MonsterStatus.GetSlotMonster(2).MonsterID.val);
				Assert.Equal("mt2", Sprite(Slot + 1 + Thumb + "monster"));
				Assert.Equal("mt3", Sprite(Slot + 2 + Thumb + "monster"));

				// The back key closes the list without asking through a message window.
				w.Run("tap " + Slot + 3 + Thumb + "frame", "back", "wait 1");
				Assert.False(w.Active(List + "title"));
				Assert.Null(Engine.FindPath("UIMessageWindow/CommonMessageWindow(Clone)"));
				w.Run("tap " + Slot + 3 + Thumb + "frame", "tap " + List + "btn_close", "wait 1");
				Assert.False(w.Active(List + "title"));
				Assert.Equal(TouchManager.Focus.GAME, TouchManager.GetFocus());
				Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
			}
		}

		[Fact]
		public void ListSortsKeepTheOrderOfEqualMonsters()
		{
			using (World w = WithHorseAndBird())
			{

				// Bird and Wolf are equal in rarity and level: opening the list again or sorting by
				// level keeps them where the rarity order put them.
				w.Run("tap " + Slot + 0 + Thumb + "frame");
				Assert.Equal("Horse,Bird,Wolf", Plates());
				w.Run("tap " + List + "btn_close", "wait 1", "tap " + Slot + 0 + Thumb + "frame");
				Assert.Equal("Horse,Bird,Wolf", Plates());
				w.Run("tap " + List + "btn_sort", "tap " + List + "sort/btn_level");
				Assert.Equal("Horse,Bird,Wolf", Plates());
			}
		}

		[Fact]
		public void TheBaseTableReadsTheSameOnADeviceWithCommaDecimals()
		{
			System.Globalization.CultureInfo was = System.Globalization.CultureInfo.CurrentCulture;
			// German culture writes decimals with a comma, so the table's value reads as 1.5 only
			// if it is parsed without the current culture.
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				using (World w = new World())
					Assert.Equal(1.5f, MonsterTbl.Instance.GetBaseData(1).CameraRadius);
			}
			finally { System.Globalization.CultureInfo.CurrentCulture = was; }
		}

		[Fact]
		public void DetailFromAPlateShowsTheMonsterTurnsItsModelOpensSkillHelpAndCloses()
		{
			using (World w = Game())
			{
				// Slot 0 holds the wolf, the only monster listed; its description button loads the
				// detail scene within 30 frames.
				string screen = w.Run("tap " + Slot + 0 + Thumb + "frame", "tap " + Plate + "btn_description", "frames 30", "screen");
				Assert.True(SceneManager.GetSceneByName("MonsterDescription").isLoaded);
				Assert.Contains(Desc + "title/Text_00: \"Monster details\"", screen);
				Assert.Contains(Desc + "name: \"Wolf\"", screen);
				Assert.Contains(Desc + "atk/Text: \"100\"", screen);
				Assert.Contains(Desc + "skill/skill0: [image skill6]", screen);
				Assert.Contains(Desc + "thumb" + Thumb + "monster: [image mt1]", screen);
				Assert.Contains(Desc + "choice/image: [image choice]", screen);
				Assert.Equal(Color.red, Engine.FindPath(Desc + "choice/image").GetComponent<Image>().color);
				Assert.Equal(TouchManager.Focus.MONSTERSYOUSAI, TouchManager.GetFocus());
				// The game camera is off while the detail is shown and is turned back on when it
				// closes.
				Assert.False(GameCamera.GetGameCamera().gameObject.activeSelf);

				// A drag to the right turns the model; once the pointer is up it stays.
				// (The wolf stands at X -90, Y 200, as MonsterDescriptionController places its type.)
				Transform model = Engine.FindPath(Model).transform;
				Assert.Equal(200f, model.eulerAngles.y, 1);
				// A drag of 100 pixels to the right takes the model's Y from 200 to 140 degrees.
				w.Run("drag 300 600 400 600");
				Assert.Equal(140f, model.eulerAngles.y, 1);
				// Ten more frames with the pointer up must leave the angle at 140, so the turn has
				// no drift.
				Engine.Frames(10);
				Assert.Equal(140f, model.eulerAngles.y, 1);

				screen = w.Run("tap " + Desc + "btn_skill", "screen");
				Assert.Contains("MonsterDescription/Help(Clone)/HelpWindow(Clone)/null/mask/list/HelpList(Clone)/helpSkillNameText", screen);
				// The skill button opens the help with its skill tab, btn_icon4, already selected.
				Assert.True(Engine.FindPath("MonsterDescription/Help(Clone)/HelpWindow(Clone)/null/tab/btn_icon4").GetComponent<Toggle>().isOn);
				Assert.Equal(TouchManager.Focus.HELP, TouchManager.GetFocus());
				w.Run("tap MonsterDescription/Help(Clone)/HelpWindow(Clone)/null/btn_close", "wait 1");
				Assert.Null(Engine.FindPath("MonsterDescription/Help(Clone)"));
				Assert.Equal(TouchManager.Focus.MONSTERSYOUSAI, TouchManager.GetFocus());

				// OK unloads the detail scene and gives the focus back to the monster list.
				w.Run("tap " + Desc + "btn_ok", "frames 2");
				Assert.False(SceneManager.GetSceneByName("MonsterDescription").isLoaded);
				Assert.True(GameCamera.GetGameCamera().gameObject.activeSelf);
				Assert.Equal(TouchManager.Focus.MONSTERLIST, TouchManager.GetFocus());
				Assert.Equal("Wolf", Plates());

				// The back key closes the detail as well, and then the list.
				w.Run("tap " + Plate + "btn_description", "frames 2", "back", "frames 2");
				Assert.False(SceneManager.GetSceneByName("MonsterDescription").isLoaded);
				Assert.True(w.Active(List + "title"));
				w.Run("back", "wait 1");
				Assert.False(w.Active(List + "title"));
				Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
			}
		}
	}
}
