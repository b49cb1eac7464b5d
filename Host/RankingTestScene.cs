// Scene "RankingTest": (being written)
using UnityEngine;

namespace Host
{
	public static class RankingTestScene
	{
		public static void Build()
		{
		}
	}
}
