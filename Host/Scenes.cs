// The scenes the scripts load, each built in code with just the objects, names, components and
// inspector values that the scripts look up or bind.
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		public static void RegisterAll()
		{
			Engine.RegisterScene("Title", TitleScene.Build);
			Engine.RegisterScene("MainGame", MainGameScene.Build);
			Engine.RegisterScene("Gacha", GachaScene.Build);
			Engine.RegisterScene("MonsterDescription", MonsterDescriptionScene.Build);
			Engine.RegisterScene("RankingTest", RankingTestScene.Build);
			// A debug scene that no script loads; the start's "scene PaymentDebug" reaches it.
			Engine.RegisterScene("PaymentDebug", PaymentDebugScene.Build);
		}
	}
}
