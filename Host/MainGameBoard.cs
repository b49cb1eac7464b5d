// Scene "MainGame", part: the medal board. The game loop's start (MainGame), the game camera
// ("GameCamera"; the battle part adds the battle camera), the touch box the shots start from
// (MedalShooter), MedalMng with every medal prefab it makes and its MedalParent, the first layout
// (MedalPosition), the pusher, the gimmicks (GimmickMng and its children, the tsunami), showers,
// effects, the player's level (Status) and the stage model's tagged parts the physics touches
// ("Stage/pocket", "Stage/sidepocket_l|r", "Stage/wall01" with box01/box02).
//
// Board space: the field is at y 0, the pusher's top at y 1.5, from its z (0..3) back 14 units;
// the front pocket is at z -7. The camera looks down on it so that a touch in the upper middle of
// the screen (`touch 360 900`; y about 830..1040) meets the touch box, and a medal thrown from
// there lands on the pusher.
using System;
using UnityEngine;

namespace Host
{
	public static class MainGameBoard
	{
		/// <summary>The layer Medal.pusherRay tests: the pusher's.</summary>
		public const int PusherLayer = 11;

		public static void Build()
		{
			Make.Root("MainGame").Add<MainGame>();
			if (!Make.Kept("Status")) Make.Root("Status").Add<Status>();

			GameObject cam = Make.Root("GameCamera");
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0, 16, -12);
			cam.transform.rotation = Quaternion.Euler(50, 0, 0);
			cam.Add<GameCamera>().game = cam.Add<Camera>(c => c.fieldOfView = 60f);

			StageModel();

			GameObject normal = Medal<Medal>("Medal", 1, null);
			normal.tag = "medal";
			GameObject[] towers =
			{
				Tower("TowerSmall", MedalTower.TowerType.Small),
				Tower("TowerLarge", MedalTower.TowerType.Large),
			};
			GameObject[] monsterMedals = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				int no = i + 1;
				monsterMedals[i] = Medal<MonsterMedal>("MonsterMedal" + no, 3, m => m.No = no);
			}

			GameObject shooterObj = Make.Root("MedalShooter");
			shooterObj.transform.position = new Vector3(0, 5, 4);
			shooterObj.Add<BoxCollider>(b => b.size = new Vector3(12, 0.2f, 6));
			MedalShooter shooter = shooterObj.Add<MedalShooter>(s => s.medal_prefab = normal);

			GameObject mng = Make.Root("MedalMng");
			GameObject canvas = GameObject.Find(MainGameHud.CanvasPath);
			mng.Add<MedalMng>(m =>
			{
				m.MedalParent = mng.At("MedalParent");
				m.Shoot = shooter;
				m.UIRoot = canvas == null ? null : canvas.transform;
				m.NormalMedal = normal;
				m.TowerMedal = towers;
				// 0..2: exp medals (lv 1..3), 3..5: bonus medals (lv 1..3), as createRandomItem draws them.
				m.MedalBonus = new[]
				{
					Medal<ExpMedal>("ExpMedal1", 3, e => e.Lv = 1),
					Medal<ExpMedal>("ExpMedal2", 3, e => e.Lv = 2),
					Medal<ExpMedal>("ExpMedal3", 3, e => e.Lv = 3),
					Medal<BonusMedal>("BonusMedal1", 3, b => b.Lv = 1),
					Medal<BonusMedal>("BonusMedal2", 3, b => b.Lv = 2),
					Medal<BonusMedal>("BonusMedal3", 3, b => b.Lv = 3),
				};
				// By the items' save index (SaveTypeIndex of save type 2).
				m.Item = new[]
				{
					Medal<PusherMedal>("PusherMedal", 3, null),
					Medal<RapidMedal>("RapidMedal", 3, null),
					Medal<GiftMedal>("GiftMedal", 3, null),
					Medal<DevineMedal>("DevineMedal", 3, null),
					Medal<ZeusMedal>("ZeusMedal", 3, null),
				};
				m.Prize = new[] { new MedalMng.PrizeList { prize = monsterMedals } };
				m.Statue = Statues();
				m.OrbPrefab = Medal<Orb>("Orb", 1, null);
			});

			GameObject position = Make.Root("MedalPosition");
			position.transform.position = new Vector3(-3, 0.2f, -5);
			position.Add<MedalPosition>(p =>
			{
				p.medalprefab = normal;
				p.medalTowerSmallPrefab = towers[0];
				p.medalTowerLargePrefab = towers[1];
				p.xnum = 7;
				p.ynum = 5;
			});

			GameObject pusher = Make.Root("Pusher");
			pusher.tag = "pusher";
			pusher.layer = PusherLayer;
			pusher.Add<Rigidbody>(r => r.isKinematic = true);
			pusher.Add<BoxCollider>(b => { b.center = new Vector3(0, 0.75f, 7); b.size = new Vector3(16, 1.5f, 14); });
			pusher.Add<Pusher>();

			Gimmicks();

			Make.Root("ShowerMng").Add<ShowerMng>().ShowerPrefab = Asset("Shower", p => p.Add<Shower>(s =>
			{
				s.ShowerMedal = new[] { normal, monsterMedals[0], monsterMedals[1], monsterMedals[2], monsterMedals[3] };
				s.sameNum = 2;
			}));
			Make.Root("PrizeMng").Add<PrizeMng>(p => { p.WallSec = 30f; p.MedalBonus = 3; p.GiftNum = 3; p.RapidFireSec = 3f; });
			Make.Root("PeapleMng").Add<PeapleMng>();

			string[] effects = { "ef_coin_get", "ef_coin_lost", "ef_hit_coin", "ef_lightning" };
			Make.Root("EffectMng").Add<EffectMng>().prefEffect = Array.ConvertAll(effects, n => Asset(n, p => p.Add<ParticleSystem>()));

			// The game screen's banners (level up, wall, rapid fire, gift, Zeus sword), on the HUD canvas.
			string[] banners = { "coin_levelup", "coin_wall", "coin_rapidfire", "coin_gift", "coin_zeus" };
			GameObject coinEffect = canvas == null ? Make.Canvas("CoinEffect") : canvas.At("CoinEffect");
			coinEffect.Add<CoinEffect>().prefEffect = Array.ConvertAll(banners, n => Make.Prefab(n, p => p.Image(n)));
		}

		/// <summary>The stage model's parts the medals touch: pockets (solid), the side walls the pusher
		/// medal raises (Wall finds "Stage/wall01" with box01 and box02).</summary>
		static void StageModel()
		{
			GameObject stage = Make.Root("Stage");
			Solid(stage.At("pocket"), "pocket", new Vector3(0, -1, -7), new Vector3(10, 1, 2));
			Solid(stage.At("sidepocket_l"), "sidepocket", new Vector3(-7, -1, 3), new Vector3(1, 1, 20));
			Solid(stage.At("sidepocket_r"), "sidepocket", new Vector3(7, -1, 3), new Vector3(1, 1, 20));
			GameObject wall = stage.At("wall01");
			wall.At("box01").transform.localPosition = new Vector3(-5.5f, 2, -3);
			wall.At("box02").transform.localPosition = new Vector3(5.5f, 2, -3);
		}

		static void Solid(GameObject go, string tag, Vector3 position, Vector3 size)
		{
			go.tag = tag;
			go.transform.position = position;
			go.Add<BoxCollider>(b => b.size = size);
		}

		static void Gimmicks()
		{
			GameObject g = Make.Root("GimmickMng");
			g.Add<GimmickMng>().sweep = Asset("Sweep", p => p.Add<Sweep>().Tunamiprefab = Asset("Tunami", t =>
			{
				t.tag = "sweep";
				t.Add<BoxCollider>(b => { b.isTrigger = true; b.size = new Vector3(16, 4, 1); });
			}));
			g.At("Wall").Add<Wall>().WallCol = Asset("WallCol", p =>
			{
				foreach (string n in new[] { "box01_col", "box02_col" })
				{
					GameObject col = p.At(n);
					col.tag = "wall";
					col.Add<BoxCollider>(b => b.size = new Vector3(1, 4, 8));
				}
			});
			g.At("RapidFire").Add<RapidFire>();
			g.At("PrizeGift").Add<PrizeGift>();
			g.At("DevineGrace").Add<DevineGrace>();
			g.At("SwordofZeus").Add<SwordofZeus>();
			g.At("CoinTwice").Add<CoinTwice>();
			g.At("MaelStrom").Add<MaelStrom>();
		}

		/// <summary>A 3D prefab (no RectTransform).</summary>
		static GameObject Asset(string name, Action<GameObject> build)
		{
			using (Engine.CreatingAssets())
			{
				GameObject go = new GameObject(name);
				if (build != null) build(go);
				return go;
			}
		}

		/// <summary>A medal-like prefab: body, collider and its IMedalBase kind with its Life (hits a
		/// prize takes).</summary>
		static GameObject Medal<T>(string name, int life, Action<T> set) where T : IMedalBase
		{
			return Asset(name, p =>
			{
				p.Add<Rigidbody>();
				p.Add<BoxCollider>(b => b.size = new Vector3(1, 0.2f, 1));
				T m = p.Add<T>();
				m.Life = life;
				if (set != null) set(m);
			});
		}

		/// <summary>A tower: Rise swaps its mesh collider for a capsule while it climbs.</summary>
		static GameObject Tower(string name, MedalTower.TowerType type)
		{
			return Asset(name, p =>
			{
				p.Add<Rigidbody>();
				p.Add<MeshCollider>().sharedMesh = new Mesh { name = name };
				p.Add<MedalTower>().Set("m_TowerType", type).Life = 1;
			});
		}

		/// <summary>One statue per monster base type: a pedestal per rarity, one collision list (model
		/// type 0) with a mesh per rarity, the monster model.</summary>
		static GameObject[] Statues()
		{
			GameObject[] dai = new GameObject[5];
			GameObject[] cols = new GameObject[5];
			for (int r = 0; r < 5; r++)
			{
				string n = "col" + r;
				dai[r] = Asset("dai" + r, null);
				cols[r] = Asset(n, p => p.Add<MeshCollider>().sharedMesh = new Mesh { name = n });
			}
			GameObject monsterMain = MonsterMainPrefab();
			GameObject acquisition = MainGameMonsters.AcquisitionPrefab();
			GameObject composition = MainGameMonsters.CompositionPrefab();
			GameObject[] statues = new GameObject[(int)eMonsterBaseType.NormalMax];
			for (int i = 0; i < statues.Length; i++)
				statues[i] = Asset("Statue" + i, p =>
				{
					p.Add<Rigidbody>();
					MeshCollider mesh = p.Add<MeshCollider>();
					p.Add<Statue>(s =>
					{
						s.Life = 3;
						s.meshcolli = mesh;
						s.dai = dai;
						s.collist = new[] { new Statue.CollisionList { collision = cols } };
						s.MonsterMainPrefab = monsterMain;
						s.prefMonsterAcquisition = acquisition;
						s.prefMonsterComposition = composition;
					});
				});
			return statues;
		}

		/// <summary>A small MonsterMain: one Monster prefab per base type (the model comes from the bundles).</summary>
		static GameObject MonsterMainPrefab()
		{
			GameObject[] monsters = new GameObject[(int)eMonsterBaseType.Max];
			for (int i = 0; i < monsters.Length; i++)
				monsters[i] = Asset("StatueMonster" + i, p => p.Add<Monster>().PrefabName = new string[0]);
			return Asset("StatueMonsterMain", p => p.Add<MonsterMain>().MonsterPrefab = monsters);
		}
	}
}
