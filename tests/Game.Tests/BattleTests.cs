// The battle (J15-J18), run in scene MainGame through the start's scene builders: the stage loop,
// skill attacks from monster medals, weak attacks from pockets, the player level.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	public class BattleTests
	{
		/// <summary>MainGame with its first boss in place (the entrance takes about 7 s).</summary>
		static World Game(params int[] team)
		{
			World w = new World("MainGame");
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
				Assert.Equal("Wolf", w.Shown(Hud + "uig_enemy/txt_name"));
				Assert.Equal("200", w.Shown(Hud + "uig_enemy/txt_hp"));
				Vector3 normal = GameCamera.GetBattleCamera().transform.position;

				PocketMonsterMedal(w, 1);
				w.Run("wait 1.1");
				Assert.NotNull(PlayerMonsterMng.ActiveMonster);
				Assert.Equal("Bite", w.Shown("BattleUI/CutIn/name"));
				Assert.Equal("Bite", w.Shown(Hud + "uig_skill/Text"));
				w.Run("wait 0.8");
				Assert.Null(w.Shown("BattleUI/CutIn/name"));
				Assert.NotEqual(normal, GameCamera.GetBattleCamera().transform.position);

				List<KeyValuePair<float, int>> hits = Hits(3);
				Assert.Single(hits);
				AssertSkillDamage(1, 1f, hits[0].Value);
				Assert.Null(PlayerMonsterMng.ActiveMonster);
				Assert.Equal(normal, GameCamera.GetBattleCamera().transform.position);
				Assert.Equal((200 - hits[0].Value).ToString(), w.Shown(Hud + "uig_enemy/txt_hp"));
				Assert.Equal(((200 - hits[0].Value) / 200f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
					w.Shown(Hud + "uig_enemy/gauge_hp").Split(' ')[2].TrimEnd(']'));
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
				Until(() => GameObject.Find("BattleEffect(Clone)") != null, 4f);
				Assert.Equal(10000 - hits[0].Value, Boss.GetHP().val);
				Assert.NotNull(GameObject.Find("BattleEffect(Clone)"));
				hits = Hits(4);
				Assert.Single(hits);
				AssertSkillDamage(5, 0.75f, hits[0].Value);
			}
		}

		[Fact]
		public void BulletSkillFliesItsBallToTheBossThenHitsAndTheMonsterLeaves()
		{
			// The thunderbird's thunder ball (a bullet attack): the ball leaves the monster, flies
			// to the boss, and only then does the boss's HP fall; the steps end with the summon.
			using (World w = Game(70))
			{
				SetBossHp(10000);
				PocketMonsterMedal(w, 2);
				Assert.True(Until(() => GameObject.Find("BattleEffect(Clone)") != null, 4f));
				GameObject ball = GameObject.Find("BattleEffect(Clone)");
				Vector3 from = ball.transform.position;
				Vector3 to = PlayerMonsterMng.BattleStatus.GetHitTransform().position;
				Assert.Equal("Thunder Ball", w.Shown(Hud + "uig_skill/Text"));
				Assert.Equal(10000, Boss.GetHP().val);
				w.Run("frames 15");
				Assert.Equal(10000, Boss.GetHP().val);
				Assert.InRange(Vector3.Distance(ball.transform.position, to), 0.3f * Vector3.Distance(from, to), 0.7f * Vector3.Distance(from, to));

				List<KeyValuePair<float, int>> hits = Hits(4);
				Assert.Single(hits);
				AssertSkillDamage(70, 1f, hits[0].Value);
				Assert.True(ball == null);
				Assert.Null(PlayerMonsterMng.ActiveMonster);
				Assert.Empty(Engine.Errors);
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
				Assert.Equal("[image gauge 0.33]", w.Shown(Hud + "uig_team/gauge_weak0"));
				w.Run("hit " + Medals + "Medal(Clone) pocket");
				Assert.Equal("[image gauge 0.67]", w.Shown(Hud + "uig_team/gauge_weak0"));
				w.Run("hit " + Medals + "Medal(Clone) pocket");
				Assert.Equal("[image gauge 0.00]", w.Shown(Hud + "uig_team/gauge_weak0"));
				Assert.NotNull(PlayerMonsterMng.ActiveMonster);

				List<KeyValuePair<float, int>> hits = Hits(5);
				Assert.Single(hits);
				Assert.Equal((int)MonsterTbl.Instance.GetBaseStateData(1, 1).WeakAtkBase, hits[0].Value);
				Assert.Equal((200 - hits[0].Value).ToString(), w.Shown(Hud + "uig_enemy/txt_hp"));
				Assert.Null(PlayerMonsterMng.ActiveMonster);
			}
		}

		[Fact]
		public void GroupedWeakAttacksShowTheirHitsOneAfterAnother()
		{
			// Six pockets during the boss's entrance queue two weak attacks of the wolf: one summon whose
			// two hits take the boss's HP at once and show their damage numbers 0.2 s apart.
			using (World w = new World("MainGame"))
			{
				w.Run("wait 1");
				for (int i = 0; i < 6; i++) w.Run("hit " + Medals + "Medal(Clone) pocket");
				Assert.Equal(2, PlayerMonsterMng.ReqWeakPool.Count);
				Transform numbers = GameObject.Find("BattleUI/DamagePos2").transform;
				List<float> shown = new List<float>();
				int hp = 0, hpAfterFirstNumber = 0;
				for (int i = 0; i < 12 * 60 && shown.Count < 2; i++)
				{
					int before = numbers.childCount;
					Engine.Step();
					if (numbers.childCount > before) { shown.Add(Time.time); if (shown.Count == 1) hpAfterFirstNumber = Boss.GetHP().val; }
					hp = Boss.GetHP().val;
				}
				Assert.Equal(2, shown.Count);
				Assert.InRange(shown[1] - shown[0], 0.18f, 0.25f);
				Assert.Equal(hp, hpAfterFirstNumber);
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
				Assert.NotNull(w.Shown(Hud + "uig_fever"));
				Assert.Null(Boss);
				// 50 exp for a rarity-0 boss at level 1: level 2 (30) and 20 over.
				Assert.Equal(2, Status.Level);
				Assert.Equal(20, Status.LevelExp);
				Assert.Equal("2", w.Shown(Hud + "uig_top/txt_lv"));

				Until(() => Stage.State == 3, 40f);
				Assert.Equal(2, Stage.StageLV.val);
				Assert.Equal(1, Stage.EnemyCount.val);
				Assert.Null(w.Shown(Hud + "uig_fever"));
				Assert.NotNull(Boss);
				Assert.Equal(Boss.GetMaxHP().val.ToString(), w.Shown(Hud + "uig_enemy/txt_hp"));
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
				Assert.NotNull(w.Shown(Hud + "uig_fever"));
				Shower jackpot = Object.FindObjectOfType<Shower>();
				Assert.True(jackpot.JackpotFlg);
				Assert.InRange(jackpot.ShowerNum, 900, 1000);
				jackpot.ShowerNum = 20;	// the rest of the 1000 medals would take two minutes

				Until(() => Stage.State == 3, 30f);
				Assert.Equal(3, Stage.State);	// BATTLE
				Assert.Equal(1, Stage.StageLV.val);
				Assert.Equal(2, Stage.EnemyLv.val);
				Assert.Equal(0, Status.CryptOrbNum.val);
				Assert.Null(w.Shown(Hud + "uig_top/orb0"));
				Assert.True(MedalMng.GetMedalNum() > coins);
				// A rarity-0 boss (base 300) at enemy level 2: (300 + 300 * 1.4) * 1.4.
				Assert.Equal(1008, Boss.GetMaxHP().val);
			}
		}

		[Fact]
		public void EachLevelPaysItsBonusOneASecond()
		{
			// Levels 2 to 5 (30 exp a level times the level; 15 over): gift (3 prizes), pusher wall, rapid
			// fire, +3 coins to the free coin limit.
			using (World w = Game())
			{
				Assert.Equal("1", w.Shown(Hud + "uig_top/txt_lv"));
				int prizes = MedalMng.MedalObjCount;
				int max = MedalMng.CryptMedalMax.val;
				Status.AddExp(new CryptInt(30 + 60 + 90 + 120 + 15));
				float wall = 0f, rapid = 0f;
				for (int i = 0; i < 6 * 60; i++)
				{
					Engine.Step();
					if (wall == 0f && GimmickMng.IsWall()) wall = Time.time;
					if (rapid == 0f && GimmickMng.IsRapidFire()) rapid = Time.time;
				}
				Assert.Equal(5, Status.Level);
				Assert.Equal("5", w.Shown(Hud + "uig_top/txt_lv"));
				Assert.Equal("[image gauge 0.10]", w.Shown(Hud + "uig_top/gauge_exp"));
				Assert.Equal(prizes + 3, MedalMng.MedalObjCount);
				Assert.InRange(rapid - wall, 0.95f, 1.05f);
				Assert.Equal(max + 3, MedalMng.CryptMedalMax.val);
			}
		}
	}
}
