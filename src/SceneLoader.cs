/*
 * A throwaway object kept across loads runs a coroutine that shows LoadingUIMgr's screen. It holds
 * the new scene back until both loading and the minimum time are done, then closes the screen and
 * destroys itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// ローディング画面を出しながらシーンを非同期で読み込む。
/// 読み込み用のオブジェクトを作り、シーンをまたいで残し、終わったら消す。
/// </summary>
public class SceneLoader : MonoBehaviour {

	// time 秒は最低ローディング画面を出す
	public static void LoadSceneAsync(string scene, float time)
	{
		GameObject obj = new GameObject("SceneLoader");
		// Without this, the scene switch would destroy the object and stop the coroutine before
		// the screen closes.
		DontDestroyOnLoad(obj);
		SceneLoader loader = obj.AddComponent<SceneLoader>();
		loader.StartCoroutine(loader.load(scene, time));
	}

	IEnumerator load(string scene, float time)
	{
		LoadingUIMgr.Instance().OpenLoading(0.0f);

		AsyncOperation async = SceneManager.LoadSceneAsync(scene);
		// 最低時間が過ぎるまで切り替えない
		async.allowSceneActivation = false;

		// ゲージは読み込み(0.9で読み込み済み)と経過時間の遅い方
		float elapsed = 0.0f;
		float rate = 0.0f;
		while (rate < 1.0f) {
			yield return null;
			elapsed += Time.deltaTime;
			// Progress stops at 0.9 while activation is held, so dividing by 0.9 maps that point
			// to 1.
			float progress = async.isDone ? 1.0f : async.progress / 0.9f;
			// With time 2 s and loading done at 0.5 s, the gauge reads 0.5 at 1 s and reaches 1 at
			// 2 s.
			rate = Mathf.Min(progress, Mathf.Clamp01(elapsed / time));
			LoadingUIMgr.Instance().LoadingGauge(rate);
		}

		async.allowSceneActivation = true;
		yield return async;

		LoadingUIMgr.Instance().CloseLoading();
		Destroy(this.gameObject);
	}
}
