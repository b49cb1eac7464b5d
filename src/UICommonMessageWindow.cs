/*
 * Shows a one-button or yes/no message window built from one of two prefabs and reports the user's
 * choice through a callback. Each Open method instantiates the prefab as a child and writes the
 * title, body and button labels by fixed child paths. It shows btn0 for OK or btn1 and btn2 for
 * yes/no, saves the current TouchManager focus and switches it to MESSAGEBOX. Button values arrive
 * through UISetupObject.SetOnClick_Button, and Update routes the back button to the same handlers.
 * Close restores the saved focus and destroys this whole GameObject; the callbacks themselves do
 * not close it.
 */
using UnityEngine;
using UnityEngine.UI;

// 共通メッセージウインドウ
public class UICommonMessageWindow : MonoBehaviour{

	public GameObject prefMessageWindow00;		// 小さいメッセージタイプ
	public GameObject prefMessageWindow01;      // 大きいメッセージタイプ

	UISetupObject m_MsgWin;
	System.Action m_Callback;
	System.Action<bool> m_SelCallback;
	TouchManager.Focus tFocus;
	bool isSel;

	// 決定だけ
	public void Open_MiniOK( string title_text, string text, string close_text, System.Action callback ){

		// プレファブから生成
		m_MsgWin = Util.InstantiateChild( transform , prefMessageWindow00 ).GetComponent< UISetupObject >();
		// 文字適応

		m_MsgWin.UIObject.transform.Find ("null/title/Text_00" ).GetComponent<Text>().text = title_text;
		m_MsgWin.UIObject.transform.Find ("null/Text_00").GetComponent<Text>().text = text;
		m_MsgWin.UIObject.transform.Find ("null/btn0/Text_00").GetComponent<Text>().text = close_text;
		// The mini and big OK variants hide both yes/no buttons and show only btn0, reusing the
		// same prefab layout.
		m_MsgWin.UIObject.transform.Find ("null/btn1").gameObject.SetActive( false );
		m_MsgWin.UIObject.transform.Find ("null/btn2").gameObject.SetActive( false );

		m_MsgWin.UIObject.transform.Find ("null/btn0").gameObject.SetActive( true );


		// The focus saved here is what Close restores; a second Open before Close saves MESSAGEBOX
		// itself, so the earlier focus is not restored.
		tFocus = TouchManager.GetFocus();
		TouchManager.ChangeFocus(TouchManager.Focus.MESSAGEBOX);
		// isSel decides in Update whether the back button answers no or OK.
		isSel = false;

		m_Callback = callback;
		// The lambda captures callback directly, so OnClick_OK ignores the value and any button
		// value fires it.
		m_MsgWin.SetOnClick_Button (( string value) => OnClick_OK( value, callback ) );
	}

	// 決定だけ
	public void Open_BigOK( string title_text, string text, string close_text, System.Action callback ){
		
		// プレファブから生成
		m_MsgWin = Util.InstantiateChild( transform , prefMessageWindow01 ).GetComponent< UISetupObject >();

		m_MsgWin.UIObject.transform.Find ("null/btn1").gameObject.SetActive( false );
		m_MsgWin.UIObject.transform.Find ("null/btn2").gameObject.SetActive( false );
		
		m_MsgWin.UIObject.transform.Find ("null/btn0").gameObject.SetActive( true );
		
		// 文字適応
		m_MsgWin.UIObject.transform.Find ("null/title/Text_00" ).GetComponent<Text>().text = title_text;
		m_MsgWin.UIObject.transform.Find ("null/Text_00").GetComponent<Text>().text = text;
		m_MsgWin.UIObject.transform.Find ("null/btn0/Text_00").GetComponent<Text>().text = close_text;
		
		tFocus = TouchManager.GetFocus();
		TouchManager.ChangeFocus(TouchManager.Focus.MESSAGEBOX);
		isSel = false;

		m_Callback = callback;
		m_MsgWin.SetOnClick_Button (( string value) => OnClick_OK( value, callback ) );
	}
	
	// YES NO メッセージ
	public void Open_MiniYesNo( string title_text, string yes_text, string no_text, string text, System.Action<bool> callback ){
		
		// プレファブから生成
		m_MsgWin = Util.InstantiateChild( transform , prefMessageWindow00 ).GetComponent< UISetupObject >();
		
		// 文字適応
		m_MsgWin.UIObject.transform.Find ("null/title/Text_00" ).GetComponent<Text>().text = title_text;
		m_MsgWin.UIObject.transform.Find ("null/btn1/Text_00" ).GetComponent<Text>().text = yes_text;
		m_MsgWin.UIObject.transform.Find ("null/btn2/Text_00" ).GetComponent<Text>().text = no_text;
		m_MsgWin.UIObject.transform.Find ("null/Text_00").GetComponent<Text>().text = text;
		m_MsgWin.UIObject.transform.Find ("null/btn1").gameObject.SetActive( true );
		m_MsgWin.UIObject.transform.Find ("null/btn2").gameObject.SetActive( true );
		m_MsgWin.UIObject.transform.Find ("null/btn0").gameObject.SetActive( false );
		
		tFocus = TouchManager.GetFocus();
		TouchManager.ChangeFocus(TouchManager.Focus.MESSAGEBOX);
		isSel = true;

		// コールバック処理を設定
		m_SelCallback = callback;
		m_MsgWin.SetOnClick_Button (( string value) => OnClick_YesNo( value, callback ) );
	}

	// YES NO メッセージ
	public void Open_BigYesNo( string title_text, string yes_text, string no_text, string text, System.Action<bool> callback ){
		
		// プレファブから生成
		m_MsgWin = Util.InstantiateChild( transform , prefMessageWindow01 ).GetComponent< UISetupObject >();
		m_MsgWin.UIObject.transform.Find ("null/btn1").gameObject.SetActive( true );
		m_MsgWin.UIObject.transform.Find ("null/btn2").gameObject.SetActive( true );
		m_MsgWin.UIObject.transform.Find ("null/btn0").gameObject.SetActive( false );
		
		// 文字適応
		m_MsgWin.UIObject.transform.Find ("null/title/Text_00" ).GetComponent<Text>().text = title_text;
		m_MsgWin.UIObject.transform.Find ("null/btn1/Text_00" ).GetComponent<Text>().text = yes_text;
		m_MsgWin.UIObject.transform.Find ("null/btn2/Text_00" ).GetComponent<Text>().text = no_text;
		m_MsgWin.UIObject.transform.Find ("null/Text_00").GetComponent<Text>().text = text;
		
		tFocus = TouchManager.GetFocus();
		TouchManager.ChangeFocus(TouchManager.Focus.MESSAGEBOX);
		isSel = true;
		
		// コールバック処理を設定
		m_SelCallback = callback;
		m_MsgWin.SetOnClick_Button (( string value) => OnClick_YesNo( value, callback ) );
	}

	public void Close(){
		// Destroys this component's own GameObject, which also removes every window instantiated
		// under it.
		TouchManager.ChangeFocus(tFocus);
		// 閉じる
		Destroy( this.gameObject );
	}

	private void OnClick_OK( string value ,System.Action callback ){
		callback();
	}

	private void OnClick_YesNo( string value ,System.Action<bool> callback ){

		// Values come from the strings configured on the UIButton pairs; only yes and no trigger
		// the callback, and anything else is ignored.
		switch( value ){

		case "yes":
			callback( true );
			break;

		case "no":
			callback( false );
			break;
		}
	}

	void Update(){

		// バックボタンを押された時
		if( TouchManager.BackBtn(TouchManager.Focus.MESSAGEBOX ) ){

			if( isSel ){
				// Back acts like pressing no in a yes/no window, or like the single button
				// otherwise, and it fires on each frame that TouchManager.BackBtn reports true for
				// MESSAGEBOX focus.
				OnClick_YesNo( "no", m_SelCallback );
			}else{
				OnClick_OK( "ok", m_Callback );
			}
		}
	}
}
