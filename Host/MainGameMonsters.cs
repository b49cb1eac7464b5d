// Scene "MainGame", part: the monsters. MonsterStatus (team slots, collection, the queue of gained
// monsters and their popups under "TopUI/Canvas"), and the prefabs other parts use: the monster
// thumbnail, the monster list window with its plates, the acquisition popup and the level-up
// (composition) popup. Each prefab is built once and kept while it lives (an engine reset
// destroys it).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class MainGameMonsters
	{
		static GameObject s_Thumbnail, s_MonsterList, s_Acquisition, s_Composition;

		public static void Build()
		{
			if (!Make.Kept("MonsterStatus")) Make.Root("MonsterStatus").Add<MonsterStatus>(s =>
			{
				s.prefMonsterAcquisition = AcquisitionPrefab();
				s.prefMonsterComposition = CompositionPrefab();
			});
		}

		/// <summary>A monster thumbnail prefab (MonsterThumbnailController), used by the HUD, windows and summon.</summary>
		public static GameObject ThumbnailPrefab()
		{
			if (s_Thumbnail == null)
				s_Thumbnail = Make.Prefab("MonsterThumbnail", p => p.Add<MonsterThumbnailController>().prefThumbnail = Make.Prefab("view", v =>
				{
					MonsterThumbnailView view = v.Add<MonsterThumbnailView>();
					view.bgImage = v.At("bg").Image();
					view.monsterImage = v.At("monster").Image();
					view.selectButton = v.At("frame").Button();
					view.rareImage = v.At("rare").Image();
					view.monsterTypeImage = v.At("type").Image();
					view.upImage = v.At("up").Image();
					view.downImage = v.At("down").Image();
					view.atkInfoRoot = v.At("atk").transform;
					view.atkText = v.At("atk/Text").Text();
					view.levelText = v.At("lv").Text();
				}));
			return s_Thumbnail;
		}

		/// <summary>The monster list window prefab (MonsterListController).</summary>
		public static GameObject MonsterListPrefab()
		{
			if (s_MonsterList == null)
				s_MonsterList = Make.Prefab("MonsterList", p =>
				{
					MonsterListController c = p.Add<MonsterListController>();
					c.prefWindow = ListWindow();
					c.preflist = PlatePrefab();
				});
			return s_MonsterList;
		}

		/// <summary>The acquisition popup prefab (MonsterAcquisitionController).</summary>
		public static GameObject AcquisitionPrefab()
		{
			if (s_Acquisition == null)
				s_Acquisition = Make.Prefab("MonsterAcquisition", p =>
				{
					MonsterAcquisitionController c = p.Add<MonsterAcquisitionController>();
					c.prefThumbnail = ThumbnailPrefab();
					c.prefAcquisition = Make.Prefab("acquisition", v =>
					{
						MonsterAcquisitionView view = v.Add<MonsterAcquisitionView>();
						view.animator = v.Add<Animator>();
						view.openAcqAnimText = "open";
						view.closeAcqAnimText = "close";
						v.At("null/title").Image("monster_get");
						view.monsterNameText = v.At("null/name").Text();
						v.At("null/atk").Image("label_atk");
						view.atkText = v.At("null/atk/Text").Text();
						view.skillIcon = SkillIcons(v, "null/skill");
						view.thumbnailRoot = v.At("null/thumb").transform;
						view.descriptionBtn = v.At("null/btn_description").Button();
					});
				});
			return s_Acquisition;
		}

		/// <summary>The level-up (composition) popup prefab (MonsterCompositionController).</summary>
		public static GameObject CompositionPrefab()
		{
			if (s_Composition == null)
				s_Composition = Make.Prefab("MonsterComposition", p =>
				{
					MonsterCompositionController c = p.Add<MonsterCompositionController>();
					c.prefThumbnail = ThumbnailPrefab();
					c.prefView = Make.Prefab("composition", v =>
					{
						MonsterCompositionView view = v.Add<MonsterCompositionView>();
						view.animator = v.Add<Animator>();
						view.openMixAnimatorName = "open_up";
						view.closeMixAnimatorName = "close_up";
						view.openLvMaxAnimatorName = "open_max";
						view.closeLvMaxAnimatorName = "close_max";
						// The level-up and level-max banners; the max one shows unless the script
						// switches to the level-up one.
						view.levelUpImage = v.At("null/level_up").Image("level_up");
						view.levelUpImage.gameObject.SetActive(false);
						view.levelMaxImage = v.At("null/level_max").Image("level_max");
						view.monsterNameText = v.At("null/name").Text();
						view.beforeText = v.At("null/lv/before").Text();
						view.afterText = v.At("null/lv/after").Text();
						view.lvMaxText = v.At("null/lv/max").Text();
						view.atkText = v.At("null/text/atk").Text();
						view.atkUpText = v.At("null/text/atk_up").Text();
						v.At("null/text/icon_coin/Text_00").Text("ATK");
						view.thumnailRoot = v.At("null/thumb").transform;
					});
				});
			return s_Composition;
		}

		// The list window: title, close, the type filter toggles (tgl_N: the digits pick the type),
		// the plates' root "null/mask/list", the sort button and its panel of four sorts.
		static GameObject ListWindow()
		{
			// Toggle number → the monster type it shows (MonsterListController.UpdateButton); 0 is all.
			int[] types = { -1, 5, 0, 3, 4, 2, 1 };
			return Make.Prefab("MonsterListWindow", w =>
			{
				MonsterListView view = w.Add<MonsterListView>();
				view.animator = w.Add<Animator>();
				view.openListName = "open";
				view.closeListName = "close";
				view.titleText = w.At("null/title/Text_00").Text();
				view.closeBtn = w.At("null/btn_close").Button();
				view.tglGroup = w.At("null/tab").Add<ToggleGroup>();
				for (int i = 0; i < types.Length; i++)
				{
					GameObject t = w.At("null/tab/tgl_" + i);
					t.Toggle(i == 0).m_Group = view.tglGroup;
					t.At("icon").Image(i == 0 ? "type_all" : "type" + types[i]);
				}
				w.At("null/mask/list");
				view.sortBtn = w.At("null/btn_sort").Button();
				view.sortAnimator = w.At("null/sort").Add<Animator>();
				view.openSortName = "open";
				view.closeSortName = "close";
				view.sortLevelBtn = w.At("null/sort/btn_level").Button();
				view.sortAtkBtn = w.At("null/sort/btn_atk").Button();
				view.sortRarityBtn = w.At("null/sort/btn_rarity").Button();
				view.sortGetIDBtn = w.At("null/sort/btn_id").Button();
			});
		}

		// A plate of the list: name, attack, skills, thumbnail, the detail and decide buttons.
		static GameObject PlatePrefab()
		{
			return Make.Prefab("MonsterPlate", p =>
			{
				MonsterPlateController c = p.Add<MonsterPlateController>();
				c.prefThumbnail = ThumbnailPrefab();
				c.prefMonsterPlate = Make.Prefab("plate", v =>
				{
					MonsterPlateView view = v.Add<MonsterPlateView>();
					view.nameText = v.At("name").Text();
					v.At("atk").Image("label_atk");
					view.atkText = v.At("atk/Text").Text();
					view.skillIcon = SkillIcons(v, "skill");
					view.thumbnailRoot = v.At("thumb").transform;
					view.descriptionBtn = v.At("btn_description").Button();
					view.descriptionText = v.At("btn_description/Text").Text();
					view.decideBtn = v.At("btn_decide").Button();
					view.decideText = v.At("btn_decide/Text").Text();
				});
			});
		}

		/// <summary>Four skill icons (icon image with a level text) at path/skillN.</summary>
		public static MonsterSkillIconView[] SkillIcons(GameObject root, string path)
		{
			MonsterSkillIconView[] icons = new MonsterSkillIconView[4];
			for (int i = 0; i < icons.Length; i++)
			{
				GameObject icon = root.At(path + "/skill" + i);
				icons[i] = new MonsterSkillIconView { IconImg = icon.Image(), IconText = icon.At("Text").Text() };
			}
			return icons;
		}
	}
}
