// Scene "MainGame", part: the battle. The stage loop (Stage), the boss (EnemyMng with its Enemy
// prefab), the summoned team monster (PlayerMonsterMng), the monster model prefab (MonsterMain with
// one Monster prefab per base type; the model itself comes from the placeholder bundles), the battle
// camera (layer 8, "Battle"), the cut-in and damage numbers (BattleUI) and the effects
// (BattleEffectManager). The battle field stands far behind the board; only the battle camera sees it.
using System.Linq;
using UnityEngine;

namespace Host
{
	public static class MainGameBattle
	{
		const int BattleLayer = (int)UtilMng.ELayerNo.Battle;
		static readonly Vector3 BossPosition = new Vector3(0, 0, 1000);

		public static void Build()
		{
			// The stage loop lives on the board's stage object.
			(GameObject.Find("Stage") ?? Make.Root("Stage")).Add<Stage>();

			GameObject monsterMain = MonsterMainPrefab();

			GameObject enemyMng = Make.Root("EnemyMng");
			enemyMng.layer = BattleLayer;
			enemyMng.transform.position = BossPosition;
			enemyMng.Add<EnemyMng>(m =>
			{
				m.EnemyPrefab = Make.Prefab("Enemy", p =>
				{
					p.Add<Enemy>().MonsterMainPrefab = monsterMain;
					p.Add<DmgFlash>();
				});
				m.EnemyPosition = enemyMng.At("EnemyPosition");
				m.EnemyStartPosition = enemyMng.At("EnemyStartPosition");
				m.EnemyStartPosition.transform.localPosition = new Vector3(0, 0, 80);
			});

			GameObject player = Make.Root("PlayerMonsterMng");
			player.layer = BattleLayer;
			player.transform.position = BossPosition + new Vector3(0, 0, -40);
			player.Add<PlayerMonsterMng>().MonsterMainPrefab = monsterMain;

			Cameras();
			BattleUi();

			GameObject effect = Make.Prefab("BattleEffect", p => p.Add<ParticleSystem>());
			Make.Root("BattleEffectManager").Add<BattleEffectManager>().EffectPrefab = Enumerable.Repeat(effect, (int)eBattleEffect.Max).ToArray();
		}

		/// <summary>MonsterMain: one Monster prefab per base type (the model comes from the bundles).</summary>
		static GameObject MonsterMainPrefab()
		{
			string[] types = { "wv", "wo", "hr", "bd", "bf", "dr" };
			GameObject[] monsters = new GameObject[(int)eMonsterBaseType.Max];
			for (int i = 0; i < monsters.Length; i++)
			{
				string name = "Monster_" + (i >= types.Length ? "boss_" : "") + types[i % types.Length];
				monsters[i] = Make.Prefab(name, p => p.Add<Monster>().PrefabName = new string[0]);
			}
			return Make.Prefab("MonsterMain", p => p.Add<MonsterMain>().MonsterPrefab = monsters);
		}

		/// <summary>The battle camera sees layer 8 only, the game camera (the board's "GameCamera")
		/// everything else.</summary>
		static void Cameras()
		{
			GameCamera gc = GameObject.Find("GameCamera").GetComponent<GameCamera>();
			gc.game.cullingMask = ~(1 << BattleLayer);
			GameObject battle = Make.Root("BattleCamera");
			gc.battle = battle.Add<Camera>(c => { c.cullingMask = 1 << BattleLayer; c.depth = gc.game.depth - 1; c.fieldOfView = 40f; });
			battle.Add<BattleCamera>();
		}

		/// <summary>BattleUI: the cut-in (monster picture and skill name) and the damage numbers.</summary>
		static void BattleUi()
		{
			GameObject canvas = Make.Canvas("BattleUI");
			canvas.Add<BattleUI>(ui =>
			{
				ui.CutInObj = canvas.At("CutIn");
				ui.CutInObj.Add<Animator>();
				ui.CutInImage = ui.CutInObj.At("image").Image();
				ui.CutInName = ui.CutInObj.At("name").Text();
				ui.DamagePrefab = Make.Prefab("Damage", p => p.At("Text").Text());
				ui.DamagePos = new Transform[3];
				for (int i = 0; i < ui.DamagePos.Length; i++) ui.DamagePos[i] = canvas.At("DamagePos" + i).transform;
			});
		}
	}
}
