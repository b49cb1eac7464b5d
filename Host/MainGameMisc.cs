// Scene "MainGame", part: (being written)
using UnityEngine;

namespace Host
{
	public static class MainGameMisc
	{
		public static void Build()
		{
		}
	}
}
