// Scene "Gacha": (being written)
using UnityEngine;

namespace Host
{
	public static class GachaScene
	{
		public static void Build()
		{
		}
	}
}
