/*
 * Scene-persistent singleton that lazily creates one UICommonMessageWindow from msgwinprefab and
 * forwards open and close requests to it, filling button labels from TextManager.
 */
using UnityEngine;

// 共通メッセージコンポーネント
public class UIMessageWindow : MonoBehaviour {

	public GameObject msgwinprefab;			// プレファブオブジェクト
	UICommonMessageWindow  msg;				// 共通メッセージコンポーネント参照用

	// === ゲッター ===

	public static UICommonMessageWindow Msg{
		// Throws a NullReferenceException if read before any UIMessageWindow has woken.
		get{ return instance.msg; }
	}

	// === メソッド ===

	// 決定メッセージを開く
	public static void OpneMiniOK( string title_text, string text, System.Action callback )
	{
		// インスタンスが生成されている場合

		if( instance != null ){

			// ウインドウコンポーネントの空判定

			instance.makeWindow();

			// メッセージ開く

			instance.msg.Open_MiniOK
			(
				title_text, 
				text, 
				TextManager.GetText ( TextTag.CommonOK ),
				callback
			);

		}
	}

	// YesNoメッセージを開く
	public static void OpenMiniYesNo(string title_text, string text, System.Action<bool> callback )
	{
		// インスタンスが生成されている場合

		if( instance != null )
		{
			// ウインドウコンポーネントの空判定

			instance.makeWindow ();

			// 開く

			instance.msg.Open_MiniYesNo
				(
                    title_text,
					TextManager.GetText (TextTag.CommonYes),
					TextManager.GetText (TextTag.CommonNo), 
					text,
				    callback
				);
		}
	}
	// ウィンドウを閉じる
	public static void Close(){

		// インスタンスと参照が生成されている場合

		if( instance != null && instance.msg != null ){

			// 閉じる

			instance.msg.Close();

			// コンポーネント参照を破棄

			instance.msg = null;

		}
	}

	// ライフサイクル

	// 初回呼び出し
	void Awake(){
		// Static calls are silent no-ops until this assignment happens; the duplicate branch keeps
		// the first instance as the only target.
		if (instance == null) {
            // シーンを切り替えても消えないようにしておく。
            instance = base.gameObject.GetComponent< UIMessageWindow >();
            DontDestroyOnLoad (this.gameObject);
		} else {
			// 重複生成防止
			Destroy(this.gameObject);
		}
	}

	// 初回アップデート前
	void Start(){
		
	}

	// ウィンドウを作る
	void makeWindow()
	{
		// もしウインドウ表示がある場合は中断

		if( this.msg != null )
		{
			// An existing window component is reused, so opening twice without Close builds a
			// second message prefab under the same UICommonMessageWindow; Close clears msg so the
			// next open rebuilds it.
			return;
		}

		// メッセージウインドウのインスタンスを生成

		GameObject obj = Instantiate( msgwinprefab );

		// 座標、回転、スケールの初期化
		obj.transform.parent = transform;
		// Reset to the parent's origin at unit scale so the window sits on this persistent object.
		obj.transform.localPosition = new Vector3 (0f, 0f, 0f);
		obj.transform.localScale = new Vector3 (1f, 1f, 1f);

		// コンポーネントの参照

		msg = obj.GetComponent< UICommonMessageWindow >();
	}

	private static UIMessageWindow instance = null;
}
