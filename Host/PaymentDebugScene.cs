// Scene "PaymentDebug": (being written)
using UnityEngine;

namespace Host
{
	public static class PaymentDebugScene
	{
		public static void Build()
		{
		}
	}
}
