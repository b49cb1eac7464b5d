using UnityEngine;

/// <summary>
/// デバッグモードでどのシーンに入るかをログに残す。シーンの読み込みは呼び出し側が行う。
/// </summary>
public static class ProjectMng {

	public static void DebugModeIn(string scene)
	{
		Debug.Log("DebugModeIn : " + scene);
	}
}
