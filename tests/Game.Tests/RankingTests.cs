// The ranking event (J29-J31), run from the title through the start's scene builders against the
// game server stand-in: entry at start, the ranking button, intro, standings, points from damage,
// the result and reward after the event ends, and the ranking test screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	/// <summary>
	/// Plays the ranking event against the test game server. Server.Admin changes the event's state
	/// (bonus, ended, new), and Server.Game calls the game's endpoints directly to check what the
	/// client stored there. The server's state outlives each test, so every Admin change is undone
	/// in a finally. CurrentEvent and ServerPoint read the server, and SetEndTime moves the
	/// client's event end by reflection. The tests cover entry at start, the intro and standings,
	/// points from damage, the result and reward after the end, and the ranking test screen.
	/// </summary>
	public class RankingTests
	{
		const string Btn = Hud + "uig_middle/btn_ranking";
		const string UI = "TopUI/Canvas/RankingUI(Clone)/";
		const string Intro = UI + "uig_ranking_group/";
		const string Standings = UI + "uig_ranking_window/";
		/// <summary>
		/// The path keeps the space inside "uig_ranking_ result", which must match the object's
		/// name exactly.
		/// </summary>
		const string Result = UI + "uig_ranking_ result/";

		/// <summary>
		/// Admin with no arguments answers with the server's state as JSON, whose EventID is the
		/// open event.
		/// </summary>
		static int CurrentEvent() { return (int)JsonMapper.ToObject(Server.Admin())["EventID"]; }

		/// <summary>The user's points as the server holds them (GetRankingInfoList, unmasked with the key).</summary>
		static int ServerPoint(int userId)
		{
			// The listed points are masked by XOR with a key; the key is GetEncryptKey's Key XORed
			// with a fixed constant, and a second XOR with the key undoes the mask.
			int key = (int)Server.Game("Game/GetEncryptKey.php")["Key"] ^ 543210;
			foreach (JsonData u in Server.Game("Game/GetRankingInfoList.php", "UserID", userId.ToString())["RankingInfoList"])
				if ((int)u["userID"] == userId) return (int)u["point"] ^ key;
			// -1 means the user is not on the server's list.
			return -1;
		}

		static void SetEndTime(DateTime end)
		{
			// m_EventEndTime is a private instance field, so this works only while a
			// RankingManager exists in the scene.
			typeof(RankingManager).GetField("m_EventEndTime", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(UnityEngine.Object.FindObjectOfType<RankingManager>(), end);
		}

		//------------------------------------------------------------ J29
		[Fact]
		public void StartEntersTheOpenEventFirstTapShowsTheIntroThenTheStandings()
		{
			string data;
			using (World w = FromTitle("Rin"))
			{
				data = w.Data;
				string screen = w.Screen();
				// The start enters the open event without any tap.
				Assert.Equal(CurrentEvent(), RankingManager.entryEventID);
				Assert.Contains(Btn + ": [button]", screen);
				// The ef mark stays off while the event runs; the result tests expect it once the
				// event has ended.
				Assert.DoesNotContain(Btn + "/ef:", screen);

				// The first tap shows the intro, and its button leads on to the standings.
				screen = w.Run("tap " + Btn, "wait 0.5", "screen");
				Assert.Contains(Intro + "title/Text: \"Take on the battle!\"", screen);
				Assert.Contains(Intro + "rule/Text_02: \"Collect points by dealing damage to enemies!\"", screen);
				Assert.Contains(Intro + "mask/list/Reward1/Text_00: \"30000 coins\\n1 monsters\"", screen);
				Assert.Contains(Intro + "mask/list/Reward4/Text_number: \"11～\"", screen);
				Assert.Matches("Text_time: \"[0-9]+h [0-9]+m [0-9]+s left\"", screen);
				Assert.Contains(Intro + "btn0/Text: \"To ranking\"", screen);

				screen = w.Run("tap " + Intro + "btn0", "wait 0.5", "screen");
				Assert.Null(Engine.FindPath(UI + "uig_ranking_group"));
				int rank = RankingManager.myRankingInfo.ranking;
				Assert.Contains(Standings + "Text_my_ranking: \"Rank " + rank + "\"", screen);
				Assert.Contains(Standings + "mask/list/Rank" + rank + "/Text_name: \"Rin\"", screen);
				Assert.Contains(Standings + "event/Text: \"Now on\"", screen);
				// The server's group (me among them) and the 20 dummy users, ranked by points.
				List<RankingInfo> list = RankingManager.rankingInfoList;
				Assert.Equal(20, list.FindAll(r => r.userID >= 100000000).Count);
				Assert.Contains(list, r => r.userID == RankingManager.userID);
				// Ranks run 1, 2, 3 and so on with no gap, and the points never rise down the
				// list.
				for (int i = 0; i < list.Count; i++) Assert.Equal(i + 1, list[i].ranking);
				for (int i = 1; i < list.Count; i++) Assert.True(list[i - 1].point >= list[i].point);

				// Later taps open the standings; the reward tiers toggle below them.
				screen = w.Run("tap " + Standings + "btn_close", "tap " + Btn, "wait 0.5", "screen");
				Assert.Null(Engine.FindPath(UI + "uig_ranking_group"));
				Assert.Contains(Standings + "Text_my_ranking:", screen);

				Assert.DoesNotContain(Standings + "reward/", screen);
				// btn_reward toggles the reward tiers: shown, hidden, then shown again.
				Assert.Contains(Standings + "reward/mask/list/Reward2/Text_number: \"2～3\"", w.Run("tap " + Standings + "btn_reward", "screen"));
				Assert.DoesNotContain(Standings + "reward/", w.Run("tap " + Standings + "btn_reward", "screen"));
				Assert.Contains(Standings + "reward/mask/list/Reward3/prize/00/Text: \"×1\"", w.Run("tap " + Standings + "btn_reward", "screen"));
				w.Run("tap " + Standings + "btn_close");
				Assert.Null(Engine.FindPath(UI + "uig_ranking_window"));
				Assert.Empty(Engine.Errors);
			}
			// The entry was saved: the next start reads it with the game data, before any server answer.
			using (World w = new World("Title", data))
			{
				w.Run("wait 2", "tap " + TitleStart);
				// Until polls for up to 5 seconds until the ranking screen's controller exists.
				Until(() => UnityEngine.Object.FindObjectOfType<RankingMain>() != null, 5f);
				Assert.Equal(CurrentEvent(), RankingManager.entryEventID);
				// The restart goes straight to the standings, because the saved entry counts the
				// intro as seen.
				Assert.Contains(Standings + "Text_my_ranking:", w.Run("wait 2", "tap " + Btn, "wait 0.5", "screen"));
			}
		}

		[Fact]
		public void DamageToTheBossAddsPointsTimesTheBonusRateSentEveryFiveSeconds()
		{
			// Monster 10 in the team earns 1.5 times the points (the bonus is read at entry); the damage
			// is 1.5 times too, and the boss's HP bar falls by the same rate as its HP.
			World w;
			// The bonus is read when the event is entered at the start, so it is set only around
			// FromTitle and cleared even if the start fails.
			Server.Start();
			try
			{
				Server.Admin("bonus", "150:150");
				w = FromTitle("Pointer");
			}
			finally { Server.Admin("bonus", ""); }
			using (w)
			{
				MonsterStatus.AddMonsterList(new CryptInt(150), new CryptInt(1), true);
				Assert.Equal(1.5f, RankingManager.bonusRate);
				// With no damage dealt, four seconds give no points, either in the client or on
				// the server.
				w.Run("wait 4");
				Assert.Equal(0, RankingManager.point);
				Assert.Equal(0, ServerPoint(RankingManager.userID));

				// Three pocketed medals make one hit on the boss.
				for (int i = 0; i < 3; i++) w.Run("hit " + Medals + "Medal(Clone) pocket");
				int hp = EnemyMng.GetEnemyDat().GetHP().val;
				// Until waits up to 10 seconds for the boss's HP to change.
				Until(() => EnemyMng.GetEnemyDat().GetHP().val != hp, 10f);
				int dmg = (int)MonsterTbl.Instance.GetBaseStateData(1, 1).WeakAtkBase;
				// The points and the HP lost are the same: the weak hit times 1.5, computed in
				// integers as dmg * 3 / 2.
				Assert.Equal(dmg * 3 / 2, hp - EnemyMng.GetEnemyDat().GetHP().val);
				Assert.Equal(dmg * 3 / 2, RankingManager.point);
				// Points are sent every five seconds, so after five more the server holds the same
				// value.
				w.Run("wait 5");
				Assert.Equal(dmg * 3 / 2, ServerPoint(RankingManager.userID));
				Assert.Equal("170", w.Shown(Hud + "uig_enemy/txt_hp"));	// the wolf's 200 less 1.5 x its weak hit of 20
				// The gauge shows the HP's share: 170 of 200 is 0.85.
				Assert.Equal("[image gauge 0.85]", w.Shown(Hud + "uig_enemy/gauge_hp"));
			}
		}

		//------------------------------------------------------------ J30
		[Fact]
		public void AfterTheEventEndsTheMarkLightsTheResultShowsTheTierAndClaimingPaysAndLeaves()
		{
			using (World w = FromTitle("Winner"))
			{
				int id = RankingManager.userID;
				try
				{
					Server.Admin("ended", "1");
					// Once the server reports the event ended, the client lights the button's ef
					// mark within 5.5 seconds.
					Assert.Contains(Btn + "/ef: [image ef]", w.Run("wait 5.5", "screen"));

					string screen = w.Run("tap " + Btn, "wait 0.5", "screen");
					int rank = RankingManager.myRankingInfo.ranking;
					int coins = 0;
					// The coin reward is the sum of every coin row for the player's rank.
					foreach (EventRewardCoinMast c in RankingRewardTbl.Instance.GetEventRewardCoin(rank)) coins += c.coinNum;
					EventRewardMonsterMast monster = RankingRewardTbl.Instance.GetEventRewardMonster(rank)[0];
					Assert.Contains(Result + "Text_number: \"" + rank + "\"", screen);
					Assert.Contains(Result + "null/Text_01: \"You placed " + rank + " of " + RankingManager.rankingInfoList.Count + "!\"", screen);
					Assert.Contains(Result + "uig_ranking_reward/Text_00: \"" + coins + " coins\\n1 monsters\"", screen);
					Assert.Contains(Result + "uig_ranking_reward/prize/00: [image rarity" + monster.rarity + "]", screen);

					// Sums the levels of all owned monsters of the reward's rarity, so the reward
					// monster adds exactly 1, whether it is new or levels up.
					Func<int> levels = () => MonsterStatus.GetMonsterList().FindAll(m => MonsterTbl.Instance.GetData(m.MonsterID.val).Rarity == monster.rarity).ConvertAll(m => m.Level.val).Sum();
					int before = levels();
					screen = w.Run("tap " + Result + "btn0", "frames 30", "screen");
					Assert.Null(Engine.FindPath(UI + "uig_ranking_ result"));
					// The claim starts a jackpot shower as the last entry on the shower list, with
					// up to 100 fewer coins than the reward.
					Shower jackpot = ShowerMng.GetShowerList[ShowerMng.GetShowerList.Count - 1].GetComponent<Shower>();
					Assert.True(jackpot.JackpotFlg);
					Assert.InRange(jackpot.ShowerNum, coins - 100, coins);
					Assert.True(screen.Contains("MonsterAcquisition(Clone)") || screen.Contains("MonsterComposition(Clone)"));
					Assert.Equal(before + 1, levels());
					Assert.DoesNotContain(Btn, screen);
					// Claiming ends the entry: the button goes, entryEventID is -1 and the server
					// marks the reward as taken.
					Assert.Equal(-1, RankingManager.entryEventID);
					Assert.True((bool)Server.Game("Game/CheckEventReward.php", "UserID", id.ToString())["Reward"]);
				}
				finally { Server.Admin("new", "1", "minutesLeft", "1380"); }
				Assert.Empty(Engine.Errors);
			}
		}

		// The device's clock passing the end with the intro open: the countdown stops at zero (it threw
		// for want of the standings' event text); the result then shows each reward monster's count on
		// its own icon (all counts went to the first icon).
		[Fact]
		public void EndTimePassingWithTheIntroOpenStopsTheCountdownAndTheResultCountsEachMonster()
		{
			using (World w = FromTitle("Clock"))
			{
				w.Run("tap " + Btn, "wait 0.5");
				// Moving the end one second into the past makes the open intro's countdown reach
				// its end.
				SetEndTime(DateTime.Now.AddSeconds(-1));
				Assert.Contains(Intro + "Text_time: \"0h 0m 0s left\"", w.Run("frames 2", "screen"));
				Assert.Empty(Engine.Errors);

				FieldInfo table = typeof(RankingRewardTbl).GetField("rewardMonsterTbl", BindingFlags.Instance | BindingFlags.NonPublic);
				List<EventRewardMonsterMast> rows = new List<EventRewardMonsterMast>((EventRewardMonsterMast[])table.GetValue(RankingRewardTbl.Instance));
				// A row for each reward ID from 1 to 4 gives the player's tier, whichever it is, a
				// second monster row of rarity 1 with 2 monsters.
				for (int id = 1; id <= 4; id++) rows.Add(new EventRewardMonsterMast { rewardID = id, rarity = 1, monsterNum = 2 });
				table.SetValue(RankingRewardTbl.Instance, rows.ToArray());

				string screen = w.Run("tap " + Intro + "btn_close", "screen");
				Assert.Contains(Btn + "/ef: [image ef]", screen);
				screen = w.Run("tap " + Btn, "wait 0.5", "screen");
				Assert.Contains(Result + "uig_ranking_reward/Text_00: \"", screen);
				Assert.Contains(Result + "uig_ranking_reward/prize/00/Text: \"×1\"", screen);
				Assert.Contains(Result + "uig_ranking_reward/prize/00(Clone): [image rarity1]", screen);
				// Each row's count shows on its own icon: the first shows ×1 and the added one ×2,
				// so 3 monsters in all.
				Assert.Contains(Result + "uig_ranking_reward/prize/00(Clone)/Text: \"×2\"", screen);
				Assert.Contains("\\n3 monsters\"", screen);
				Assert.Empty(Engine.Errors);
			}
		}

		//------------------------------------------------------------ J31
		[Fact]
		public void RankingTestScreenCreatesDeletesEntersFinishesSendsDummiesAndGoesBack()
		{
			// D is the ranking test screen's canvas prefix.
			const string D = "DebugCanvas/";
			using (World w = FromTitle("Debugger"))
			{
				string screen = w.Run("tap GameDebug/Buttons/Ranking", "screen");
				Assert.Equal("RankingTest", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
				Assert.Contains(D + "UserInfo: \"UserID : " + RankingManager.userID + "\\nName : Debugger\\nランキング開催中\\nランキング参加中\\nPoint : 0\"", screen);
				Assert.DoesNotContain(D + "CreateUserInfo", screen);

				// Deleting the data resets the user ID to -1, shows the create form and hides the
				// entry button.
				screen = w.Run("tap " + D + "DeleteData/Button", "screen");
				Assert.Contains(D + "UserInfo: \"UserID : -1\\nName : \\nランキング開催中\\n\"", screen);
				Assert.Contains(D + "CreateUserInfo/InputField: [field \"\"]", screen);
				Assert.DoesNotContain(D + "EntryRanking", screen);

				// A typed name and a tap create a new user on the server, after which the entry
				// button appears.
				screen = w.Run("type " + D + "CreateUserInfo/InputField Tester", "tap " + D + "CreateUserInfo/Button", "wait 0.5", "screen");
				Assert.NotEqual(-1, RankingManager.userID);
				Assert.Contains("\\nName : Tester\\n", screen);
				Assert.Contains(D + "EntryRanking/Button: [button]", screen);

				screen = w.Run("tap " + D + "EntryRanking/Button", "wait 0.5", "screen");
				Assert.Equal(CurrentEvent(), RankingManager.entryEventID);
				Assert.Contains("ランキング参加中", screen);
				Assert.Contains(D + "FinishRanking/Button: [button]", screen);

				// Finishing clears the entry to -1 and the status line changes.
				screen = w.Run("tap " + D + "FinishRanking/Button", "screen");
				Assert.Equal(-1, RankingManager.entryEventID);
				Assert.Contains("ランキング未開催", screen);

				int users = Server.Game("Game/GetUserInfoList.php")["UserInfoList"].Count;
				w.Run("tap " + D + "CreateDummyUser/Button", "wait 0.5");
				// At least 20 more users must exist after the tap; other tests can add users too,
				// so the check is not exact.
				Assert.True(users + 20 <= Server.Game("Game/GetUserInfoList.php")["UserInfoList"].Count);

				w.Run("tap " + D + "Back/Button", "frames 2");
				Assert.Equal("MainGame", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
				// The game screen saves again; nothing threw on the way.
				string save = System.IO.Path.Combine(Application.persistentDataPath, "tds.dat");
				// The save file is deleted first, so its return within 5.5 seconds shows that the
				// game screen saves again after the way back.
				System.IO.File.Delete(save);
				w.Run("wait 5.5");
				Assert.True(System.IO.File.Exists(save));
				Assert.Empty(Engine.Errors);
			}
		}
	}
}
