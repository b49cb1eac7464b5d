// Scene "MonsterDescription": (being written)
using UnityEngine;

namespace Host
{
	public static class MonsterDescriptionScene
	{
		public static void Build()
		{
		}
	}
}
