/*
 * Static helpers over Unity transforms, buttons, animators and resources, shared by the other
 * classes; no call keeps state for the next.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.IO;

//-----------------------------------------
// 共通処理
//-----------------------------------------
public static class Util {

	// プレファブを親の子として生成（ローカルの位置・回転・スケールはプレファブのまま）
	public static GameObject InstantiateChild( Transform parent, GameObject prefab )
	{
		if( prefab == null ) {
			Debug.LogWarning("InstantiateChild: prefab is null");
			return null;
		}
		// worldPositionStays false keeps the prefab's local position, rotation and scale relative
		// to the new parent.
		return UnityEngine.Object.Instantiate( prefab, parent, false );
	}

	// ボタンのリスナーを差し替える
	public static void SetButtonClickListener( Button button, UnityAction action )
	{
		// Clearing first means only the latest action fires. Listeners set in the Inspector are
		// not removed by RemoveAllListeners.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener( action );
	}

	// アニメーションを再生し、終了したらコールバック
	public static IEnumerator PlayAnimationAndWaitEnd( Animator animator, string state, Action onEnd )
	{
		if( animator != null ) {
			animator.Play( state );
			// 再生開始を待つ
			yield return null;
			// A destroyed animator ends the wait and onEnd still runs. A looping state passes 1 at
			// the end of its first cycle.
			while( animator != null && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f ) {
				yield return null;
			}
		}
		if( onEnd != null ) {
			onEnd();
		}
	}

	// 配下すべてから名前で検索（見つからなければ null）
	public static Transform Find( Transform root, string name )
	{
		if( root == null ) return null;
		foreach( Transform child in root ) {
			// Depth-first: a child is checked before its descendants, and the first match in child
			// order wins.
			if( child.name == name ) return child;
			Transform found = Find( child, name );
			if( found != null ) return found;
		}
		return null;
	}

	// 子オブジェクトをすべて削除
	public static void RemoveAllChildren( Transform parent )
	{
		foreach( Transform child in parent ) {
			UnityEngine.Object.Destroy( child.gameObject );
		}
		// Destroy takes effect only at the end of the frame, so detaching makes the parent
		// childless at once.
		parent.DetachChildren();
	}

	public static void Swap<T>( ref T a, ref T b )
	{
		T tmp = a;
		a = b;
		b = tmp;
	}

	// レイヤーの変更
	public static void ChangeLayer( GameObject obj, int layer, bool recursive )
	{
		obj.layer = layer;
		if( !recursive ) return;
		foreach( Transform child in obj.transform ) {
			ChangeLayer( child.gameObject, layer, true );
		}
	}

	// 暗号化されたJSONテーブルの読み込み（Resources の TextAsset を Crypt で復号）
	public static T LoadFromEnctyptedJson<T>( string resource )
	{
		TextAsset asset = Resources.Load<TextAsset>( resource );
		if( asset == null ) {
			Debug.LogError("LoadFromEnctyptedJson: " + resource + " not found");
			return default(T);
		}
		int errorcode = 0;
		using( MemoryStream input = new MemoryStream( asset.bytes ) )
		using( MemoryStream output = new MemoryStream() ) {
			// errorcode carries Crypt's reason when Decrypt fails. A missing asset and a failed
			// decrypt both log and return default(T).
			if( !Crypt.Decrypt( input, output, ref errorcode ) ) {
				Debug.LogError("LoadFromEnctyptedJson: " + resource + " decrypt error " + errorcode);
				return default(T);
			}
			// Decrypted bytes are read as UTF-8, and an empty result becomes default(T) through
			// JsonWrapper.
			return JsonWrapper.ToObject<T>( System.Text.Encoding.UTF8.GetString( output.ToArray() ) );
		}
	}
}
