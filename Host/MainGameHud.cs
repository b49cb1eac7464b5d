// Scene "MainGame", part: the game screen (HUD). "TopUI/Canvas" is the game UI canvas
// (MonsterStatus finds it; RankingMain's m_GameUICanvas points at it): GameUI with its status,
// enemy, team, gimmick timers and buttons, the ranking button "uig_middle/btn_ranking", and
// "windows" where the HUD opens the shop, options and monster list. Also the options window prefab.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class MainGameHud
	{
		/// <summary>The game UI canvas's path (RankingMain.m_GameUICanvas).</summary>
		public const string CanvasPath = "TopUI/Canvas";

		public static void Build()
		{
			GameObject top = Make.Root("TopUI");
			top.Add<RectTransform>();
			GameObject canvas = top.At("Canvas");
			canvas.Add<Canvas>();

			GameObject ui = canvas.At("GameUI");
			GameUI g = ui.Add<GameUI>();
			g.coinText = ui.At("uig_top/txt_coin").Text();
			g.stockCoinText = ui.At("uig_top/txt_stock").Text();
			g.lvText = ui.At("uig_top/txt_lv").Text();
			g.expGauge = ui.At("uig_top/gauge_exp").Gauge();
			g.orbImages = new Image[3];
			for (int i = 0; i < 3; i++) g.orbImages[i] = ui.At("uig_top/orb" + i).Image("orb");

			g.enemyNameText = ui.At("uig_enemy/txt_name").Text();
			g.enemyHpText = ui.At("uig_enemy/txt_hp").Text();
			g.enemyHpGauge = ui.At("uig_enemy/gauge_hp").Gauge();

			g.skillName = ui.At("uig_skill");
			g.skillName.Image("skill_banner");
			g.skillNameText = ui.At("uig_skill/Text").Text();
			g.fever = ui.At("uig_fever");
			g.fever.Image("fever");

			g.prefThumbnail = MainGameMonsters.ThumbnailPrefab();
			g.thumbnailRoots = new Transform[4];
			g.weakGauges = new Image[4];
			for (int i = 0; i < 4; i++)
			{
				g.thumbnailRoots[i] = ui.At("uig_team/slot" + i).transform;
				g.weakGauges[i] = ui.At("uig_team/gauge_weak" + i).Gauge();
			}

			GameObject medalView = Make.Prefab("EffecacyMedal", p => p.Add<EffecacyMedalView>(v =>
			{
				v.iconImg = p.At("icon").Image();
				v.gaugeImg = p.At("gauge").Gauge();
				v.timeText = p.At("time").Text();
			}));
			string[] gimmicks = { "wall", "rapidfire", "zeus" };
			g.effecacyMedals = new EffecacyMedalController[3];
			for (int i = 0; i < 3; i++)
				g.effecacyMedals[i] = ui.At("uig_effecacy/" + gimmicks[i]).Add<EffecacyMedalController>(c => c.prefEffecacyMedal = medalView);

			g.gachaBtn = ui.At("uig_bottom/btn_gacha").Button();
			g.shopBtn = ui.At("uig_bottom/btn_shop").Button();
			g.optionBtn = ui.At("uig_bottom/btn_option").Button();
			g.maelstromBtn = ui.At("uig_bottom/btn_maelstrom").Button();

			ui.At("uig_middle/btn_ranking").Button();
			ui.At("uig_middle/btn_ranking/ef").Image("ef");

			g.windowRoot = canvas.At("windows").transform;
			g.prefShopList = MainGameShop.ShopListPrefab();
			g.prefOptionWindow = OptionWindowPrefab();
			g.prefMonsterList = MainGameMonsters.MonsterListPrefab();
		}

		/// <summary>The options window prefab (OptionWindowController): menu, help pages, name change.</summary>
		public static GameObject OptionWindowPrefab()
		{
			GameObject view = Make.Prefab("OptionWindow", p => p.Add<OptionWindowView>(v =>
			{
				v.animator = p.Add<Animator>();
				v.openWindowName = "in";
				v.closeWindowName = "out";
				v.titleText = p.At("null/title/Text_00").Text();
				v.helpBtn = p.At("null/btn_help").Button("", "Text_00");
				v.helpText = p.At("null/btn_help/Text_00").GetComponent<Text>();
				v.changeNameBtn = p.At("null/btn_name").Button("", "Text_00");
				v.changeNameText = p.At("null/btn_name/Text_00").GetComponent<Text>();
				v.closeBtn = p.At("null/btn_close").Button();
			}));
			GameObject help = Make.Prefab("Help", p => p.Add<HelpWindowController>(h =>
			{
				h.prefHelpWindow = HelpWindow();
				h.prefHelpList = HelpList();
			}));
			GameObject name = Make.Prefab("NameUI", p => p.Add<NameUI>().nameprefab = TitleScene.NameWindow());
			return Make.Prefab("OptionWindowController", p => p.Add<OptionWindowController>(c =>
			{
				c.prefOptionView = view;
				c.prefHelpView = help;
				c.prefChangeNameView = name;
			}));
		}

		/// <summary>The help window: a page toggle per topic (btn_icon0..6, the first on) and the list it scrolls.</summary>
		static GameObject HelpWindow()
		{
			return Make.Prefab("HelpWindow", p => p.Add<HelpWindowView>(v =>
			{
				v.animator = p.Add<Animator>();
				v.openHelpWindowName = "in";
				v.closeHelpWindowName = "out";
				p.At("null/title/Text_00").Text();
				p.At("null/mask/list");
				v.closeBtn = p.At("null/btn_close").Button();
				GameObject tabs = p.At("null/tabs");
				v.tglGroup = tabs.Add<ToggleGroup>();
				for (int i = 0; i <= 6; i++) tabs.At("btn_icon" + i).Toggle(i == 0).m_Group = v.tglGroup;
			}));
		}

		/// <summary>The help pages' list: one Text per HelpWindowListView field, named after it.</summary>
		static GameObject HelpList()
		{
			return Make.Prefab("HelpList", p =>
			{
				HelpWindowListView v = p.Add<HelpWindowListView>();
				foreach (FieldInfo f in typeof(HelpWindowListView).GetFields())
					if (f.FieldType == typeof(Text)) f.SetValue(v, p.At(f.Name).Text());
			});
		}
	}
}
