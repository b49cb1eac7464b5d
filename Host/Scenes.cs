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
		}
	}
}
