/*
 * Builds a model under this object, either at once from a prefab or after polling an asset-bundle
 * load. Motion numbers (state, sub) become animator state names, and those states are played.
 * Every frame, Update sets the Animator speed from UpdateTime's clock and checks whether a
 * one-shot motion has finished. When one has, it switches back to idle, except for death, which
 * holds its last pose. The motion calls need m_Animator, and only model creation sets it, so a
 * model must be created before any motion is changed. HeadRotExec turns the given head bones
 * toward the frontmost camera that sees this layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アニメーションするキャラクターの基底（Monster の親）
/// モデルをプレハブかアセットバンドルから作ってこのオブジェクトの下に置き、
/// モーション番号（state, sub）を AnimNameList のアニメーション名にして Animator で再生する。
/// アニメーションの速さは UpdateTime の TimeMng の時間に合わせる（0 は止める）。
/// </summary>
public class AnimCharacter : MonoBehaviour
{
	// アニメーション名のリスト（MonsterMain が渡す）
	public string[] AnimNameList;
	// アニメーション（AnimNameList と同じ並び）
	public AnimationClip[] AnimList;
	// AnimatorController のバンドル名
	public string AnimCtlName;
	// AnimatorController（ステート名がアニメーション名）
	public RuntimeAnimatorController RuntimeAnim;

	// アニメーションを動かす時間（TimeMng.Type の番号、0 は止めておく）
	public int UpdateTime = (int)MonsterBase.Timer.Monster;

	// 首振りの最大角度（度）
	private const float HEAD_ROT_MAX = 30.0f;

	// モデル
	protected GameObject m_Model;
	// 首を回す軸
	protected eHeadRotType m_HeadRotType = eHeadRotType.RotX;

	private Animator m_Animator;
	/// <summary>
	/// Set only at the very end of CraeteModelFromPrefab, so isCreate stays false while the
	/// asset-bundle coroutine is still waiting.
	/// </summary>
	private bool m_IsCreate = false;

	// 再生中のモーション
	private int m_MotionState;
	private int m_MotionSub;
	private string m_MotionName;
	private bool m_MotionEnd;		// 最後まで再生した
	/// <summary>
	/// Cleared by SetMotion and MotionFix, and cleared again each time IsMotionChanged reads it.
	/// </summary>
	private bool m_MotionChanged;	// 終わって待機に戻った（１回だけ返す）
	private bool m_MotionStop;		// 止めている

	// 首の元の回転と、かけた回転
	private Dictionary<Transform, Quaternion> m_HeadBaseRot = new Dictionary<Transform, Quaternion>();
	/// <summary>
	/// Holds the rotation written last time, so HeadRotExec can tell whether the animation has
	/// written the bone since then.
	/// </summary>
	private Dictionary<Transform, Quaternion> m_HeadSetRot = new Dictionary<Transform, Quaternion>();

	///======================================================///
	/// モーション番号 → アニメーション名
	///  [state][sub]
	///  0: 待機
	///  1: 移動（登場の歩き）
	///  2: ダメージ・死亡  0 ダメージ / 1 回避 / 2 死亡 / 3 死亡（地面に落ちる）/ 4 跳ね返しのダメージ
	///  3: 登場（ボスの登場・弱攻撃の反撃）
	///  4: 攻撃（スキルの MotionNo）
	///======================================================///
	private static readonly string[][] s_MotionName = new string[][]{
		new string[]{ "an0000_xx_idle", "an0001_xx_idle", "an0002_xx_buddy", "an0003_xx_buddy", "an0004_xx_idleBAD" },
		new string[]{ "an0100_xx_move", "an0120_xx_walk", "an0110_xx_turnL", "an0110_xx_turnR", "an0101_xx_stop" },
		new string[]{ "an0300_xx_damage", "an0302_xx_avoid", "an0301_xx_dead", "an0301_1x_dead", "an0302_xx_avoid" },
		new string[]{ "an0400_xx_appear", "an0401_xx_dig" },
		new string[]{ "an0200_xx_attack", "an0201_xx_attack", "an0202_xx_attack" },
	};

	// 繰り返すモーション（待機・移動・歩き）
	private static bool IsLoopMotion( int state, int sub )
	{
		// All idle subs loop, and so do move and walk (state 1, subs 0 and 1). Turns and stop
		// (subs 2 to 4) end, so Update checks them.
		return state == 0 || (state == 1 && sub <= 1);
	}

	// 終わっても待機に戻らないモーション（死亡）
	private static bool IsHoldMotion( int state, int sub )
	{
		// Only the two death entries hold. Damage, avoid and the rebound damage (subs 0, 1 and 4)
		// fall back to idle.
		return state == 2 && (sub == 2 || sub == 3);
	}

	/////////////////////////////////
	////プロパティ
	/////////////////////////////////
	public bool isCreate {
		get { return m_IsCreate; }
	}

	///======================================================///
	/// モデル生成
	///======================================================///

	// プレハブからモデルを作る
	public void CraeteModelFromPrefab( GameObject prefab )
	{
		m_Model = Instantiate( prefab, transform, false );

		// The first Animator among the model's children drives every motion. RuntimeAnim, if set,
		// replaces its controller.
		m_Animator = m_Model.GetComponentInChildren<Animator>();
		if( RuntimeAnim != null ){
			m_Animator.runtimeAnimatorController = RuntimeAnim;
		}

		// 目パチ
		DeformEye eye = m_Model.GetComponentInChildren<DeformEye>( true );
		if( eye != null ){
			eye.Create();
		}

		// 待機から始める
		ForceChangeMotion( 0, 0 );
		// Setting the speed right after the first Play makes the first frame already follow
		// UpdateTime's clock instead of the Animator's default.
		m_Animator.speed = GetTimeScale();

		m_IsCreate = true;
	}

	// アセットバンドルからモデルを作る
	public IEnumerator CreateModelFromStreamingAsset( string path )
	{
		int loadID = AssetBundleMgr.LoadReq( path );

		Object asset = null;
		// Polls once per frame until GetAsset_Monster returns a non-null asset for this load ID,
		// so the model appears only in a later frame.
		while( (asset = AssetBundleMgr.GetAsset_Monster( loadID )) == null ){
			yield return null;
		}

		CraeteModelFromPrefab( asset as GameObject );
	}

	///======================================================///
	/// アニメーション
	///======================================================///

	public Animator GetAnimator()
	{
		return m_Animator;
	}

	// モーション変更（同じモーションを再生中ならそのまま）
	public void ChangeMotion( int state, int sub_state )
	{
		string name = GetMotionName( state, sub_state );
		// A motion with the same name is skipped only while it is still running. If it has ended
		// or was stopped, it restarts from time 0. Example: ChangeMotion(0,0) every frame keeps
		// idle running, but after MotionStop the same call replays idle.
		if( name == m_MotionName && !m_MotionEnd && !m_MotionStop ){
			return;
		}
		SetMotion( state, sub_state, name );
		m_Animator.Play( name, 0, 0.0f );
	}

	// モーション変更（最初から再生しなおす）
	public void ForceChangeMotion( int state, int sub_state )
	{
		string name = GetMotionName( state, sub_state );
		SetMotion( state, sub_state, name );
		m_Animator.Play( name, 0, 0.0f );
	}

	// Trigger でモーション変更
	public void SetTrigger( int state, int sub_state )
	{
		string name = GetMotionName( state, sub_state );
		SetMotion( state, sub_state, name );
		// The animation name is used as the trigger parameter's name. The bookkeeping is reset as
		// Play does, so Update's end check works on the motion the trigger starts.
		m_Animator.SetTrigger( name );
	}

	// 最後まで再生したか（繰り返すモーションは終わらない）
	public bool IsMotionEnd()
	{
		return m_MotionEnd;
	}

	// 再生が終わって次のモーションに変わったか（変わったことは１回だけ返す）
	public bool IsMotionChanged()
	{
		bool ret = m_MotionChanged;
		m_MotionChanged = false;
		return ret;
	}

	// モーションを止める
	public void MotionStop()
	{
		// m_MotionStop keeps GetTimeScale at 0 in every later Update, until a motion call clears
		// it through SetMotion.
		m_MotionStop = true;
		m_Animator.speed = 0.0f;
	}

	// 指定のステートの指定の時間で止める
	public void MotionFix( string name, float normalizetime )
	{
		// State and sub are left as they were, but m_MotionStop is true, so a later ChangeMotion
		// with the same name replays instead of being skipped.
		m_MotionName = name;
		m_MotionEnd = false;
		m_MotionChanged = false;
		m_MotionStop = true;
		m_Animator.Play( name, 0, normalizetime );
		m_Animator.speed = 0.0f;
	}

	public float GetMotionNormalizedTime()
	{
		return m_Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime;
	}

	// モーション番号からアニメーション名
	private string GetMotionName( int state, int sub_state )
	{
		// State and sub must lie within the table. State 3 has only two subs, so sub 2 there
		// throws an index error.
		string name = s_MotionName[state][sub_state];
		if( AnimNameList == null ){
			return name;
		}

		// リストにあればその名前、なければ同じ番号（an0301 など）の別のアニメーション
		string code = name.Substring( 0, 6 );
		string same = null;
		foreach( string anim in AnimNameList ){
			if( anim == name ){
				return anim;
			}
			if( same == null && anim.StartsWith( code ) ){
				same = anim;
			}
		}
		return same ?? name;
	}

	private void SetMotion( int state, int sub_state, string name )
	{
		m_MotionState = state;
		m_MotionSub = sub_state;
		m_MotionName = name;
		m_MotionEnd = false;
		m_MotionChanged = false;
		m_MotionStop = false;
	}

	// アニメーションの速さ（UpdateTime の時間の流れ）
	private float GetTimeScale()
	{
		if( m_MotionStop || UpdateTime == 0 ){
			return 0.0f;
		}
		// A zero frame time, as when Unity's time scale is 0, would divide by zero, so the current
		// speed is kept.
		if( Time.deltaTime <= 0.0f ){
			return m_Animator.speed;
		}
		// Example: a TimeMng delta of 0.008 over a Time.deltaTime of 0.016 plays at speed 0.5.
		return TimeMng.DeltaTime( (TimeMng.Type)UpdateTime ) / Time.deltaTime;
	}

	void Update()
	{
		if( m_Animator == null ){
			return;
		}

		m_Animator.speed = GetTimeScale();

		// 終わりのあるモーションの終了確認
		if( m_MotionStop || m_MotionEnd || IsLoopMotion( m_MotionState, m_MotionSub ) ){
			return;
		}
		// A normalized time of 1.0 is the end of one full play of the clip.
		if( m_Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f ){
			return;
		}
		m_MotionEnd = true;

		// 死亡は最後の形のまま、それ以外は待機に戻る
		if( !IsHoldMotion( m_MotionState, m_MotionSub ) ){
			// Idle is played directly, without SetMotion, so m_MotionState and m_MotionSub still
			// name the finished motion and m_MotionEnd stays true. This check therefore does not
			// run again.
			m_Animator.Play( GetMotionName( 0, 0 ), 0, 0.0f );
			m_MotionChanged = true;
		}
	}

	///======================================================///
	/// 首の向き
	///  モデルを映しているカメラの方へ、首の骨を m_HeadRotType の軸で回す
	///  （正面はモデルの -Y：呼び出し側が X 270 度で立てている）
	///  回す角度は HEAD_ROT_MAX までで、骨の数で分ける
	///======================================================///
	public void HeadRotExec( Transform[] trs )
	{
		// Counting the non-null bones lets the angle be split among them, so the total turn stays
		// within HEAD_ROT_MAX.
		int num = 0;
		foreach( Transform t in trs ){
			if( t != null ){
				++num;
			}
		}
		if( num == 0 ){
			return;
		}

		Camera cam = GetViewCamera();
		if( cam == null ){
			return;
		}

		// 正面とカメラの方向の水平の角度差
		Vector3 front = -transform.up;
		Vector3 toCam = cam.transform.position - transform.position;
		float angle = Mathf.Atan2( toCam.x, toCam.z ) * Mathf.Rad2Deg - Mathf.Atan2( front.x, front.z ) * Mathf.Rad2Deg;
		// Wraps the difference into [-180, 180). Example: 350 becomes Repeat(530, 360) - 180 =
		// -10.
		angle = Mathf.Repeat( angle + 180.0f, 360.0f ) - 180.0f;
		// Example: 45 degrees with 3 bones is clamped to 30, so each bone turns 10.
		angle = Mathf.Clamp( angle, -HEAD_ROT_MAX, HEAD_ROT_MAX ) / num;

		Vector3 axis;
		switch( m_HeadRotType ){
		case eHeadRotType.RotMinusY:	axis = -Vector3.up;			break;
		case eHeadRotType.RotMinusZ:	axis = -Vector3.forward;	break;
		// RotX and any other value turn about local +X.
		default:						axis = Vector3.right;		break;
		}

		foreach( Transform t in trs ){
			if( t == null ){
				continue;
			}
			// アニメーションが書いた回転を元にする（書かれていなければ前の元の回転）
			Quaternion baseRot = t.localRotation;
			Quaternion setRot;
			// If the bone still has the rotation set last frame, the animation did not write it
			// this frame. The stored base is reused so the turns do not build up frame after
			// frame.
			if( m_HeadSetRot.TryGetValue( t, out setRot ) && setRot == t.localRotation ){
				baseRot = m_HeadBaseRot[t];
			}
			m_HeadBaseRot[t] = baseRot;
			t.localRotation = baseRot * Quaternion.AngleAxis( angle, axis );
			m_HeadSetRot[t] = t.localRotation;
		}
	}

	// このモデルのレイヤーを映しているカメラ（一番手前のもの）
	private Camera GetViewCamera()
	{
		Camera ret = null;
		int mask = 1 << gameObject.layer;
		foreach( Camera cam in FindObjectsOfType<Camera>() ){
			if( !cam.enabled || (cam.cullingMask & mask) == 0 ){
				continue;
			}
			// The camera with the highest depth is drawn on top, so it counts as frontmost. On
			// equal depth, the first camera found is kept.
			if( ret == null || cam.depth > ret.depth ){
				ret = cam;
			}
		}
		return ret;
	}
}
