using UnityEngine;
using System.Security.Cryptography;

//---------------------------------------------------
// UNITY サーバアクセス用ヘルパー
//---------------------------------------------------

public class NetUtil {
	public static int GetPlatform()
	{
		#if UNITY_ANDROID && !UNITY_EDITOR
			return (int)Protocol.ePlatformType.ANDROID;
		#elif (UNITY_IPHONE || UNITY_IOS) && !UNITY_EDITOR
			return (int)Protocol.ePlatformType.IOS;
		#else
			return (int)Protocol.ePlatformType.UNITY;
		#endif
	}
}
