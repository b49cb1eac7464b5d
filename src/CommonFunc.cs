using System.Collections;
using UnityEngine;
using System;
using System.Text.RegularExpressions;

//========================================================
public class CommonFunc
{
//========================================================
	public static float ReturnBig(float a, float b)
	{
		// Ties return a, so either argument may come back when both are equal.
		if( a < b ) { return b; }
		return a;
	}

	public static float ReturnSmall(float a, float b)
	{
		if( a < b ) { return a; }
		return b;
	}


	/// <summary>
	/// 再帰的に子供から名前を検索
	/// </summary>
	/// <param name="obj">親のオブジェクト</param>
	/// <param name="searchObjName">探したいオブジェクトの名前</param>
	/// <returns>見つかったオブジェクト</returns>
	public static GameObject SearchChild(GameObject Obj , string SearchObjName)
	{
		// A null name would make Regex.IsMatch throw, so it is rejected before the pattern test.
		if( null == SearchObjName ) { return null; }
		if (Obj == null) { return null; }

		// The name is matched as a regular expression against ToString(), which also carries the
		// type name, so a plain name matches any object whose text contains it, and characters
		// such as "(" or "." act as pattern syntax.
		string str = Obj.ToString();
		if( Regex.IsMatch( str, SearchObjName ) == true ) { return Obj; }

		// Depth first: the first match in child order wins, so with duplicate names the earlier
		// sibling's subtree is returned.
		foreach(Transform n in Obj.transform)
		{
			GameObject FoundObj = SearchChild(n.gameObject, SearchObjName);

			if (FoundObj != null)
			{
				return FoundObj;
			}
		}
		return null;
	}

	/// <summary>
	/// 再帰的に子供から名前を検索
	/// </summary>
	/// <param name="obj">親のオブジェクト</param>
	/// <param name="searchObjName">探したいオブジェクトの名前</param>
	/// <returns>見つかったオブジェクト</returns>
	public static GameObject SearchChildNameStrict(GameObject Obj, string SearchObjName)
	{
		// Unlike SearchChild, this compares the name exactly with no pattern, so "eye" does not
		// match "eye_L".
		if (null == SearchObjName) { return null; }
		if (Obj == null) { return null; }

		// 名前が一致したら返す
		if (Obj.name.Equals(SearchObjName) == true) { return Obj; }

		foreach (Transform n in Obj.transform)
		{
			GameObject FoundObj = SearchChildNameStrict(n.gameObject, SearchObjName);

			if (FoundObj != null)
			{
				return FoundObj;
			}
		}
		return null;
	}


	/// <summary>
	/// 名前が一致する子供のアクティブ状態を更新
	/// </summary>
	/// <param name="Obj">親のオブジェクト</param>
	/// <param name="searchObjName">探したいオブジェクトの名前</param>
	/// <param name="isActive">アクティブ状態</param>
	/// <returns>見つかったオブジェクト</returns>
	public static GameObject SearchChildAndActive(GameObject Obj , string SearchObjName, bool isActive)
	{
		GameObject newObj = SearchChild( Obj , SearchObjName);
		if (newObj != null) {
			SetActiveRecursively(newObj, isActive);
		}
		return newObj;
	}

	/// <summary>
	/// 名前が一致する子供のレンダー状態を更新
	/// </summary>
	/// <param name="Obj">親のオブジェクト</param>
	/// <param name="searchObjName">探したいオブジェクトの名前</param>
	/// <param name="isRendererIsActive">レンダー状態</param>
	/// <returns>見つかったオブジェクト</returns>
	public static GameObject SearchChildAndRenderEnabled(GameObject Obj , string SearchObjName, bool isRenderEnabled)
	{
		GameObject newObj = SearchChild( Obj , SearchObjName);
		if (newObj != null) {
			// Throws if the found object has no Renderer; only the found object is changed, not
			// its children.
			newObj.transform.GetComponent<Renderer>().enabled = isRenderEnabled;
		}
		return newObj;
	}
	
	/// <summary>
	/// アクティブ状態の取得
	/// </summary>
	/// <param name="obj">ゲームオブジェクト</param>
	public static bool IsActive( GameObject Obj )
	{
		// Throws on a null object, unlike the setters below; activeSelf ignores whether a parent
		// is inactive.
		return Obj.activeSelf;
	}

	/// <summary>
	/// アクティブ状態を更新(子供は更新しない)
	/// </summary>
	/// <param name="Obj">ゲームオブジェクト</param>
	/// <param name="isActive">アクティブ状態</param>
	public static void SetActive(GameObject Obj, bool isActive)
	{
		if (Obj == null) { return; }

		Obj.SetActive(isActive);
	}

	/// <summary>
	/// アクティブ状態を再帰的に更新
	/// </summary>
	/// <param name="obj">親のオブジェクト</pa約ram>
	/// <param name="isActive">アクティブ状態</param>
	public static void SetActiveRecursively(GameObject Obj, bool isActive)
	{
		if (Obj == null) { return; }

		// Children are set before the parent, so a parent is never switched on while its subtree
		// still holds the old state.
		foreach (Transform n in Obj.transform)
		{
			CommonFunc.SetActiveRecursively(n.gameObject, isActive);
		}
		
		CommonFunc.SetActive(Obj, isActive);
	}

	/// <summary>
	/// アクティブ状態を再帰的に更新（子供のみ処理）
	/// </summary>
	/// <param name="obj">親のオブジェクト</pa約ram>
	/// <param name="isActive">アクティブ状態</param>
	public static void SetActiveRecursivelyChild(GameObject Obj, bool isActive)
	{
		if (Obj == null) { return; }

		// The parent itself keeps its state; only its descendants change.
		foreach (Transform n in Obj.transform)
		{
			CommonFunc.SetActiveRecursively(n.gameObject, isActive);
		}
	}

    /// <summary>
	/// オブジェクトの座標を変数で受け取る場合
	/// </summary>
	/// <param name="Pos">自オブジェクトの座標</param>
	/// <param name="Dest">相手オブジェクトの座標</param>
	/// <returns></returns>
	public static float GetDist2D( Vector3 Pos , Vector3 Dest)
	{
		// Distance on the ground plane: y is ignored, so (0,5,0) to (3,0,4) gives 5.
		return Mathf.Sqrt( ( Dest.x - Pos.x ) * ( Dest.x - Pos.x ) +
			               ( Dest.z - Pos.z ) * ( Dest.z - Pos.z ) );
	}

	/// <summary>
	/// オブジェクトの座標を変数で受け取る場合
	/// </summary>
	/// <param name="Pos">自オブジェクトの座標</param>
	/// <param name="Dest">相手オブジェクトの座標</param>
	/// <returns></returns>
	public static float GetDist3D(Vector3 Pos, Vector3 Dest)
	{
		return Mathf.Sqrt((Dest.x - Pos.x) * (Dest.x - Pos.x) +
				          (Dest.y - Pos.y) * (Dest.y - Pos.y) +
						  (Dest.z - Pos.z) * (Dest.z - Pos.z));
	}

    /// <summary>
	/// Tk2D座標をSCREEN座標に変換（X軸）
	/// </summary>
	/// <param name="PosX">Tk2Dのポジション</param>
	/// <returns>Screen座標</returns>
    public static float Tk2DPosToScreenPosX( float PosX )
	{
		// Inverse of ScreenPosXToTk2DPosX: scaled by half the height from the screen centre, so on
		// a 1920x1080 screen 1 gives 960+540 = 1500.
		return PosX * Screen.height * 0.5f + Screen.width * 0.5f;
	}

	/// <summary>
	/// Tk2D座標をSCREEN座標に変換（Y軸）
	/// </summary>
	/// <param name="PosY">Tk2Dのポジション</param>
	/// <returns>Screen座標</returns>
	public static float Tk2DPosToScreenPosY(float PosY)
	{
		// Screen y grows upward while this value is flipped: PosY 1 gives 0 and PosY -1 gives
		// Screen.height.
		return Screen.height - ( PosY + 1f ) * Screen.height * 0.5f;
	}

	/// <summary>
	/// Tk2D座標をSCREEN座標に変換
	/// </summary>
	/// <param name="Size">Tk2Dのサイズ</param>
	/// <returns>Screenのサイズ</returns>
    public static float Tk2DSizeToScreenSize( float Size )
	{
		return Size * Screen.height * 0.5f;
	}

	/// <summary>
	/// Screenサイズを、Tk2Dサイズに変換(ツインタワーからのコンバート)
	/// </summary>
	/// <param name="Size">Screenのサイズ</param>
	/// <returns>Tk2Dサイズ</returns>
	public static float ScreenSizeToTk2DSize( float Size )
	{
		// Inverse of Tk2DSizeToScreenSize: with height 1080, 540 pixels becomes 1.
		return Size / ( Screen.height * 0.5f );
	}

	/// <summary>
	/// ScreenのX値を、Tk2DのX値に変換(ツインタワーからのコンバート)
	/// </summary>
	/// <param name="Size">ScreenのX値</param>
	/// <returns>Tk2DのX値</returns>
	public static float ScreenPosXToTk2DPosX( float PosX )
	{
		// X is measured from the screen centre, then scaled by half the height, so on a 1920x1080
		// screen 1500 gives (1500-960)/540 = 1.
		PosX -= Screen.width * 0.5f;
		return PosX / ( Screen.height * 0.5f );
	}
	
	/// <summary>
	/// 数値配列から指定した数値を検索
	/// </summary>
	/// <param name="Data">配列</param>
	/// <param name="SearchNum">検索する数値</param>
	/// <returns>配列数（見つからない場合 -1 を返す</returns>
	public static int SearchIntArray( int[] Data, int SearchNum )
	{
		// A null array is treated the same as not found.
		if( null == Data ) { return -1; }

		int Length = Data.Length;
		for( int i = 0; i < Length; i++ )
		{
			if( Data[i] == SearchNum ) { return i; }
		}
		return -1;
	}

	/// <summary>
	/// 再帰的にモデルデータを検索
	/// </summary>
	/// <param name="Obj"></param>
	/// <returns></returns>
	public static GameObject SearchModel( GameObject Obj )
	{
		if( null == Obj ) { return null; }
		if( Obj.GetComponent< SkinnedMeshRenderer >() != null )
		{ return Obj; }

		foreach( Transform n in Obj.transform )
		{
			GameObject FoundObj = SearchModel( n.gameObject );
			if( FoundObj != null ) { return FoundObj; }
		}
		return null;
	}

	/// <summary>
	/// 再帰的にオブジェクトを検索
	/// </summary>
	/// <param name="Obj">親のオブジェクト</param>
	/// <returns>見つかったオブジェクト</returns>
	public static GameObject[] SearchSkinnedMeshRendererGameObject( GameObject Obj )
	{
		if( null == Obj ) { return null; }

		// MeshRenderer objects are appended after all SkinnedMeshRenderer objects, so the result
		// is grouped by type, not by hierarchy order.
		ArrayList RendererGameObj = new ArrayList();
		SearchSkinnedMeshRenderer( Obj, RendererGameObj );
		SearchRenderer( Obj, RendererGameObj );
		// Returns null rather than an empty array when nothing is found, so callers must check for
		// null.
		if( RendererGameObj.Count <= 0 ) { return null; }

		return ( GameObject[] )RendererGameObj.ToArray( typeof( GameObject ) );
	}

	/// <summary>
	/// 再帰的にSkinnedMeshRenderer持ちデータを検索
	/// </summary>
	/// <param name="obj">親のオブジェクト</param>
	/// <returns>見つかったオブジェクト</returns>
	public static void SearchSkinnedMeshRenderer( GameObject Obj, ArrayList RendererGameObj )
	{
		if( null == Obj ) { return; }
		if( Obj.GetComponent< SkinnedMeshRenderer >() != null )
		{ RendererGameObj.Add( Obj ); }

		foreach( Transform n in Obj.transform )
		{
			SearchSkinnedMeshRenderer( n.gameObject, RendererGameObj );
		}
	}

	/// <summary>
	/// 再帰的にオブジェクトを検索
	/// </summary>
	/// <param name="Obj">親のオブジェクト</param>
	/// <returns>見つかったオブジェクト</returns>
	public static GameObject[] SearchRendererGameObject( GameObject Obj )
	{
		if( null == Obj ) { return null; }

		ArrayList RendererGameObj = new ArrayList();
		SearchRenderer( Obj, RendererGameObj );
		if( RendererGameObj.Count <= 0 ) { return null; }

		return ( GameObject[] )RendererGameObj.ToArray( typeof( GameObject ) );
	}
	
	/// <summary>
	/// 再帰的にRenderer持ちデータを検索
	/// </summary>
	/// <param name="obj">親のオブジェクト</param>
	/// <returns>見つかったオブジェクト</returns>
	public static void SearchRenderer( GameObject Obj, ArrayList RendererGameObj )
	{
		if( null == Obj ) { return; }
		if( Obj.GetComponent< MeshRenderer >() != null )
		{ RendererGameObj.Add( Obj ); }

		foreach( Transform n in Obj.transform )
		{
			SearchRenderer( n.gameObject, RendererGameObj );
		}
	}

	/// <summary>
	/// 再帰的にオブジェクトのレイヤー設定
	/// </summary>
	/// <param name="Obj">親のオブジェクト</param>
	/// <param name="Layer">対象レイヤー</param>
	/// <returns>なし</returns>
	public static void SetLayerRecursively( GameObject obj, int layer )
	{
		if ( null == obj ) { return; }
		
		obj.layer = layer;
		
		foreach( Transform n in obj.transform )
		{
			SetLayerRecursively( n.gameObject, layer );
		}
	}

	/// <summary>
	/// UNIX時間
	/// </summary>
	/// <returns></returns>
	public static long UnixEpochTimeNow()
	{
		// 621355968000000000 is the tick count of 1970-01-01 UTC; dividing by 10000000 ticks per
		// second gives whole seconds, truncated.
		return ( DateTime.Now.ToUniversalTime().Ticks - 621355968000000000 ) / 10000000;
	}

	/// <summary>
	/// 秒数を文字列に変換
	/// </summary>
	/// <param name="Sec"></param>
	/// <returns></returns>
	public static string SecondCountToString( long Sec )
	{
		// Hours do not wrap at 24: 90061 gives "25:01:01". Negative input produces minus signs in
		// each field.
		long Second = Sec % 60;
		long Minute = (Sec / 60) % 60;
		long Hour = Sec / 3600;

		return Hour.ToString("D02") + ":" + Minute.ToString("D02") + ":" + Second.ToString("D02");
	}

	/// <summary>
	/// 角度の正規化
	/// </summary>
	/// <param name="a_angle">角度</param>
	/// <returns></returns>
	public static float AngleNormalization(float a_angle)
	{
		// Result is in [0, 360): -30 gives 330 and 720 gives 0. Loops run once per 360, so huge
		// inputs are slow.
		while (a_angle < 0.0f) { a_angle += 360.0f; }
		while (360.0f <= a_angle) { a_angle -= 360.0f; }

		return a_angle;
	}

	/// <summary>
	/// ある角度から別の角度に最速で移動するのは時計回りかどうか
	/// </summary>
	/// <param name="a">現在の角度</param>
	/// <param name="b">対象の角度</param>
	/// <returns></returns>
	public static bool AtoBIsTrunLeftIsFast(float a, float b)
	{
		a = AngleNormalization(a);
		b = AngleNormalization(b);

		float temp_a = a;
		float temp_b = b;

		// temp_b is b lifted to at least a, so dist_a is the distance from a to b going upward;
		// dist_b is from b to a going upward. Example a=10, b=350: dist_a=340, dist_b=20, so
		// false.
		while (temp_b < a) { temp_b += 360.0f; }
		while (temp_a < b) { temp_a += 360.0f; }

		float dist_a = Mathf.Abs(temp_b - a);
		float dist_b = Mathf.Abs(temp_a - b);

		// Equal distances, as with 180 apart or a equal to b, return false.
		return dist_a < dist_b;
	}

	/// <summary>
	/// 数値を符号付き文字列に変換
	/// </summary>
	/// <param name="Num"></param>
	/// <returns></returns>
	public static string GetCodeStr(int Num)
	{
		// Zero is shown as "+0".
		if( Num < 0)
		{
			return Num.ToString();
		}

		return "+" + Num.ToString();
	}

	/// <summary>
	/// 指定したオブジェクトのポジションと角度をゼロにする
	/// </summary>
	/// <param name="Obj"></param>
	public static void LocalPosAndRotIsZero(GameObject Obj)
	{
		Obj.transform.localPosition = Vector3.zero;
		Obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
	}

	/// <summary>
	/// 10進数の整数を36進数（英数字）に変換して返します
	/// </summary>
	/// <param name="num">変換する値</param>
	/// <returns></returns>
	public static string EncodeBase36(int Num)
	{
		string[] table = {
	"0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C",
	"D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P",
	"Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z"
};
		string buf = string.Empty;

		// The loop below would leave the string empty for zero, so zero is answered here. Negative
		// input also skips the loop and returns an empty string.
		if (Num == 0)
			return "0";

		while (0 < Num)
		{
			// Digits are prepended, so 71 gives "1Z" (1*36+35).
			buf = table[Num % 36] + buf;
			Num /= 36;
		}

		return buf;
	}
}
