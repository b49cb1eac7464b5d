// Scene "MainGame", part: (being written)
using UnityEngine;

namespace Host
{
	public static class MainGameShop
	{
		public static void Build()
		{
		}

		/// <summary>The shop window prefab (ShopListController).</summary>
		public static GameObject ShopListPrefab() { return null; }
	}
}
