// Scene "MainGame", part: (being written)
using UnityEngine;

namespace Host
{
	public static class MainGameBattle
	{
		public static void Build()
		{
		}
	}
}
