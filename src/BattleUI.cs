/*
 * One instance shows skill cut-ins and floating damage numbers. With no instance, the static calls
 * do nothing and IsCutInEnd returns true, so code waiting on it moves on. isCutIn stays true until
 * cutInEnd, passed as the callback to Util.PlayAnimationAndWaitEnd, clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// バトルの UI
///  スキルのカットイン（モンスターの絵とスキル名、アニメーションが終わったら消える）
///  ダメージの数字（上に流れて、しばらくすると消える）
/// </summary>
public class BattleUI : MonoBehaviour
{
	private static BattleUI instance = null;

	// カットイン（普段は非表示、Animator の "CutIn" ステートを再生する）
	public GameObject CutInObj;
	public Image CutInImage;		// モンスターの絵（CutIn/mct<ID>）
	public Text CutInName;			// スキル名

	// ダメージ表示
	public GameObject DamagePrefab;	// Text を持つプレハブ
	public Transform[] DamagePos;	// 表示位置（DamageReq の n で選ぶ）

	private const string CUTIN_STATE = "CutIn";
	private const float DAMAGE_TIME = 1.0f;		// ダメージ表示時間（秒）
	private const float DAMAGE_MOVE = 60.0f;	// ダメージの数字が上に流れる量
	private static readonly Color DAMAGE_COLOR = Color.white;
	private static readonly Color SKILL_DAMAGE_COLOR = new Color( 1.0f, 0.9f, 0.2f, 1.0f );

	private bool isCutIn = false;
	private Coroutine cutInCo = null;

	////////////////////////////////////////////////////////////////////////
	// スキルのカットイン開始
	public static void CutIn( MonsterData data, SSkillData skill )
	{
		if( instance != null ){
			instance._cutIn( data, skill );
		}
	}

	// カットインが終わったか
	public static bool IsCutInEnd()
	{
		if( instance != null ){
			return !instance.isCutIn;
		}
		return true;
	}

	// ダメージ表示
	//  dmg    : ダメージ値
	//  isSkill: スキルのダメージ（色を変える）
	//  n      : 表示位置の番号（DamagePos）
	public static void DamageReq( int dmg, bool isSkill, int n )
	{
		if( instance != null ){
			instance._damageReq( dmg, isSkill, n );
		}
	}

	////////////////////////////////////////////////////////////////////////
	void Awake()
	{
		if( instance == null ){
			instance = this;
			// Hiding the cut-in at start matches isCutIn being false.
			CutInObj.SetActive( false );
		} else {
			Destroy( gameObject );
		}
	}

	private void _cutIn( MonsterData data, SSkillData skill )
	{
		// 再生中なら最初からやりなおす
		if( cutInCo != null ){
			// A stopped coroutine never reaches its callback, so the new cut-in alone clears
			// isCutIn and cutInCo.
			StopCoroutine( cutInCo );
		}

		CutInImage.sprite = MonsterCutIn.GetSprite( data.ID );
		CutInName.text = skill.Name;
		CutInObj.SetActive( true );
		isCutIn = true;

		cutInCo = StartCoroutine( Util.PlayAnimationAndWaitEnd( CutInObj.GetComponent<Animator>(), CUTIN_STATE, cutInEnd ) );
	}

	private void cutInEnd()
	{
		CutInObj.SetActive( false );
		isCutIn = false;
		cutInCo = null;
	}

	private void _damageReq( int dmg, bool isSkill, int n )
	{
		// n must index DamagePos. Each call makes its own object, so several numbers can be shown
		// at once.
		GameObject obj = Util.InstantiateChild( DamagePos[n], DamagePrefab );
		Text text = obj.GetComponentInChildren<Text>();
		text.text = dmg.ToString();
		text.color = isSkill ? SKILL_DAMAGE_COLOR : DAMAGE_COLOR;

		StartCoroutine( damageMove( obj ) );
	}

	// 上に流して消す
	private IEnumerator damageMove( GameObject obj )
	{
		Vector3 start = obj.transform.localPosition;
		float time = 0.0f;
		while( time < DAMAGE_TIME ){
			// Damage numbers move on Unity's Time.deltaTime, not on TimeMng as the battle effects
			// do. Example: at 0.5 s the number is 30 units up.
			time += Time.deltaTime;
			obj.transform.localPosition = start + Vector3.up * (DAMAGE_MOVE * Mathf.Clamp01( time / DAMAGE_TIME ));
			yield return null;
		}
		Destroy( obj );
	}
}
