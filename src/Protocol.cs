//---------------------------------------------------
// 通信で使用するプロトコル定義
//---------------------------------------------------
public class Protocol {
	// 端末のプラットフォーム（NetUtil.GetPlatform）
	public enum ePlatformType {
		/// <summary>
		/// Enum order gives the int codes: ANDROID 0, IOS 1, UNITY 2.
		/// </summary>
		ANDROID,
		IOS,
		UNITY,
	}
}
