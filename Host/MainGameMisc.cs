// Scene "MainGame", part: the sound managers (SoundManager first: SEManager's Awake reads its SE
// volume), the banner "MelletiaBanner" (MelletiaBannerView on the object of its MelletiaAd) and the
// debug overlay "GameDebug" (shown while GameDebugMng.SetDebugActive(true); its buttons are bound
// to DebugMode's scene jumps and clears and to BattleDebug's summons, its two toggles are
// GameDebug's). FileLoadMgr, DownloadMgr, FileVerMgr and AdsenceManager make themselves on first
// use, so the scene holds none of them.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class MainGameMisc
	{
		public static void Build()
		{
			Make.Root("SoundManager").Add<SoundManager>();
			Make.Root("SEManager").Add<SEManager>();

			if (!Make.Kept("MelletiaBanner"))
			{
				GameObject banner = Make.Root("MelletiaBanner");
				banner.Add<MelletiaAd>();
				banner.Add<MelletiaBannerView>();
			}

			GameObject debug = Make.Canvas("GameDebug");
			DebugMode mode = debug.Add<DebugMode>();
			BattleDebug battle = debug.Add<BattleDebug>();
			string[] jumps = { "Title", "MainGame", "Battle", "MonsterDescriptionModel", "Gacha", "Ranking", "CacheClr", "SaveClr" };
			foreach (string j in jumps) Bind(debug, "Buttons/" + j, mode, "On" + j);
			string[] summons = { "Soldier", "Monster1", "Monster2", "Monster3", "Monster4", "MonsterDel" };
			foreach (string s in summons) Bind(debug, "Buttons/" + s, battle, "On" + s);
			debug.Add<GameDebug>(g =>
			{
				g.coinWaitTgl = DebugToggle(debug, "Toggles/CoinWait");
				g.limitTgl = DebugToggle(debug, "Toggles/Limit");
			});
		}

		static void Bind(GameObject root, string path, MonoBehaviour target, string method)
		{
			Button b = root.At(path).Button(path.Substring(path.LastIndexOf('/') + 1));
			b.onClick.AddPersistentListener(target, method);
		}

		static Toggle DebugToggle(GameObject root, string path)
		{
			GameObject go = root.At(path);
			go.At("Label").Text(go.name);
			return go.Toggle();
		}
	}
}
