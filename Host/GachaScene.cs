// Scene "Gacha" (the summon), loaded additively over MainGame by the HUD's summon button
// (GameUI.OnGacha) and unloaded by GameUI.BackGame. "GachaMain" holds GachaMain and its
// GachaMonsterController, with the 3D prefabs it makes (map, magician, camera and light, summon
// effect, the drawn monster); "GachaCanvas" is GachaMain's canvasRoot, where the menu (GachaMainController
// with its view and the list's web view) and the result window (GachaResultView) are made.
// The managers it uses (TouchManager, MonsterStatus, UIFactory, SoundManager, MedalMng,
// RankingManager, FileLoadMgr, LocalFileMng, TextManager, IapMng, PaymentManager) are MainGame's.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class GachaScene
	{
		/// <summary>The engine stand-in plays every state in Animator.StateLength (0.5 s) at speed 1;
		/// the summon's magician and camera play at this speed so that "Summon" lasts 4 s, as the
		/// summon's timing expects: the effect at 55 % (2.2 s), the monster growing for 1 s from 0.5 s
		/// after it, done before the result.</summary>
		public const float SummonAnimSpeed = 0.125f;

		public static void Build()
		{
			GameObject canvas = Make.Canvas("GachaCanvas");

			GameObject root = Make.Root("GachaMain");
			GachaMonsterController monster = root.Add<GachaMonsterController>()
				.Set("m_PrefMonsterMain", MonsterMainPrefab());
			root.Add<GachaMain>()
				.Set("m_PrefMap", Make.Prefab("GachaMap", p => { }))
				.Set("m_PrefMagician", Make.Prefab("Magician", p => p.Add<Animator>().speed = SummonAnimSpeed))
				.Set("m_PrefCameraLight", CameraLightPrefab())
				.Set("m_PrefSummonEffect", Make.Prefab("SummonEffect", p => p.Add<ParticleSystem>()))
				.Set("m_Monster", monster)
				.Set("canvasRoot", canvas.transform)
				.Set("prefGachaMain", GachaMainPrefab())
				.Set("prefGachaWindow", ResultWindowPrefab());
		}

		/// <summary>The camera with its animator (Idle, Summon, and a result state per base type) and the point light.</summary>
		static GameObject CameraLightPrefab()
		{
			return Make.Prefab("CameraLight", p =>
			{
				GameObject cam = p.At("Main Camera");
				cam.Add<Camera>();
				cam.Add<Animator>().speed = SummonAnimSpeed;
				p.At("Point light").Add<Light>();
			});
		}

		/// <summary>MonsterMain with a Monster per base type (0..5); the model comes from the monster's bundle.</summary>
		static GameObject MonsterMainPrefab()
		{
			string[] types = { "wv", "wo", "hr", "bd", "bf", "dr" };
			GameObject[] monsters = new GameObject[types.Length];
			for (int i = 0; i < types.Length; i++)
				monsters[i] = Make.Prefab("Monster_" + types[i], p => p.Add<Monster>().PrefabName = new string[0]);
			return Make.Prefab("GachaMonster", p => p.Add<MonsterMain>().MonsterPrefab = monsters);
		}

		/// <summary>The menu (GachaMainController): its view, the bonus thumbnail, rarity icons, the list's web view.</summary>
		static GameObject GachaMainPrefab()
		{
			GameObject view = GachaMainView();
			GameObject thumb = MainGameMonsters.ThumbnailPrefab();
			GameObject web = WebViewPrefab();
			return Make.Prefab("gacha_main", p => p.Add<GachaMainController>(c =>
			{
				c.prefGachaView = view;
				c.prefTumnbail = thumb;
				c.rarityIconBuf = Make.Sprites("gacha_rare", 5);
				c.prefWebview = web;
				c.localizeSpriteBuf = new[] { Make.Sprite("gacha_title_en") };
			}));
		}

		/// <summary>The menu's view. Util.Find searches depth first, so each name it looks up comes
		/// before the subtrees (thumbnails) that could hold the same name.</summary>
		static GameObject GachaMainView()
		{
			return Make.Prefab("gacha_view", p =>
			{
				GachaMainView v = p.Add<GachaMainView>();
				p.At("bg").Image("gacha_bg");
				p.At("gacha").Image("gacha_title");
				p.At("title").Image("title_plate");
				p.At("title/Text_00").Text();
				v.backBtn = p.At("btn_back").Button();
				p.At("coin").Image("coin");
				v.coinText = p.At("coin/Text_00").Text();
				v.coinPlusBtn = p.At("coin/btn_plus").Button();
				v.coinGachaBtn = p.At("btn_coin").Button("");
				v.realMoneyGachaBtn = p.At("btn_money").Button("");
				v.listBtn = p.At("btn_0").Button("");
				v.ruleBtn = p.At("btn_rule").Button();

				// The event's bonus monsters: the pickup line, then a slot per bonus ("3" the highest).
				GameObject atk = p.At("atk");
				atk.At("Text_00").Text();
				for (int i = 1; i <= 3; i++)
				{
					GameObject slot = atk.At(i.ToString());
					slot.At("Text_00").Text();
					slot.At("rare/00").Image();
					slot.At("thumb");
				}
			});
		}

		/// <summary>The summon list page: WebViewController over the web view, with its close button.</summary>
		static GameObject WebViewPrefab()
		{
			return Make.Prefab("gacha_web", p =>
			{
				p.Add<WebViewObject>();
				WebView page = p.Add<WebView>();
				p.Add<WebViewController>().webView = page;
				p.At("uig_web_window").Image("web_window");
				p.At("uig_web_window/btn0").Button("", "Text_00");
			});
		}

		/// <summary>The result window: the monster's name, number, attack, type and rarity icons, skills, back and retry.</summary>
		static GameObject ResultWindowPrefab()
		{
			return Make.Prefab("gacha_result", p => p.Add<GachaResultView>(v =>
			{
				p.At("bg").Image("result_bg");
				v.nameText = p.At("name").Text();
				v.numberText = p.At("number").Text();
				v.atkText = p.At("atk").Text();
				v.iconImg = p.At("type").Image();
				v.rarityImg = p.At("rare").Image();
				v.skillIcon = new MonsterSkillIconView[4];
				for (int i = 0; i < v.skillIcon.Length; i++)
					v.skillIcon[i] = new MonsterSkillIconView { IconImg = p.At("skill/icon" + i).Image(), IconText = p.At("skill/icon" + i + "/Text_00").Text() };
				v.gachaBackBtn = p.At("btn_back");
				v.gachaBackBtn.Button();
				v.gachaRetryBtn = p.At("btn_retry");
				v.gachaRetryBtn.Button();
			}));
		}
	}
}
