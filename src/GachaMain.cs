/*
 * Runs a summon scene as three states (Menu, Gacha, GachaResult), each split into Init, Exec,
 * Check and Exit steps that Update dispatches. CalcGacha makes one draw through GachaManager and
 * registers the monsters with MonsterStatus. OneGacha then raises m_GachaRequest, and the Menu
 * check turns that into a loaded monster and a switch to Gacha. Gacha plays the magician and
 * camera summon animations, spawns the effect partway through, and moves on when both animations
 * end or a skip is requested. GachaResult shows a window built from the first result.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GachaMain : MonoBehaviour
{
	[SerializeField] GameObject m_PrefMap			= null; 
	[SerializeField] GameObject m_PrefMagician		= null; 
	[SerializeField] GameObject m_PrefCameraLight	= null;
	[SerializeField] GameObject m_PrefSummonEffect	= null; 
	[SerializeField] GachaMonsterController m_Monster	= null;

	Animator	m_MagicianAnimator	= null;
	GameObject	m_CameraLight		= null;
	Animator	m_CameraAnimator	= null;
	GameObject	m_SummonEffect		= null;

	/// <summary>
	/// In Menu the camera rig sits 4 units along z. Summon moves it back to the parent's origin.
	/// </summary>
	Vector3 m_MenuCameraPos		= new Vector3(0.0f, 0.0f, 4.0f);
	Vector3 m_SummonCameraPos	= new Vector3(0.0f, 0.0f, 0.0f);


	enum State
	{
		Menu,
		Gacha,
		GachaResult,
	}

	enum SubState
	{
		Init,
		Exec,
		Check,
		Exit,
	}

	/// <summary>
	/// A pending switch waits in m_RequestState and m_ChangeStateRequest until Update applies it. A
	/// request made during Check applies in the same frame, and one made from a button callback
	/// applies on the next Update.
	/// </summary>
	State m_CurrentState	= State.Menu;
	State m_PrevState 		= State.Menu;
	State m_RequestState 	= State.Menu;
	bool m_ChangeStateRequest = false;
	GachaManager m_Gacha	= null;
	/// <summary>
	/// Blocks a second draw. ExecGacha sets it, and it is cleared on leaving Gacha or by the retry
	/// button.
	/// </summary>
	bool m_GachaRequest 	= false;
	bool m_SkipGachaEffectRequest		= false;
	/// <summary>
	/// Turns true 0.5 s after the summon effect spawns. From then on, each Exec advances the
	/// monster's summon animation.
	/// </summary>
	bool m_DoUpdateMonsterSummonAnim	= false;

	/// <summary>
	/// Indexed by MonsterData.BaseType, as is MonsterAppearSE, so both tables need an entry for
	/// every base type.
	/// </summary>
	readonly string[] m_ResultCameraAnimNameTable	
		= new string[]{ 
			"WV",
			"WO",
			"HR",
			"BD",
			"BF",
			"DR"
		};
	static readonly string[] MonsterAppearSE 
		= new string[]{
			"APPEAR_SKYDRAGON",
			"APPEAR_DOG",
			"APPEAR_HORSE",
			"APPEAR_BIRD",
			"APPEAR_COW",
			"APPEAR_SNAKEDRAGON",
		};
	

	/// <summary>
	/// ExecGacha and OneGacha only inspect the existing result list, so this must run first to fill
	/// it.
	/// </summary>
	public void CalcGacha()
	{
		m_Gacha.ExecGacha(1);

		SetMonster();
	}

	/// <summary>
	/// Only raises the request. The Menu Check step does the loading on later frames.
	/// </summary>
	public void OneGacha()
	{
		ExecGacha(1);
	}

	public List<MonsterData> GetResult()
	{
		return m_Gacha.GetResult();
	}



	// 開始処理
	void Start()
	{
		if( m_PrefMap != null ) 
		{
			GameObject map = GameObject.Instantiate(m_PrefMap);
			map.transform.SetParent(transform, false);
		}

		if( m_PrefMagician != null ) 
		{
			GameObject magician = GameObject.Instantiate(m_PrefMagician);
			magician.transform.SetParent(transform, false);
			m_MagicianAnimator = magician.GetComponent<Animator>();
		}

		if( m_PrefCameraLight != null ) 
		{
			// With SetParent(..., false) below, m_MenuCameraPos ends up as a local offset from
			// this object.
			m_CameraLight 
				= GameObject.Instantiate(
					m_PrefCameraLight, 
					m_MenuCameraPos, 
					Quaternion.identity
				);
			m_CameraLight.transform.SetParent(transform, false);
			m_CameraAnimator = m_CameraLight.GetComponentInChildren<Animator>();;

			Transform point = m_CameraLight.transform.Find("Point light");
			point.localPosition = new Vector3(0.0f, 1.0f, 3.0f);
		}

		m_CurrentState 		= State.Menu;
		m_PrevState 		= State.Menu;
		m_RequestState 		= State.Menu;
		m_ChangeStateRequest= false;
		m_Gacha 			= new GachaManager();
		m_GachaRequest 		= false;

		m_SkipGachaEffectRequest = false;
		TouchManager.ChangeFocus( TouchManager.Focus.GACHA );
		GameDebugMng.SetDebugActive( false );



		// The menu controller is given this transform. The result Exit step later toggles its
		// view.
		m_GachaMain = Util.InstantiateChild(canvasRoot, prefGachaMain)
					.GetComponent<GachaMainController>();
		m_GachaMain.Init(
					transform
				);

		SoundManager.PlayBGM("SummonBGM", true);
	}

	// 週期処理
	void Update()
	{
		// Each frame runs the current state's Check first. If a change was requested, it then runs
		// the old state's Exit and the new state's Init, and finally runs Exec on whichever state
		// is now current. A new state's Init and Exec therefore run in the frame of the switch.
		ExecState(SubState.Check);
		if( m_ChangeStateRequest )
		{
			ExecState(SubState.Exit);
			m_PrevState		= m_CurrentState;
			m_CurrentState 	= m_RequestState;
			m_ChangeStateRequest = false;
			ExecState(SubState.Init);

		}
		ExecState(SubState.Exec);
	}

	void ExecState(SubState subState)
	{
		switch( m_CurrentState )
		{
			case State.Menu 		: StateMenu(subState); break;
			case State.Gacha 		: StateGacha(subState); break;
			case State.GachaResult 	: StateGachaResult(subState); break;
		}
	}

	/// <summary>
	/// Only records the request, so the last call before the next Update wins.
	/// </summary>
	void ChangeState(State state)
	{
		m_RequestState 			= state;
		m_ChangeStateRequest 	= true;
	}



	//--------------------
	// StateMenu
	
	void StateMenuInit()
	{
		m_CameraLight.transform.localPosition = m_MenuCameraPos;
		string animName = "Idle";
		PlayCameraAnim( animName );
		PlayMagicianAnim( animName );
	}

	void StateMenuCheck()
	{
		if( m_GachaRequest )
		{
			// Builds the monster from the first result whenever it is not loading, and switches
			// state once it reports isCreated.
			if( !m_Monster.isLoading )
			{
				MonsterData data = m_Gacha.GetResult()[0];
				m_Monster.CreateMonster( data, transform );
			}

			if( m_Monster.isCreated )
			{
				ChangeState( State.Gacha );
			}
		}
	}

	void StateMenu( SubState subState )
	{
		switch( subState )
		{
			case SubState.Init 	: StateMenuInit();  break;
			case SubState.Check : StateMenuCheck(); break;
			case SubState.Exec 	: break;
			case SubState.Exit 	: break;
		}
	}




	//--------------------
	// StateGacha

	void StateGachaInit()
	{
		m_CameraLight.transform.localPosition = m_SummonCameraPos;
		string animName = "Summon";
		PlayCameraAnim( animName );
		PlayMagicianAnim( animName );
		SoundManager.PlaySE("SUMMON_SE");
		// Reset so the monster's summon animation waits for the new effect's delay.
		m_DoUpdateMonsterSummonAnim = false;
	}

	void StateGachaCheck()
	{
		if( m_SkipGachaEffectRequest )
		{
			ChangeState( State.GachaResult );
		}
		else
		if( IsAnimEnd(m_MagicianAnimator) && IsAnimEnd(m_CameraAnimator) )
		{
			ChangeState( State.GachaResult );
		}
	}

	void StateGachaExec()
	{
		// True at most once per Gacha pass. After the spawn, m_SummonEffect is non-null, so the
		// check fails until Exit destroys the effect.
		if( CheckSummonEffectTiming() )
		{
			// Keeps the prefab's y and fixes x and z.
			Vector3 pos = m_PrefSummonEffect.transform.localPosition;
			pos.x = -0.5f;
			pos.z = -1.5f;
			m_SummonEffect = GameObject.Instantiate(m_PrefSummonEffect, pos, Quaternion.identity);
			m_SummonEffect.transform.SetParent(transform, false);
			m_SummonEffect.transform.localScale = new Vector3(2,1,2);

			StartCoroutine( Delay(() =>
			{
				m_DoUpdateMonsterSummonAnim = true;
			}, 
			0.5f)); 
		}

		if( m_DoUpdateMonsterSummonAnim )
		{
			m_Monster.UpdateSummonAnim();
		}
	}

	void StateGachaExit()
	{
		// 何度も Gacha しないようにしている
		m_GachaRequest = false;

		Destroy(m_SummonEffect);
		m_SummonEffect = null;
	}

	void StateGacha( SubState subState )
	{
		switch( subState )
		{
			case SubState.Init 	: StateGachaInit();  break;
			case SubState.Check : StateGachaCheck(); break;
			case SubState.Exec 	: StateGachaExec();  break;
			case SubState.Exit 	: StateGachaExit();  break;
		}
	}




	//--------------------
	// StateGachaResult
	
	[SerializeField] Transform canvasRoot;
	[SerializeField] GameObject prefGachaMain;
	private GachaMainController m_GachaMain;
	[SerializeField] GameObject prefGachaWindow;
	private GachaResultView m_ResultView;
	[SerializeField] GameObject prefCompositionView;

	void StateGachaResultInit()
	{
		// The skip path jumps the magician, camera and monster animations to normalized time 1.0,
		// their final frame, so the result looks as it would after the full effect.
		if( m_SkipGachaEffectRequest )
		{
			string animName = "Summon";
			PlayMagicianAnim( animName, 1.0f  );
			PlayCameraAnim( animName, 1.0f );
			m_SkipGachaEffectRequest = false;
			m_Monster.UpdateSummonAnim( 1.0f );
		}

		if( m_Monster.isCreated )
		{
			m_Monster.PlayMonsterAnim("Appear");

			MonsterData data = m_Gacha.GetResult()[0];

			// For example, BaseType 2 picks the third entry here and in MonsterAppearSE.
			string cameraAnimName = m_ResultCameraAnimNameTable[data.BaseType];
			PlayCameraAnim( cameraAnimName );

			// ゲット表示
			m_ResultView = Util.InstantiateChild(canvasRoot, prefGachaWindow)
						.GetComponent<GachaResultView>();
			m_ResultView.nameText.text		= data.Name;
			m_ResultView.numberText.text 	= "No." + data.MonsterNo.ToString();
			m_ResultView.atkText.text		= data.AtkBase.ToString();
			m_ResultView.iconImg.sprite		= UIFactory.Instance().GetMonsterTypeIcon(data.BaseType);
			m_ResultView.rarityImg.sprite	= UIFactory.Instance().GetMonsterRarityIcon(data.Rarity);
			m_ResultView.gachaBackBtn.GetComponent<Button>().onClick.AddListener(() => 
				{ 
					ChangeState( State.Menu );
				}
			);
			// m_GachaRequest is cleared first, because ExecGacha returns early while it is set.
			// もう一回：メニューに戻り、コインガチャと同じく払って引く（コインが足りなければ戻るだけ）
			m_ResultView.gachaRetryBtn.GetComponent<Button>().onClick.AddListener(() => 
				{ 
					Debug.Log("Gacha");
					m_GachaRequest = false;
					ChangeState( State.Menu );
					m_GachaMain.RetryGacha();
				}
			);

			// iconIndex counts the filled slots, and a skill at level 0 gets no icon. With levels
			// 0,3,0,1,0,0,0, slot 0 gets skill 1 and slot 1 gets skill 3, then at i == 6 slots 2
			// and 3 are hidden.
			int iconIndex = 0;
			MonsterStatus.SetMonsterSkillData(data);
			List<int> skills = MonsterStatus.GetMonsterSkillData();
			for( int i = 0; i < skills.Count; i++ )
			{
				int level = skills[i];
				if( level != 0 )
				{
					m_ResultView.skillIcon[iconIndex].IconImg.sprite	= UIFactory.Instance().GetMonsterSkillIcon(i);
					m_ResultView.skillIcon[iconIndex].IconText.text	= level.ToString();
					iconIndex++;
				}

				if( i == 6 && iconIndex != 4 )
				{
					for( int k = iconIndex; k < 4; k++ )
					{
						m_ResultView.skillIcon[k].IconImg.gameObject.SetActive(false);
					}
				}
			}

			// At these two exact screen sizes the window is shrunk to 95% height.
			if((Screen.width == 1125 && Screen.height == 2436) || (Screen.width == 375 && Screen.height == 812) ){
				m_ResultView.transform.localScale = new Vector3(1,0.95f,1);
			}

			// サウンド再生
			SoundManager.PlaySE(MonsterAppearSE[data.BaseType]);
		}

		// Pairs with SetMonster, which clears this flag before registering the monsters.
		MonsterStatus.SetReqExecFlag( true );

	}

	void StateGachaResutCheck()
	{
		// タッチしたら待機状態に戻す（引いた状態で再度引くと引けないから）
		if(TouchManager.ButtonDown(TouchManager.Focus.GACHA) )
		{
			ChangeState( State.Menu );
		}

	}

	void StateGachaResultExit()
	{
		// Back, retry and touch all leave through here, so the monster and window are torn down on
		// every exit.
		m_Monster.DestroyMonster();
		Destroy(m_ResultView.gameObject);
		// もう一回で次を引いている時はメニューを出さない
		m_GachaMain.UIView(!m_GachaRequest);
	}

	void StateGachaResult( SubState subState )
	{
		switch( subState )
		{
			case SubState.Init 	: StateGachaResultInit(); break;
			case SubState.Check : StateGachaResutCheck(); break;
			case SubState.Exec 	: break;
			case SubState.Exit 	: StateGachaResultExit(); break;
		}
	}



	//--------------------
	// Util

	private void PlayMagicianAnim( string animName, float normalizedTime = 0.0f )
	{
		if( m_MagicianAnimator == null )
		{
			return;
		}

		m_MagicianAnimator.Play(animName,0, normalizedTime);
	}

	private void PlayCameraAnim( string animName, float normalizedTime = 0.0f )
	{
		if( m_CameraAnimator == null )
		{
			return;
		}

		m_CameraAnimator.Play(animName,0, normalizedTime);
	}

	private bool IsAnimEnd( Animator anim )
	{
		// normalizedTime counts whole loops in its integer part, so 1.0 or more means at least one
		// full play.
		if( GetNormalizedTime(anim) >= 1.0f )
		{
			return true;
		}
		return false;
	}

	private float GetNormalizedTime( Animator anim )
	{
		if( anim == null )
		{
			return 0.0f;
		}
		return anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
	}

	private void ExecGacha( int iterNum )
	{
		// Keeps at most one pending draw.
		if( m_GachaRequest )
		{
			return;
		}
		m_GachaRequest = true;

		// An empty list means nothing was drawn, so the request is dropped.
		if( m_Gacha.GetResult().Count == 0 )
		{
			Debug.Log("ExecGacha() failed");

			m_GachaRequest = false;
		}
	}

	private void SkipGachaEffect()
	{
		m_SkipGachaEffectRequest = true;
	}

	bool CheckSummonEffectTiming()
	{
		// The magician's summon animation must pass 55% of its length before the effect spawns.
		float t = 0.55f;

		if( m_SummonEffect != null )
		{
			return false;
		}

		// タイミング以前
		if( m_MagicianAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle") )
		{
			return false;
		}

		// アニメ前半
		if( GetNormalizedTime(m_MagicianAnimator) == 0.0f )
		{
			return false;
		}

		// タイミング以前
		if( GetNormalizedTime(m_MagicianAnimator) < t )
		{
			return false;
		}

		return true;
	}

	IEnumerator Delay(System.Action func, float delayTime)
	{
		float time = 0.0f;
		// Time advances by TimeMng's global delta. A positive delay waits at least one frame,
		// while a delay of 0 calls func at once. For example, 0.5 s at 60 fps is about 30 frames.
		while( time < delayTime )
		{
			yield return null;
			time += TimeMng.DeltaTime(TimeMng.Type.GLOBAL);
		}

		func();
	}

	//--------------------
	// Function
	private void SetMonster()
	{
		MonsterStatus.SetReqExecFlag(false);
		List<MonsterData> monsters = m_Gacha.GetResult();
		for( int i = 0; i < monsters.Count; i++ )
		{
			// Each drawn monster is requested with a count of 1, and both values are wrapped in
			// CryptInt.
			MonsterStatus.ReqMonster(new CryptInt(monsters[i].ID), new CryptInt(1));
		}
	}

}
