// Scene "MainGame", part: (being written)
using UnityEngine;

namespace Host
{
	public static class MainGameRanking
	{
		public static void Build()
		{
		}
	}
}
