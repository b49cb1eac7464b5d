/*
 * Runs one monster's battle action as a state machine of numbered steps. Init binds the monster
 * and its battle status and loads its data and current attack. Exec, called once per frame, clears
 * the one-time flags, calls the StepAction routine for the current state as long as it returns
 * true, advancing the step after each true return unless the state just changed, and then adds
 * battle delta time to the step timer. ChangeState and ChangeStep reset the step and timer, and a
 * pending continuum repeat restarts the same state instead of switching.
 */
using UnityEngine;

public class StepController {
	private MonsterBattleStatus battleStatus;
	private MonsterMain monster;
	private MonsterData monsterData;
	private SSkillData skilldata;	//使用するスキルデータ

	private int step;
	private float count;
	private bool endBullet;
	private bool calcBulletAttack;
	private bool endAnum;
	private bool oneTimeAtkReserve; //演出毎に１回のみ実行できるフラグ

	private int state;			//現ステート
	private int oldState;		//前ステート
	private bool isContinuum;	//重複攻撃するか
	private int continuumCount;	//重複攻撃回数のカウンタ
	/// <summary>
	/// Bit i is set for flag value i; flag values must be 0 to 31 because a uint shift only uses
	/// the low five bits of the count.
	/// </summary>
	private uint oneTimeFlag;			//1回のみ実行フラグ(擬似的に1ビットだけ立てる)

	private SkillEffectCalcData dmgSkillEffectData = null;  // スキルの効果計算データ

	private bool isStepEnd; //ステップ処理が終わるまでステップ更新しないかどうか

	public StepController() {
		oldState = 0;
		state = (int)EMonsterStepState.Wait;
		step = 0;
		oneTimeFlag = 0;
		continuumCount = 0;
		oneTimeAtkReserve = false;
		isContinuum = false;
		isStepEnd = false;
	}

	//====================================================================
	// プロパティ

	// スキルの効果計算データ
	public SkillEffectCalcData DmgSkillEffectData
	{
		get { return dmgSkillEffectData; }
	}
	
	public MonsterMain Monster {
		get { return monster; }
		set { monster = value; }
	}

	public MonsterData MData {
		get { return monsterData; }
		set { monsterData = value; }
	}

	public SSkillData Skill {
		get { return skilldata; }
		set { skilldata = value; }
	}

	public MonsterBattleStatus BattleStatus {
		get { return battleStatus; }
	}

	public int Step {
		get { return step; }
	}

	public bool EndBullet {
		get { return endBullet; }
		set { endBullet = value; }
	}

	public bool CalcBulletAttack {
		get { return calcBulletAttack; }
		set { calcBulletAttack = value; }
	}

	public bool EndAnum {
		get { return endAnum; }
		set { endAnum = value; }
	}

	public bool OneTimeAtkReserve {
		get { return oneTimeAtkReserve; }
		set { oneTimeAtkReserve = value; }
	}

	public bool IsContinuum {
		get { return isContinuum; }
		set { isContinuum = value; }
	}

	public int ContinuumCount {
		get { return continuumCount; }
		set { continuumCount = value; }
	}

	public bool IsStepEnd {
		get { return isStepEnd; }
		set { isStepEnd = value; }
	}

	//====================================================================
	// パブリック

	/// <summary>
	/// １度だけ実行するフラグを立てる
	/// </summary>
	public void SetOneTimeFlag(EStepOTFlag Flg)
	{
		oneTimeFlag |= (1u << (int)Flg);
	}

	/// <summary>
	/// １度だけ実行するフラグを確認する
	/// </summary>
	public bool ChkOneTimeFlag(EStepOTFlag Flg)
	{
		return (oneTimeFlag & (1u << (int)Flg)) == 0 ? false : true;
	}

	/// <summary>
	/// １度だけ実行するフラグをクリアする
	/// </summary>
	public void ClrOneTimeFlag(EStepOTFlag Flg)
	{
		// XOR with all ones builds the complement mask, e.g. Flg 2 gives every bit set except bit
		// 2.
		oneTimeFlag &= (1u << (int)Flg) ^ uint.MaxValue;
	}

	public int GetState() {
		return state;
	} // end int GetState

	/// <summary>
	/// Must run before Exec: it registers this controller on the battle status and fills monster
	/// data and the current attack skill.
	/// </summary>
	public void Init(MonsterMain m, MonsterBattleStatus bs) {
		monster = m;	
		battleStatus = bs;
		battleStatus.Step = this;	//ステップコントローラを保存
		monsterData = MonsterTbl.Instance.GetData( monster.GetMonsterID());
		skilldata = battleStatus.GetNowAtkData();
	}

	/// <summary>
	/// 処理
	/// </summary>
	public void Exec() {
		oneTimeFlag = 0;
		// After each true return the step advances only if the state did not change during that
		// call, e.g. a routine that calls ChangeState to a new state starts that state at step 0.
		while( stateFunc()) {
			if( oldState == state) {
				AddStep();
			}
			oldState = state;
		}
		// Time is added after the loop, so a Wait step entered this frame first sees a count of 0.
		count += TimeMng.DeltaTime(TimeMng.Type.BATTLE);
		oneTimeAtkReserve = false;
	}
	
	public bool Wait( float sec) {
		if( count >= sec) {
			return true;
		}
		return false;
	}

	public void ClrWait() {
		count = 0;
	}

	public bool Atk() {
		SetOneTimeFlag( EStepOTFlag.Atk);
		return true;
	}

	/// <summary>
	/// 次のステップに移る
	/// </summary>
	public void ChangeStep(int s){
		step = s;
		count = 0;
		oneTimeAtkReserve = false;
	}

	public void AddStep() {
		ChangeStep( step+1);
	}
	
	public bool ChangeState( int val) {
		return ChangeState( val, null);
	}

	public bool ChangeState( int val, SkillEffectCalcData data){
		//スキルの効果計算データを退避しておく
		dmgSkillEffectData = data;
		
		oneTimeAtkReserve = false;
		if( isContinuum) {
			continuumCount++;
			// With a pending continuum the state is kept and the step set to -1; Exec's AddStep
			// then restarts the same state at step 0, and continuumCount records the repeat.
			ChangeStep( -1);
		} else {
			state = val;
			continuumCount = 0;
			ChangeStep( 0);
		}
		isContinuum = false;
		isStepEnd = false;
		return true;
	}

	//====================================================================
	// プライベート

	bool stateFunc() {
		switch( (EMonsterStepState)state) {
		case EMonsterStepState.Wait:
			return StepAction.Wait( this);
		case EMonsterStepState.Atk00:
			return StepAction.DirectAtk( this);
		case EMonsterStepState.Atk01:
			return StepAction.BulletAtk( this);
		case EMonsterStepState.Atk02:
			return StepAction.BreathAtk( this);
		case EMonsterStepState.Atk03:
			return StepAction.SplDirectAtk( this);
		case EMonsterStepState.Atk04:
		case EMonsterStepState.Atk05:
		case EMonsterStepState.Atk06:
		case EMonsterStepState.Atk07:
			return StepAction.ThunderAtk( this);
		case EMonsterStepState.Atk08:
			return StepAction.ShieldAtk( this);
		case EMonsterStepState.WeakAtk:
			return StepAction.WeakAtk( this);
		case EMonsterStepState.Dmg:
			return StepAction.Damage( this);
		case EMonsterStepState.WeakDmg:
			return StepAction.WeakDamage( this);
		case EMonsterStepState.Dead1:
			return StepAction.Dead1( this);
		case EMonsterStepState.Dead2:
			return StepAction.Dead2( this);
		}
		return false;
	}
} // end class StepController
