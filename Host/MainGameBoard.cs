// Scene "MainGame", part: (being written)
using UnityEngine;

namespace Host
{
	public static class MainGameBoard
	{
		public static void Build()
		{
		}
	}
}
