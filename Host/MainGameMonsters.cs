// Scene "MainGame", part: (being written)
using UnityEngine;

namespace Host
{
	public static class MainGameMonsters
	{
		public static void Build()
		{
		}

		/// <summary>A monster thumbnail prefab (MonsterThumbnailController), used by the HUD, windows and summon.</summary>
		public static GameObject ThumbnailPrefab() { return null; }
		/// <summary>The monster list window prefab (MonsterListController).</summary>
		public static GameObject MonsterListPrefab() { return null; }
		/// <summary>The acquisition popup prefab (MonsterAcquisitionController).</summary>
		public static GameObject AcquisitionPrefab() { return null; }
		/// <summary>The level-up (composition) popup prefab (MonsterCompositionController).</summary>
		public static GameObject CompositionPrefab() { return null; }
	}
}
