using System;
using UnityEngine.UI;

[UnityEngine.DisallowMultipleComponent]
public class UIButton : UISetupBehaviour
{
	/// <summary>
	/// オブジェクトとボタンイベントリスト
	/// </summary>
    public PairString[] pair;

	/// <summary>
	/// ボタンイベント用のデリゲート
	/// </summary>
	public Action<string> func;

	/// <summary>
	/// ボタンイベント登録
	/// </summary>
	/// <param name="obj"></param>
	public override void Setup(UnityEngine.GameObject obj)
	{
		// オブジェクトとボタンイベントを登録
		foreach (PairString p in pair)
		{
			// オブジェクト取得

			UnityEngine.Transform tr = obj.transform.FindChild(p.path);
			// Entries whose path or Button is missing are skipped silently, so a wrong path in the
			// inspector gives a button that does nothing.
			if (tr == null) continue;

			// パスに応じたオブジェクトのボタンを取得

			Button button = tr.gameObject.GetComponent<Button>();
			if (button == null) continue;

			// パスに応じたオブジェクトのボタンイベントを登録

			string value = p.value;
			// Setup adds listeners without removing any, so calling it twice makes each click fire
			// twice.
			button.onClick.AddListener(() => OnClick(value));
		}
	}

	/// <summary>
	/// ボタンのインタラクティブ設定（ボタン開閉用）
	/// </summary>
	/// <param name="flg"></param>
	public void Interactable(bool flg)
	{
		// 登録されているすべてのボタンを取得

		Button[] buttons = gameObject.GetComponentsInChildren<Button>();

		// 一覧に対してインタラクティブ設定

		foreach (Button button in buttons)
		{
			button.interactable = flg;
		}
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	/// <param name="value"></param>
    private void OnClick(string value)
    {
        // Clicks before a handler is assigned are ignored.
        if (func != null)
        {
            func(value);
        }
    }
}
