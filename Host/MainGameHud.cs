// Scene "MainGame", part: (being written)
using UnityEngine;

namespace Host
{
	public static class MainGameHud
	{
		public static void Build()
		{
		}

		/// <summary>The options window prefab (OptionWindowController).</summary>
		public static GameObject OptionWindowPrefab() { return null; }
	}
}
