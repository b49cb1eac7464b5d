/*
 * Spawns the drawn monster under a parent and drives its summon grow-in. The scale goes from 0 to
 * 1 as the summon timer, advanced on the GLOBAL clock, runs over m_SummonAnimTime. CreateMonster
 * must come before the animation and PlayMonsterAnim calls, since they use m_MonsterMain.
 * DestroyMonster clears it again.
 */
using UnityEngine;

/// <summary>
/// ガチャで引いたモンスターの表示
///   MonsterMain のプレハブから非同期で生成し、召喚アニメ（0 から等倍に大きくなる）を進める。
///   isLoading は生成を始めてから DestroyMonster まで true、isCreated はモデルができたら true。
/// </summary>
public class GachaMonsterController : MonoBehaviour
{
	// MonsterMain を持つプレハブ（MonsterPrefab に種別ごとの Monster）
	[SerializeField] GameObject m_PrefMonsterMain	= null;

	// 召喚位置（召喚エフェクトの位置）と向き
	[SerializeField] Vector3 m_MonsterPos	= new Vector3(-0.5f, 0.0f, -1.5f);
	[SerializeField] Vector3 m_MonsterRot	= new Vector3(270.0f, 0.0f, 0.0f);

	// 召喚アニメの長さ（秒）
	[SerializeField] float m_SummonAnimTime	= 1.0f;

	MonsterMain	m_MonsterMain	= null;
	float		m_SummonTime	= 0.0f;

	public bool isLoading
	{
		// True from CreateMonster until DestroyMonster, even while the model is still being built.
		get { return m_MonsterMain != null; }
	}

	public bool isCreated
	{
		get { return m_MonsterMain != null && m_MonsterMain.isCreate; }
	}

	// モンスター生成（召喚アニメの最初、大きさ 0 で置く）
	public void CreateMonster( MonsterData data, Transform parent )
	{
		GameObject obj = Instantiate(m_PrefMonsterMain);
		obj.transform.SetParent(parent, false);
		obj.transform.localPosition		= m_MonsterPos;
		obj.transform.localEulerAngles	= m_MonsterRot;

		m_MonsterMain = obj.GetComponent<MonsterMain>();
		m_MonsterMain.Create(data.ID, null);

		// This also resets the timer to 0, so a new summon does not continue from the previous
		// one's time.
		UpdateSummonAnim(0.0f);
	}

	// 召喚アニメを1フレーム進める
	public void UpdateSummonAnim()
	{
		m_SummonTime += TimeMng.DeltaTime(TimeMng.Type.GLOBAL);
		// With the default 1 second, 0.5 s elapsed gives scale 0.5. Past the end the clamp holds
		// the scale at 1.
		UpdateSummonAnim(m_SummonTime / m_SummonAnimTime);
	}

	// 召喚アニメを normalizedTime（0〜1）の状態にする
	public void UpdateSummonAnim( float normalizedTime )
	{
		float t = Mathf.Clamp01(normalizedTime);
		// Writing the clamped time back stops the timer from growing past the end. It also makes a
		// jump to a given normalizedTime resume from that point.
		m_SummonTime = t * m_SummonAnimTime;
		m_MonsterMain.transform.localScale = new Vector3(t, t, t);
	}

	// モンスターのアニメ再生（Animator のステート名）
	public void PlayMonsterAnim( string animName )
	{
		m_MonsterMain.GetAnimator().Play(animName, 0, 0.0f);
	}

	// モンスター破棄
	public void DestroyMonster()
	{
		Destroy(m_MonsterMain.gameObject);
		m_MonsterMain = null;
	}
}
