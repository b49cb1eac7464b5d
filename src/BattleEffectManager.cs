/*
 * Spawns battle effects from EffectPrefab, indexed by eBattleEffect. Bullets, thunder, breath and
 * shields each get a coroutine on this component that runs on BATTLE time. When the flight or the
 * duration ends, Hit sets both flags on the attacker's StepController and the object is destroyed.
 * Durations arrive in frames and become seconds through targetFrameRate. Hit effects from
 * CreateEffect only expire on a fixed timer and never touch a step. The coroutines belong to this
 * component, so if it is disabled or destroyed they stop and the flags are never set.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルのエフェクト管理
///  弾・雷・ブレス・パック（シールド）は飛ぶ時間／出ている時間（フレーム数、Application.targetFrameRate で秒にする）が
///  過ぎたら、攻撃したモンスターの StepController に CalcBulletAttack（ダメージ計算）と EndBullet（演出終了）を立てて消える。
///  時間はバトルの時間（TimeMng.Type.BATTLE）で進む。
/// </summary>
public class BattleEffectManager : MonoBehaviour
{
	private static BattleEffectManager instance = null;

	// エフェクトのプレハブ（eBattleEffect の順）
	public GameObject[] EffectPrefab;

	private const float HIT_EFFECT_TIME = 1.0f;	// ヒットエフェクトの表示時間（秒）

	public static BattleEffectManager Instance()
	{
		return instance;
	}

	void Awake()
	{
		if( instance == null ){
			instance = this;
		} else {
			Destroy( gameObject );
		}
	}

	////////////////////////////////////////////////////////////////////////
	// 弾：delay 待ってから、time かけて攻撃元（顎）から当たる所へ飛ぶ
	public GameObject CreateBallet( MonsterBattleStatus status, float delay, float time, eBattleEffect type )
	{
		Transform from = GetFromTransform( status );
		GameObject obj = Create( type, from.position );
		if( obj != null ){
			// When Create returns null for an out-of-range type, no coroutine starts, so that
			// attack never sets its step flags.
			StartCoroutine( bulletMove( status.Step, obj, from, GetToTransform( status ), FrameToSec( delay ), FrameToSec( time ) ) );
		}
		return obj;
	}

	// 雷：pos に落ちて time の間出ている
	//  isPrefabY が true なら高さはプレハブのまま（空から落ちる）
	public GameObject CreateThunder( MonsterBattleStatus status, float time, eBattleEffect type, Vector3 pos, bool isPrefabY )
	{
		if( isPrefabY && IsEffect( type ) ){
			// Only the prefab's Y is taken; X and Z stay those of pos.
			pos.y = EffectPrefab[(int)type].transform.position.y;
		}
		GameObject obj = Create( type, pos );
		if( obj != null ){
			StartCoroutine( effectLast( status.Step, obj, FrameToSec( time ) ) );
		}
		return obj;
	}

	// ブレス：time の間、攻撃元（顎）から当たる所へ吐く
	public GameObject CreateBreath( MonsterBattleStatus status, float time, eBattleEffect type )
	{
		Transform from = GetFromTransform( status );
		GameObject obj = Create( type, from.position );
		if( obj != null ){
			StartCoroutine( breath( status.Step, obj, from, GetToTransform( status ), FrameToSec( time ) ) );
		}
		return obj;
	}

	// パック：time の間、当たる所を包む
	public GameObject CreateShield( MonsterBattleStatus status, float time, eBattleEffect type )
	{
		GameObject obj = Create( type, GetToTransform( status ).position );
		if( obj != null ){
			StartCoroutine( effectLast( status.Step, obj, FrameToSec( time ) ) );
		}
		return obj;
	}

	// ヒットなどのエフェクト：pos + offset に出て、しばらくすると消える
	public GameObject CreateEffect( Vector3 pos, Vector3 offset, eBattleEffect type )
	{
		GameObject obj = Create( type, pos + offset );
		if( obj != null ){
			Destroy( obj, HIT_EFFECT_TIME );
		}
		return obj;
	}

	////////////////////////////////////////////////////////////////////////
	// テーブルの 0（なし）は -1 になるので作らない
	private bool IsEffect( eBattleEffect type )
	{
		// Any value below 0 or at Max or above, such as the -1 a table 0 becomes, yields no
		// object.
		return type >= 0 && type < eBattleEffect.Max;
	}

	private GameObject Create( eBattleEffect type, Vector3 pos )
	{
		if( !IsEffect( type ) ){
			return null;
		}
		GameObject prefab = EffectPrefab[(int)type];
		return Instantiate( prefab, pos, prefab.transform.rotation );
	}

	// 攻撃元：顎（ないモデルは本体）
	private Transform GetFromTransform( MonsterBattleStatus status )
	{
		Transform trs = status.GetAgoTransform();
		return (trs != null) ? trs : status.MyTransform;
	}

	// 当たる所：相手の頭（ないモデルは相手の位置）
	private Transform GetToTransform( MonsterBattleStatus status )
	{
		Transform trs = status.GetHitTransform();
		return (trs != null) ? trs : status.OppTransform;
	}

	private float FrameToSec( float frame )
	{
		// Example: 30 frames at a target of 60 fps is 0.5 seconds.
		return frame / Application.targetFrameRate;
	}

	// 当たった：ダメージ計算と演出終了を知らせる
	private void Hit( StepController step )
	{
		step.CalcBulletAttack = true;
		step.EndBullet = true;
	}

	private IEnumerator bulletMove( StepController step, GameObject obj, Transform from, Transform to, float delay, float time )
	{
		float count = 0.0f;
		// 発射待ち（口元について行く）
		while( count < delay ){
			// During the delay the bullet follows the mouth, and the flight starts from wherever
			// it is when the delay ends.
			obj.transform.position = from.position;
			count += TimeMng.DeltaTime( TimeMng.Type.BATTLE );
			yield return null;
		}

		// 飛ぶ
		Vector3 start = obj.transform.position;
		obj.transform.LookAt( to.position );
		count = 0.0f;
		while( count < time ){
			count += TimeMng.DeltaTime( TimeMng.Type.BATTLE );
			// The target is read every frame, so the bullet follows a moving target. count/time
			// can pass 1 on the last frame, and Lerp clamps it. A time of 0 skips the loop and
			// hits at once.
			obj.transform.position = Vector3.Lerp( start, to.position, count / time );
			yield return null;
		}

		Hit( step );
		Destroy( obj );
	}

	private IEnumerator breath( StepController step, GameObject obj, Transform from, Transform to, float time )
	{
		float count = 0.0f;
		while( count < time ){
			obj.transform.position = from.position;
			// The breath is re-placed and re-aimed every frame, so it follows both the mouth and
			// the target.
			obj.transform.LookAt( to.position );
			count += TimeMng.DeltaTime( TimeMng.Type.BATTLE );
			yield return null;
		}

		Hit( step );
		Destroy( obj );
	}

	private IEnumerator effectLast( StepController step, GameObject obj, float time )
	{
		float count = 0.0f;
		while( count < time ){
			count += TimeMng.DeltaTime( TimeMng.Type.BATTLE );
			yield return null;
		}

		Hit( step );
		Destroy( obj );
	}
}
