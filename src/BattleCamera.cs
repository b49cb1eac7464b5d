/*
 * Places the battle camera, using the horizontal unit vector from the boss toward the player
 * monsters as its axis. Normal, WeakAtk and MonsterIn take distance, height and look height from
 * tables indexed by baseType. Any other type is read as an attack camera and offset from Atk_00.
 * The static calls do nothing until an instance has run Awake.
 */
using UnityEngine;

/// <summary>
/// バトルカメラ（GameCamera.GetBattleCamera()）の配置を eBattleCamraType の番号で切り替える。
///  位置はボス（EnemyMng の EnemyPosition）と味方モンスターの出る所（PlayerMonsterMng）を結ぶ線を基準にする。
///  Normal / WeakAtk / MonsterIn はボスの種類（SetTypeCamera）ごとの距離と高さ、
///  Atk_00〜Atk_02 は攻撃するモンスター（self）の周りから target（顎）を映す。
/// </summary>
public class BattleCamera : MonoBehaviour
{
	private static BattleCamera instance = null;

	// 今のボスの種類
	private int baseType = 0;

	// ボスの種類ごとの普段の位置：味方側の後ろへの距離、高さ、ボスの見る高さ
	//  （スカイドラゴン・バードは浮いているので高く見る）
	private static readonly float[] normalDist = { 30.0f, 20.0f, 22.0f, 30.0f, 22.0f, 26.0f };
	private static readonly float[] normalHeight = { 14.0f, 8.0f, 9.0f, 14.0f, 9.0f, 11.0f };
	private static readonly float[] normalLookY = { 15.5f, 5.0f, 6.0f, 15.5f, 6.0f, 8.0f };

	// 攻撃カメラ（Atk_00〜Atk_02）の self からの位置：ボスへの向き、横、高さ
	private static readonly Vector3[] atkOffset = {
		new Vector3( 0.0f, 3.0f, 7.0f ),	// Atk_00 正面から顔
		new Vector3( 8.0f, 3.0f, 2.0f ),	// Atk_01 横から
		new Vector3( 2.0f, 5.0f, -8.0f ),	// Atk_02 背中越しにボスへ
	};

	////////////////////////////////////////////////////////////////////////
	// カメラ切り替え
	public static void ChangeCamera( int type )
	{
		ChangeCamera( type, null, null );
	}

	// カメラ切り替え（攻撃カメラは self の周りから target を映す）
	public static void ChangeCamera( int type, Transform self, Transform target )
	{
		if( instance != null ){
			instance._changeCamera( type, self, target );
		}
	}

	// ボスの種類に合わせた普段のカメラにする
	public static void SetTypeCamera( int baseType )
	{
		if( instance != null ){
			// ボス種別（BOSS_XX）は普通の種別と同じ
			instance.baseType = baseType % (int)eMonsterBaseType.NormalMax;
			instance._changeCamera( (int)eBattleCamraType.Normal, null, null );
		}
	}

	////////////////////////////////////////////////////////////////////////
	void Awake()
	{
		if( instance == null ){
			instance = this;
		} else {
			Destroy( gameObject );
		}
	}

	private void _changeCamera( int type, Transform self, Transform target )
	{
		Transform cam = GameCamera.GetBattleCamera().transform;

		// ボスの位置と、ボスから味方側への水平の向き
		Vector3 boss = EnemyMng.GetMonsterPosition().position;
		Vector3 player = PlayerMonsterMng.instance.transform.position;
		// If the boss and the player share X and Z, Normalize leaves a zero vector. Every offset
		// along front and right then vanishes.
		Vector3 front = player - boss;
		front.y = 0.0f;
		front.Normalize();
		// right is up crossed with front. The attack cameras measure their sideways offset along
		// its negative.
		Vector3 right = Vector3.Cross( Vector3.up, front );

		float dist = normalDist[baseType];
		float height = normalHeight[baseType];
		Vector3 look = boss + Vector3.up * normalLookY[baseType];

		switch( (eBattleCamraType)type ){
		case eBattleCamraType.Normal:
			// 味方側の後ろからボス
			cam.position = player + front * dist + Vector3.up * height;
			cam.LookAt( look );
			break;

		case eBattleCamraType.WeakAtk:
			// 引いて両方を映す
			cam.position = player + front * (dist * 1.5f) + Vector3.up * (height * 1.5f);
			cam.LookAt( (look + player) * 0.5f );
			break;

		case eBattleCamraType.MonsterIn:
			// ボスに寄る
			cam.position = boss + front * (dist * 0.6f) + Vector3.up * height;
			cam.LookAt( look );
			break;

		default:
			{
				// 攻撃カメラ：self から見たボスの向きを前にする
				Vector3 toBoss = -front;
				Vector3 toRight = -right;
				// type must be Atk_00 to Atk_02, or the index falls outside atkOffset. self must
				// be non-null here.
				Vector3 ofst = atkOffset[type - (int)eBattleCamraType.Atk_00];
				// 顎がないモデルは本体を映す
				Vector3 face = (target != null) ? target.position : self.position;

				cam.position = self.position + toRight * ofst.x + Vector3.up * ofst.y + toBoss * ofst.z;
				if( type == (int)eBattleCamraType.Atk_02 ){
					// Atk_02 aims midway between the attacker's face and the boss's look point,
					// keeping both in frame.
					cam.LookAt( (face + look) * 0.5f );
				} else {
					cam.LookAt( face );
				}
			}
			break;
		}
	}
}
