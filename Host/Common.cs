// The managers that the first scene holds and that keep themselves across scene loads
// (DontDestroyOnLoad). A scene started on its own (the start's "scene" command, a test) makes them
// too; a scene loaded while they live doesn't make them again.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
	public static class Common
	{
		public static void Managers()
		{
			Make.Root("EventSystem").Add<EventSystem>();
			Make.Root("TouchManager").Add<TouchManager>();
			if (Make.Kept("NetworkMgr")) return;
			Make.Root("NetworkMgr").Add<NetworkMgr>().serverType = NetworkMgr.eServerType.Localhost;
			Make.Root("LocalFileMng").Add<LocalFileMng>();
			Make.Root("TextManager").Add<TextManager>();
			Make.Root("Config").Add<Config>();

			GameObject service = Make.Root("ServiceMng");
			service.Add<Login>();
			ServiceMng sm = service.Add<ServiceMng>();
			sm.authprefab = Make.Prefab("Auth", p => { p.Add<AuthMng>(); p.Add<AnonymousAuth>(); });
			sm.dbprefab = Make.Prefab("Fdb", p => p.Add<Fdb>());

			GameObject msgWindow = MessageWindow();
			Make.Root("UIFactory").Add<UIFactory>()
				.Set("monsterRarityIconList", Make.Sprites("rarity", 12))
				.Set("monsterTypeIconList", Make.Sprites("type", 12))
				.Set("monsterBGIconList", Make.Sprites("bg", 12))
				.Set("monsterSkillIconList", Make.Sprites("skill", 12))
				.Set("shopIconList", Make.Sprites("shop", 12))
				.Set("EffecacyIconList", Make.Sprites("effecacy", 12))
				.Set("commonMessageWindow", msgWindow);
			Make.Canvas("UIMessageWindow").Add<UIMessageWindow>().msgwinprefab = msgWindow;

			GameObject loading = Make.Canvas("LoadingUI");
			loading.Add<LoadingUIMgr>(l =>
			{
				l.indicator = loading.At("indicator").Add<CanvasGroup>();
				loading.At("indicator/Text").Text("...");
				l.loading = loading.At("loading");
				l.gauge = loading.At("loading/gauge").Gauge();
			});
		}

		/// <summary>The common message window: a small (00) and a big (01) layout, buttons ok / yes / no.</summary>
		static GameObject MessageWindow()
		{
			return Make.Prefab("CommonMessageWindow", w =>
			{
				UICommonMessageWindow c = w.Add<UICommonMessageWindow>();
				c.prefMessageWindow00 = MessageLayout("MessageWindow00");
				c.prefMessageWindow01 = MessageLayout("MessageWindow01");
			});
		}

		static GameObject MessageLayout(string name)
		{
			GameObject ui = Make.Prefab(name + "_ui", p =>
			{
				p.At("null/title/Text_00").Text();
				p.At("null/Text_00").Text();
				foreach (string b in new[] { "btn0", "btn1", "btn2" }) p.At("null/" + b).Button("", "Text_00");
			});
			return Make.Prefab(name, p =>
			{
				p.Add<UISetupObject>().prefUI = ui;
				p.Add<UIButton>().pair = new[]
				{
					new UISetupBehaviour.PairString { path = "null/btn0", value = "ok" },
					new UISetupBehaviour.PairString { path = "null/btn1", value = "yes" },
					new UISetupBehaviour.PairString { path = "null/btn2", value = "no" },
				};
			});
		}
	}
}
