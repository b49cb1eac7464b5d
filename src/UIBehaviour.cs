/*
 * Base for UI components; its click handler calls the given delegate and ignores null.
 */
using UnityEngine;

//---------------------------------------------------
// UI部品の基底クラス
//---------------------------------------------------
public class UIBehaviour : MonoBehaviour {

	// ボタン押下の処理を実行
	public void OnButtonClick( ButtonClickDelegate func )
	{
		if( func != null ) {
			func();
		}
	}
}
