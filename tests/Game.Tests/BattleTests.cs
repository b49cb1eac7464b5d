// The battle (J15-J18), run in scene MainGame through the start's scene builders: the stage loop,
// skill attacks from monster medals, weak attacks from pockets, the player level.
using System.Collections.Generic;
using Firebase.Database;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BattleTests
	{
		const string Hud = "TopUI/Canvas/GameUI/";
		const string Medals = "MedalMng/MedalParent/";

		// World.ResetStatics' TypeInitializer.Invoke doesn't run a static constructor again on .NET 10
		// (TimeMng's scales, the tables' instances); until World does it, they run again here.
		static World Fresh(string scene)
		{
			World w = new World();
			foreach (System.Type t in typeof(MedalMng).Assembly.GetTypes())
			{
				if (t.ContainsGenericParameters || t.TypeInitializer == null || (t.Namespace != null && t.Namespace.StartsWith("UnityEngine"))) continue;
				System.Reflection.Emit.DynamicMethod m = new System.Reflection.Emit.DynamicMethod("cctor", null, System.Type.EmptyTypes, t.Module, true);
				System.Reflection.Emit.ILGenerator il = m.GetILGenerator();
				il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
				il.Emit(System.Reflection.Emit.OpCodes.Ret);
				((System.Action)m.CreateDelegate(typeof(System.Action)))();
			}
			if (scene != null) Engine.LoadSceneNow(scene);
			return w;
		}

		/// <summary>MainGame with its first boss in place (the entrance takes about 7 s).</summary>
		static World Game(params int[] team)
		{
			World w = Fresh("MainGame");
			w.Run("frames 2");
			foreach (int id in team) MonsterStatus.AddMonsterList(new CryptInt(id), new CryptInt(1), true);
			w.Run("wait 8");
			Assert.True(EnemyMng.IsEnemySetting());
			return w;
		}

		static Enemy Boss { get { return EnemyMng.GetEnemyDat(); } }

		static void SetBossHp(int hp)
		{
			Boss.EnemyMaxHP = new CryptInt(hp);
			Boss.EnemyHP = new CryptInt(hp);
		}

		/// <summary>What the screen shows at a path (a text's value, an image's name and fill).</summary>
		static string Shown(World w, string path)
		{
			foreach (string line in w.Screen().Split('\n'))
				if (line.StartsWith(path + ": ")) return line.Substring(path.Length + 2).Trim().Trim('"');
			return null;
		}

		/// <summary>Monster medal No (team slot No-1) dropped into the front as MedalMng drops a
		/// reserved prize, then pocketed.</summary>
		static void PocketMonsterMedal(World w, int no)
		{
			MedalMng.ReqForceItem((int)MedalMng.EExeType.EXE_POCKET, (int)MedalMng.EReqType.EREQ_MONSTER, no - 1, 0);
			w.Run("frames 1", "hit " + Medals + "MonsterMedal" + no + "(Clone) pocket");
		}

		/// <summary>Runs frames and returns the boss's HP losses in the order they came, with their times.</summary>
		static List<KeyValuePair<float, int>> Hits(float seconds)
		{
			List<KeyValuePair<float, int>> hits = new List<KeyValuePair<float, int>>();
			int last = Boss.GetHP().val;
			for (int i = 0; i < seconds * 60; i++)
			{
				Engine.Step();
				int hp = Boss == null ? last : Boss.GetHP().val;
				if (hp != last) hits.Add(new KeyValuePair<float, int>(Time.time, last - hp));
				last = hp;
			}
			return hits;
		}

		/// <summary>The range a skill's hit lands in against the boss (DamageCalc: attack, skill
		/// amplification, type matchup, ±4% and the skill's own spread; the boss has no guard).</summary>
		static void AssertSkillDamage(int monsterId, float matchup, int dmg)
		{
			MonsterData m = MonsterTbl.Instance.GetData(monsterId);
			SSkillData skill = SkillTbl.Instance.GetDataFromIndex(m.AtkSkill);
			float baseDmg = MonsterTbl.Instance.GetBaseStateData(monsterId, 1).AtkBase * (1f + skill.GetOpt1()[0] / 10000f) * matchup;
			float spread = skill.GetOpt1()[1] / 10000f;
			Assert.InRange(dmg, (int)(baseDmg * 0.96f * (1f - spread)), (int)(baseDmg * 1.04f * (1f + spread)) + 1);
		}

		[Fact]
		public void MonsterMedalSummonsCutsInMovesTheCameraAndLowersTheBossHpOnTheHud()
		{
			using (World w = Game())
			{
				Assert.Equal("Wolf", Shown(w, Hud + "uig_enemy/txt_name"));
				Assert.Equal("200", Shown(w, Hud + "uig_enemy/txt_hp"));
				Vector3 normal = GameCamera.GetBattleCamera().transform.position;

				PocketMonsterMedal(w, 1);
				w.Run("wait 1.1");
				Assert.NotNull(PlayerMonsterMng.ActiveMonster);
				Assert.Equal("Bite", Shown(w, "BattleUI/CutIn/name"));
				Assert.Equal("Bite", Shown(w, Hud + "uig_skill/Text"));
				w.Run("wait 0.8");
				Assert.Null(Shown(w, "BattleUI/CutIn/name"));
				Assert.NotEqual(normal, GameCamera.GetBattleCamera().transform.position);

				List<KeyValuePair<float, int>> hits = Hits(3);
				Assert.Single(hits);
				AssertSkillDamage(1, 1f, hits[0].Value);
				Assert.Null(PlayerMonsterMng.ActiveMonster);
				Assert.Equal(normal, GameCamera.GetBattleCamera().transform.position);
				Assert.Equal((200 - hits[0].Value).ToString(), Shown(w, Hud + "uig_enemy/txt_hp"));
				Assert.Equal(((200 - hits[0].Value) / 200f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
					Shown(w, Hud + "uig_enemy/gauge_hp").Split(' ')[2].TrimEnd(']'));
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void SkillDamageFollowsTheTypeMatchupAndABreathShowsItsEffect()
		{
			// The boss is a wolf (group 2): a buffalo (group 1) hits it 1.5 times, a dragon (group 0) 0.75 times.
			using (World w = Game(6, 5))
			{
				SetBossHp(10000);
				PocketMonsterMedal(w, 2);
				List<KeyValuePair<float, int>> hits = Hits(6);
				Assert.Single(hits);
				AssertSkillDamage(6, 1.5f, hits[0].Value);

				PocketMonsterMedal(w, 3);
				for (int i = 0; i < 240 && GameObject.Find("BattleEffect(Clone)") == null; i++) Engine.Step();
				Assert.Equal(10000 - hits[0].Value, Boss.GetHP().val);
				Assert.NotNull(GameObject.Find("BattleEffect(Clone)"));
				hits = Hits(4);
				Assert.Single(hits);
				AssertSkillDamage(5, 0.75f, hits[0].Value);
			}
		}

		[Fact]
		public void ComboAndContinuumSkillsHitThreeTimes()
		{
			// Bird: claw combo (a hit, then two more by its combo timer); horse: charge (3 attacks in a row).
			using (World w = Game(2, 3))
			{
				SetBossHp(10000);
				PocketMonsterMedal(w, 2);
				Assert.Equal(3, Hits(8).Count);
				Assert.Null(PlayerMonsterMng.ActiveMonster);
				PocketMonsterMedal(w, 3);
				Assert.Equal(3, Hits(8).Count);
			}
		}

		[Fact]
		public void PocketsFillTheWeakGaugeUntilAWeakAttackHitsTheBoss()
		{
			// The wolf's gauge holds 3 pockets; its weak attack hits with its WeakAtkBase.
			using (World w = Game())
			{
				w.Run("hit " + Medals + "Medal(Clone) pocket");
				Assert.Equal("[image gauge 0.33]", Shown(w, Hud + "uig_team/gauge_weak0"));
				w.Run("hit " + Medals + "Medal(Clone) pocket");
				Assert.Equal("[image gauge 0.67]", Shown(w, Hud + "uig_team/gauge_weak0"));
				w.Run("hit " + Medals + "Medal(Clone) pocket");
				Assert.Equal("[image gauge 0.00]", Shown(w, Hud + "uig_team/gauge_weak0"));
				Assert.NotNull(PlayerMonsterMng.ActiveMonster);

				List<KeyValuePair<float, int>> hits = Hits(5);
				Assert.Single(hits);
				Assert.Equal((int)MonsterTbl.Instance.GetBaseStateData(1, 1).WeakAtkBase, hits[0].Value);
				Assert.Equal((200 - hits[0].Value).ToString(), Shown(w, Hud + "uig_enemy/txt_hp"));
				Assert.Null(PlayerMonsterMng.ActiveMonster);
			}
		}

		[Fact]
		public void GroupedWeakAttacksLandOneAfterAnother()
		{
			// Six pockets during the boss's entrance queue two weak attacks of the wolf: one summon, two
			// hits 0.2 s apart.
			using (World w = Fresh("MainGame"))
			{
				w.Run("wait 1");
				for (int i = 0; i < 6; i++) w.Run("hit " + Medals + "Medal(Clone) pocket");
				Assert.Equal(2, PlayerMonsterMng.ReqWeakPool.Count);
				w.Run("wait 6");
				List<KeyValuePair<float, int>> hits = Hits(6);
				Assert.Equal(2, hits.Count);
				Assert.InRange(hits[1].Key - hits[0].Key, 0.18f, 0.25f);
				Assert.Empty(PlayerMonsterMng.ReqWeakPool);
			}
		}

		[Fact]
		public void BossAtZeroGivesExpOnceThenTheFeverAndTheNextStage()
		{
			// The horse's charge attacks three times: the first kills, the other two hit a dead boss.
			using (World w = Game(3))
			{
				SetBossHp(1);
				PocketMonsterMedal(w, 2);
				w.Run("wait 8");
				Assert.Equal(5, Stage.State);	// FEVER
				Assert.NotNull(Shown(w, Hud + "uig_fever"));
				Assert.Null(Boss);
				// 50 exp for a rarity-0 boss at level 1: level 2 (30) and 20 over.
				Assert.Equal(2, Status.Level);
				Assert.Equal(20, Status.LevelExp);
				Assert.Equal("2", Shown(w, Hud + "uig_top/txt_lv"));

				for (int i = 0; i < 40 * 60 && Stage.State != 3; i++) Engine.Step();
				Assert.Equal(2, Stage.StageLV.val);
				Assert.Equal(1, Stage.EnemyCount.val);
				Assert.Null(Shown(w, Hud + "uig_fever"));
				Assert.NotNull(Boss);
				Assert.Equal(Boss.GetMaxHP().val.ToString(), Shown(w, Hud + "uig_enemy/txt_hp"));
				Assert.Equal(2, Status.Level);
				Assert.Equal(20, Status.LevelExp);
			}
		}

		[Fact]
		public void StageFiveWrapsToOneWithAStrongerBossAndThreeOrbsPayTheSuperJackpot()
		{
			using (World w = Game())
			{
				Stage.StageLV = new CryptInt(5);
				for (int i = 0; i < 3; i++) Status.OrbCount();
				SetBossHp(1);
				int coins = MedalMng.GetMedalNum();
				PocketMonsterMedal(w, 1);
				w.Run("wait 8");
				Assert.Equal(7, Stage.State);	// SJACKPOT
				Assert.NotNull(Shown(w, Hud + "uig_fever"));
				Shower jackpot = Object.FindObjectOfType<Shower>();
				Assert.True(jackpot.JackpotFlg);
				Assert.InRange(jackpot.ShowerNum, 900, 1000);
				jackpot.ShowerNum = 20;	// the rest of the 1000 medals would take two minutes

				for (int i = 0; i < 30 * 60 && Stage.State != 3; i++) Engine.Step();
				Assert.Equal(3, Stage.State);	// BATTLE
				Assert.Equal(1, Stage.StageLV.val);
				Assert.Equal(2, Stage.EnemyLv.val);
				Assert.Equal(0, Status.CryptOrbNum.val);
				Assert.Null(Shown(w, Hud + "uig_top/orb0"));
				Assert.True(MedalMng.GetMedalNum() > coins);
				// A rarity-0 boss (base 300) at enemy level 2: (300 + 300 * 1.4) * 1.4.
				Assert.Equal(1008, Boss.GetMaxHP().val);
			}
		}

		/// <summary>The first start from the title (the game server stand-in up): sign-in, registration,
		/// the event entry, MainGame.</summary>
		static World FirstStart(string name)
		{
			try { Server.Admin(); }
			catch (System.Exception) { Server.Start(); }
			World w = Fresh("Title");
			w.Run("wait 2", "tap Canvas/TitleMain/title(Clone)/null/btn_start",
				"type Canvas/TitleMain/NameWindow(Clone)/null/inputField " + name, "tap Canvas/TitleMain/NameWindow(Clone)/null/btn0", "wait 5");
			return w;
		}

		[Fact]
		public void AnEventBonusMonsterLowersHpAndBarByTheSameFractionalRate()
		{
			// The wolf earns 150% in the event: its weak hit of 20 takes 30 HP.
			string bonus = "";
			foreach (LitJson.JsonData b in LitJson.JsonMapper.ToObject(Server.Admin())["Bonus"])
				bonus += b["MonsterId"] + ":" + b["Rate"] + ",";
			try
			{
				Server.Admin("bonus", "1:150");
				using (World w = FirstStart("Bonus"))
				{
					w.Run("wait 4");
					Assert.Equal(1.5f, RankingManager.bonusRate);
					for (int i = 0; i < 3; i++) w.Run("hit " + Medals + "Medal(Clone) pocket");
					w.Run("wait 6");
					Assert.Equal("170", Shown(w, Hud + "uig_enemy/txt_hp"));
					Assert.Equal("[image gauge 0.85]", Shown(w, Hud + "uig_enemy/gauge_hp"));
				}
			}
			finally { Server.Admin("bonus", bonus); }
		}

		[Fact]
		public void ExpLevelsThePlayerUpOnTheHudAndInTheCloud()
		{
			using (World w = FirstStart("Leveler"))
			{
				Assert.Equal("1", Shown(w, Hud + "uig_top/txt_lv"));
				Status.AddExp(new CryptInt(45));
				w.Run("wait 1");
				Assert.Equal("2", Shown(w, Hud + "uig_top/txt_lv"));
				Assert.Equal("[image gauge 0.25]", Shown(w, Hud + "uig_top/gauge_exp"));
				object cloud = FirebaseDatabase.DefaultInstance.GetReference("users/" + ServiceMng.FirebaseID() + "/playerlevel").GetValueAsync().Result.Value;
				Assert.Equal(2L, cloud);
			}
		}

		[Fact]
		public void EachLevelPaysItsBonusOneASecond()
		{
			// Levels 2 to 5: gift (3 prizes), pusher wall, rapid fire, +3 coins to the free coin limit.
			using (World w = Game())
			{
				int prizes = MedalMng.MedalObjCount;
				int max = MedalMng.CryptMedalMax.val;
				Status.AddExp(new CryptInt(30 + 60 + 90 + 120));
				float wall = 0f, rapid = 0f;
				for (int i = 0; i < 6 * 60; i++)
				{
					Engine.Step();
					if (wall == 0f && GimmickMng.IsWall()) wall = Time.time;
					if (rapid == 0f && GimmickMng.IsRapidFire()) rapid = Time.time;
				}
				Assert.Equal(5, Status.Level);
				Assert.Equal(prizes + 3, MedalMng.MedalObjCount);
				Assert.InRange(rapid - wall, 0.95f, 1.05f);
				Assert.Equal(max + 3, MedalMng.CryptMedalMax.val);
			}
		}
	}
}
