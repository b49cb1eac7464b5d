// Scene "MonsterDescription" (loaded additively from a plate of the monster list): the detail of a
// monster. MonsterDescriptionMain builds the detail (MonsterDescriptionController) under its canvas;
// the detail builds its view, the model stage with its own camera, the blank model (MonsterMain) and
// the skill help window. Started on its own, the scene has a main camera and sound of its own.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class MonsterDescriptionScene
	{
		public static void Build()
		{
			// Started on its own (the debug jump): the main camera that MonsterDescriptionMain hides,
			// and the sound its buttons play.
			if (Camera.main == null)
			{
				Make.Root("Main Camera").Add<Camera>().tag = "MainCamera";
				Make.Root("SoundManager").Add<SoundManager>();
				Make.Root("SEManager").Add<SEManager>();
			}
			GameObject canvas = Make.Canvas("MonsterDescription");
			MonsterDescriptionMain main = canvas.Add<MonsterDescriptionMain>();
			main.CanvasRoot = canvas.transform;
			main.prefDescriptionModel = ModelStage();
			main.prefDescription = Make.Prefab("MonsterDescriptionController", p =>
			{
				MonsterDescriptionController c = p.Add<MonsterDescriptionController>();
				c.prefView = View();
				c.prefDescriptionModel = main.prefDescriptionModel;
				c.prefModel = MonsterModel();
				c.prefThumbnail = MainGameMonsters.ThumbnailPrefab();
				c.prefHelp = Help();
			});
		}

		static GameObject View()
		{
			return Make.Prefab("MonsterDescriptionView", v =>
			{
				MonsterDescriptionView view = v.Add<MonsterDescriptionView>();
				v.At("null/title/Text_00").Text();
				view.monsterNameText = v.At("null/name").Text();
				v.At("null/atk").Image("label_atk");
				view.atkText = v.At("null/atk/Text").Text();
				view.skillIcon = MainGameMonsters.SkillIcons(v, "null/skill");
				view.skillBtn = v.At("null/btn_skill").Button();
				view.thumbnailRoot = v.At("null/thumb").transform;
				view.choiceImg = v.At("null/choice");
				v.At("null/choice/image").Image("choice");
				v.At("null/choice/Text_choice").Text();
				view.leftBtn = v.At("null/btn_left").Button();
				view.rightBtn = v.At("null/btn_right").Button();
				view.backBtn = v.At("null/btn_back").Button();
				view.decideBtn = v.At("null/btn_ok").Button("", "Text_00");
			});
		}

		// The stage the model stands on, with the camera that shows it (not the main camera).
		static GameObject ModelStage()
		{
			return Make.Prefab("MonsterDescriptionModel", p =>
			{
				MonsterDescriptionModelController c = p.Add<MonsterDescriptionModelController>();
				c.modelCamera = p.At("Main Camera").Add<Camera>();
				c.modelRoot = p.transform;
			});
		}

		// MonsterMain with a Monster prefab for each base type (MonsterMain.MonsterPrefab[BaseType]).
		static GameObject MonsterModel()
		{
			return Make.Prefab("MonsterMain", p =>
			{
				GameObject[] monsters = new GameObject[12];
				for (int i = 0; i < monsters.Length; i++) monsters[i] = Make.Prefab("Monster" + i, m => m.Add<Monster>());
				p.Add<MonsterMain>().MonsterPrefab = monsters;
			});
		}

		// The help window (HelpWindowController.Inits opens it at the skill page, toggle btn_icon4).
		static GameObject Help()
		{
			GameObject window = Make.Prefab("HelpWindow", w =>
			{
				HelpWindowView view = w.Add<HelpWindowView>();
				view.animator = w.Add<Animator>();
				view.openHelpWindowName = "open";
				view.closeHelpWindowName = "close";
				w.At("null/title/Text_00").Text();
				view.closeBtn = w.At("null/btn_close").Button();
				view.tglGroup = w.At("null/tab").Add<ToggleGroup>();
				for (int i = 0; i < 7; i++) w.At("null/tab/btn_icon" + i).Toggle(i == 0).m_Group = view.tglGroup;
				w.At("null/mask/list");
			});
			GameObject list = Make.Prefab("HelpList", l =>
			{
				HelpWindowListView view = l.Add<HelpWindowListView>();
				foreach (FieldInfo f in typeof(HelpWindowListView).GetFields())
					if (f.FieldType == typeof(Text)) f.SetValue(view, l.At(f.Name).Text());
			});
			return Make.Prefab("Help", p =>
			{
				HelpWindowController c = p.Add<HelpWindowController>();
				c.prefHelpWindow = window;
				c.prefHelpList = list;
			});
		}
	}
}
