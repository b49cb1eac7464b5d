/*
 * Logs the debug scene choice and arms a one-shot check on the next full scene load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// デバッグモードでどのシーンに入るかをログに残す。シーンの読み込みは呼び出し側が行う。
/// 盤面のないシーンへ移ったら定期セーブを止める (MainGame に戻ると mainGame.Start が再開する)。
/// </summary>
public static class ProjectMng {

	public static void DebugModeIn(string scene)
	{
		Debug.Log("DebugModeIn : " + scene);
		// Removing first keeps the handler from being registered twice if DebugModeIn is called
		// again.
		SceneManager.sceneLoaded -= sceneLoaded;
		SceneManager.sceneLoaded += sceneLoaded;
	}

	static void sceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (mode != LoadSceneMode.Single) return;
		// Unsubscribes on the first Single load, so only that load is checked; additive loads pass
		// by.
		SceneManager.sceneLoaded -= sceneLoaded;
		if (scene.name != "MainGame") LocalFileMng.GameSaveStop();
	}
}
