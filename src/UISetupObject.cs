/*
 * Instantiates the prefUI prefab as a child on Awake and hands the created object to every
 * UISetupBehaviour found on this object or its children. This is how UIButton wires its click
 * listeners before any caller sets a handler.
 */
using System;
using UnityEngine;

[DisallowMultipleComponent]
/// <summary>
/// UI画面自体のセットアップコンポーネント
/// </summary>
public class UISetupObject : MonoBehaviour
{
    // UI本体プレファブ
    public GameObject prefUI;

    // 生成されたUI
    private GameObject m_UIObj;

	/// <summary>
	/// フィールド変数「生成されたUI」のゲッター
	/// </summary>
    public GameObject UIObject
    {
        get { return m_UIObj; }
    }

	/// <summary>
	/// ボタンイベントのデリゲート
	/// </summary>
	/// <param name="func"></param>
    public void SetOnClick_Button(Action<string> func)
    {
        UIButton button = gameObject.GetComponent<UIButton>();
        if (button == null) return;

        // UIButton calls func only when it is non-null, so clicks before this assignment are
        // dropped.
        button.func = func;
    }

	/// <summary>
	/// ボタンのインタラクティブ設定
	/// </summary>
	/// <param name="flg"></param>
	public void ButtonInteractable(bool flg)
	{
		// 登録されているコンポネントを取得
		UIButton button = gameObject.GetComponent<UIButton>();
		if (button == null) return;

		// インタラクティブ設定
		button.Interactable(flg);
	}

    void Awake()
    {
        // UIを生成
        m_UIObj = Util.InstantiateChild(transform, prefUI);
        // When instantiation yields null, no Setup runs and UIObject stays null.
        if (m_UIObj == null) return;

        // 子オブジェクトに設定された型を検索
        UISetupBehaviour[] behaviours = gameObject.GetComponentsInChildren<UISetupBehaviour>();

        // 登録されているオブジェクトのセットアップを開始
        foreach (UISetupBehaviour b in behaviours)
        {
            b.Setup(m_UIObj);
        }
    }
}
