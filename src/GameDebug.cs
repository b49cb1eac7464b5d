/*
 * Mirrors GameDebugMng's coin-wait and limit flags in two toggles that write changes back, and
 * shows the panel only while debug is active.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// MainGame のデバッグ表示。
/// ボタンはインスペクタで同じオブジェクトの DebugMode(シーン移動・キャッシュ/セーブ削除)と
/// BattleDebug(召喚獣・兵士)のメソッドにつなぐ。
/// トグルでコイン待ちと発射制限を切り替える。GameDebugMng.SetDebugActive で表示/非表示。
/// </summary>
public class GameDebug : MonoBehaviour {

	public static GameDebug instance = null;

	public Toggle coinWaitTgl;		// on: 発射の待ち時間あり
	public Toggle limitTgl;			// on: 発射制限なし

	void Awake()
	{
		instance = this;

		coinWaitTgl.isOn = GameDebugMng.CoinWaitFlg();
		// isOn is set before the listener is added, so loading the stored flag does not call the
		// setter back.
		coinWaitTgl.onValueChanged.AddListener(GameDebugMng.SetCoinWaitFlg);
		limitTgl.isOn = GameDebugMng.LimitFlg();
		limitTgl.onValueChanged.AddListener(GameDebugMng.SetLimitFlg);

		// デバッグが有効な間だけ表示
		enabled = GameDebugMng.IsDebugActive();
		gameObject.SetActive(enabled);
	}
}
