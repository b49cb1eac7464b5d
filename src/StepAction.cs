/*
 * Holds the per-step routines that drive a monster's battle actions: waiting, hit reactions,
 * counterattacks, the cut-in attacks and death. StepController.Exec calls the routine for its
 * current state repeatedly within a frame; each call looks at ctl.Step, does that step's work, and
 * returns true to move on or false to stay on the step until a later frame. A routine finishes by
 * calling ChangeState back to Wait, whose routine always returns false, so the loop stops there.
 * Timing uses ctl.Wait against battle time accumulated since the step began, and attacks raise the
 * Atk one-time flag through ctl.Atk.
 */
using UnityEngine;

/// <summary>
/// Step controller.
/// </summary>
public class StepAction {

	/// <summary>
	/// Pre-attack delays in frames, indexed by Skill.MotionNo, so MotionNo must be 0 to 2; callers
	/// divide by Application.targetFrameRate, e.g. 30 frames at 30 fps waits 1 second.
	/// </summary>
	private static float[] WaitTime = new float[]{
		25.0f,	//buddy03 3+3←のため２５
		35.0f,	//buddy_06
		30.0f	//monster02
	};
	/// <summary>
	/// The three sound tables below have six entries each and are indexed by MData.BaseType, which
	/// therefore must be 0 to 5.
	/// </summary>
	private static readonly string[] MonsterStartSE = new string[]{
		"BUDDY_START_WV",
		"BUDDY_START_WO",
		"BUDDY_START_HR",
		"BUDDY_START_BD",
		"BUDDY_START_BF",
		"BUDDY_START_DR"
	};
	private static readonly string[] MonsterCutinSE = new string[]{
		"CUTIN_SKYDRAGON",
		"CUTIN_DOG",
		"CUTIN_HORSE",
		"CUTIN_BIRD",
		"CUTIN_COW",
		"CUTIN_SNAKEDRAGON"
	};
	private static readonly string[] MonsterDeathSE = new string[]{
		"DEATH_SKYDRAGON",
		"DEATH_DOG",
		"DEATH_HORSE",
		"DEATH_BIRD",
		"DEATH_COW",
		"DEATH_SNAKEDRAGON"
	};

	/// <summary>
	/// 待つだけ
	/// </summary>
	public static bool Wait( StepController ctl) {
		// For combo effect types the step only ends when the combo timer holds no effect data;
		// inside a combo IsStepEnd is left as it is. Every path returns false, so Exec stops here
		// each frame.
		switch(ctl.Skill.SkillEffectType1){
		case (int)eSkillEffect.ComboHit:	//追加：コンボ開始
		case (int)eSkillEffect.ContinuumAttack:	//追加：コンボ中
			if(ctl.BattleStatus.GetStateTimer(eStateTimerType.ComboHit).skillEffectData == null){
				//コンボ外で呼ばれたらStepを終了させる
				ctl.IsStepEnd = true;
			}
			//待機状態は変えない
			break;
		default:
			ctl.IsStepEnd = true;
			return false;
		}
		return false;
	}

	/// <summary>
	/// 通常のダメージリアクション
	/// </summary>
	public static bool Damage( StepController ctl) {
		// Steps: spawn the hit effect, start motion (2, 0), poll IsMotionChanged until true, then
		// go back to Wait.
		switch(ctl.Step){
		case 0:
			CreateHitEffect(ctl);
			return true;
		case 1:
			ctl.Monster.ChangeMotion( 2, 0);
			return true;
		case 2:
			return ctl.Monster.IsMotionChanged();
		case 3:
			return ctl.ChangeState( (int)EMonsterStepState.Wait);
		}
		return false;
	}

	/// <summary>
	/// 跳ね返し効果を持ったダメージリアクション
	/// </summary>
	public static bool WeakDamage( StepController ctl) {
		// Same sequence as Damage but plays the ATTACK sound and uses motion (2, 4).
		switch(ctl.Step){
		case 0:
			CreateHitEffect(ctl);
			SoundManager.PlaySE("ATTACK");
			return true;
		case 1:
			ctl.Monster.ChangeMotion( 2, 4);
			return true;
		case 2:
			return ctl.Monster.IsMotionChanged();
		case 3:
			return ctl.ChangeState( (int)EMonsterStepState.Wait);
		}
		return false;
	}

	/// <summary>
	/// 跳ね返し時の反撃
	/// </summary>
	public static bool WeakAtk( StepController ctl) {
		// Counterattack with camera 4: hold 2.5 seconds, raise the Atk flag, hold 0.5 seconds
		// more, then restore camera 0 and return to Wait.
		switch(ctl.Step){
		case 0:
			ctl.Monster.ChangeMotion( 3, 0);
			BattleCamera.ChangeCamera( 4);	//ヒットフルオープンポジション番号
			SoundManager.PlaySE(MonsterStartSE[ctl.MData.BaseType]);
			return true;
		case 1:
			return ctl.Wait( 2.5f);		//跳ね返した敵を見る時間
		case 2:
			return ctl.Atk();		//攻撃演出開始
		case 3:
			return ctl.Wait( 0.5f);		//演出を見る時間
		case 4:
			BattleCamera.ChangeCamera( 0);
			return ctl.ChangeState( (int)EMonsterStepState.Wait);
		}
		return false;
	}

	/// <summary>
	/// カットインモーションあり直接攻撃
	/// </summary>
	public static bool DirectAtk( StepController ctl) {
		switch(ctl.Step){
		case 0:
			// Battle time scale is set to 0 for the cut-in and put back to 1 at step 2.
			TimeMng.SetScale( TimeMng.Type.BATTLE, 0.0f);
			BattleUI.CutIn( ctl.MData, ctl.Skill);
			// When the state was entered through ChangeState before this Exec, oldState still
			// differs, so Exec does not advance after this call; this AddStep moves to step 1
			// itself. Example: step 0 runs, AddStep gives 1, true is returned with no further
			// advance, then step 1 polls IsCutInEnd.
			ctl.AddStep();
			SoundManager.PlaySE(MonsterCutinSE[ctl.MData.BaseType]);
			return true;
		case 1:
			return BattleUI.IsCutInEnd();
		case 2:
			TimeMng.SetScale( TimeMng.Type.BATTLE, 1.0f);
			ChangeBattleCamera( ctl);
			// A 0.8 second hold is added only when IsMotionWait is true, i.e. Skill.CameraNo is 0.
			if( IsMotionWait( ctl)) {
				return ctl.Wait( 0.8f);
			} else {
				return true;
			}
		case 3:
			ctl.Monster.ChangeMotion( 4, ctl.Skill.MotionNo);
			ctl.ClrWait();
			return true;
		case 4:
			// Converts the frame count to seconds; e.g. MotionNo 1 gives 35 frames, about 0.58 s
			// at 60 fps.
			return ctl.Wait( WaitTime[ctl.Skill.MotionNo] / Application.targetFrameRate);
		case 5:
			return ctl.Atk();
		case 6:
			// Holds for one frame's worth of seconds at the target rate before polling the motion.
			return ctl.Wait( 1.0f / Application.targetFrameRate);
		case 7:
			return ctl.Monster.IsMotionChanged();
		case 8:
			BattleCamera.ChangeCamera( 0);
			return ctl.ChangeState( (int)EMonsterStepState.Wait);
		}
		return false;
	}

	/// <summary>
	/// 弾飛ばし攻撃
	/// </summary>
	public static bool BulletAtk( StepController ctl) {
		switch(ctl.Step){
		case 0:
			TimeMng.SetScale( TimeMng.Type.BATTLE, 0.0f);
			BattleUI.CutIn( ctl.MData, ctl.Skill);
			ctl.AddStep();
			SoundManager.PlaySE(MonsterCutinSE[ctl.MData.BaseType]);
			return true;
		case 1:
			return BattleUI.IsCutInEnd();
		case 2:
			TimeMng.SetScale( TimeMng.Type.BATTLE, 1.0f);
			// Reset the bullet handshake flags before the effect is spawned; step 6 waits on
			// EndBullet and step 8 reads EndAnum.
			ctl.CalcBulletAttack = false;
			ctl.EndBullet = false;
			ctl.EndAnum = false;
			ctl.Monster.ChangeMotion( 4, ctl.Skill.MotionNo);
			ChangeBattleCamera( ctl);
			return true;
		case 3:
			return ctl.Wait( WaitTime[ctl.Skill.MotionNo] / Application.targetFrameRate);
		case 4:
			// Table effect IDs are one above eBattleEffect values, e.g. EffectID 3 becomes value
			// 2.
			GameObject objEff = BattleEffectManager.Instance().CreateBallet( ctl.BattleStatus,
				0.0f,
				30.0f,
				(eBattleEffect)ctl.Skill.EffectID - 1);
			Util.ChangeLayer( objEff, (int)UtilMng.ELayerNo.Battle, true);
			return true;
		case 5:
			return ctl.Wait( 7.0f / Application.targetFrameRate);
		case 6:
			// EndAnum latches a finished motion so step 8 skips the motion wait; while
			// CalcBulletAttack is true the Atk flag is raised on each pass, and the step holds
			// until EndBullet turns true.
			if( ctl.Monster.IsMotionChanged()){
				ctl.EndAnum = true;
			}
			if( ctl.CalcBulletAttack){
				ctl.Atk();
			}
			return ctl.EndBullet;
		case 7:
			return ctl.Wait( 1.0f / Application.targetFrameRate);
		case 8:
			if( ctl.EndAnum == false){
				return ctl.Monster.IsMotionChanged();
			} else {
				return true;
			}
		case 9:
			BattleCamera.ChangeCamera( 0);
			return ctl.ChangeState( (int)EMonsterStepState.Wait);
		}
		return false;
	}

	/// <summary>
	/// 雷落とし攻撃
	/// </summary>
	public static bool ThunderAtk( StepController ctl) {
		// Same step layout as BulletAtk, but step 4 spawns a main and a sub thunder effect at the
		// target's hit position; Exec uses this routine for states Atk04 to Atk07.
		switch(ctl.Step){
		case 0:
			TimeMng.SetScale( TimeMng.Type.BATTLE, 0.0f);
			BattleUI.CutIn( ctl.MData, ctl.Skill);
			ctl.AddStep();
			SoundManager.PlaySE(MonsterCutinSE[ctl.MData.BaseType]);
			return true;
		case 1:
			return BattleUI.IsCutInEnd();
		case 2:
			TimeMng.SetScale( TimeMng.Type.BATTLE, 1.0f);
			ctl.CalcBulletAttack = false;
			ctl.EndBullet = false;
			ctl.EndAnum = false;
			ctl.Monster.ChangeMotion( 4, ctl.Skill.MotionNo);
			ChangeBattleCamera( ctl);
			return true;
		case 3:
			return ctl.Wait( WaitTime[ctl.Skill.MotionNo] / Application.targetFrameRate);
		case 4:
			{
				GameObject objEff = BattleEffectManager.Instance().CreateThunder( ctl.BattleStatus,
					30.0f,
					(eBattleEffect)ctl.Skill.EffectID - 1,
					ctl.BattleStatus.GetHitTransform().position,
					true);
				Util.ChangeLayer( objEff, (int)UtilMng.ELayerNo.Battle, true);

				GameObject objEffSub = BattleEffectManager.Instance().CreateThunder( ctl.BattleStatus,
					30.0f,
					(eBattleEffect)ctl.Skill.SubEffectID - 1,
					ctl.BattleStatus.GetHitTransform().position,
					true);
				if( objEffSub != null){
					Util.ChangeLayer( objEffSub, (int)UtilMng.ELayerNo.Battle, true);
				}
			}
			return true;
		case 5:
			return ctl.Wait( 7.0f / Application.targetFrameRate);
		case 6:
			if( ctl.Monster.IsMotionChanged()){
				ctl.EndAnum = true;
			}
			if( ctl.CalcBulletAttack){
				ctl.Atk();
			}
			return ctl.EndBullet;
		case 7:
			return ctl.Wait( 1.0f / Application.targetFrameRate);
		case 8:
			if( ctl.EndAnum == false){
				return ctl.Monster.IsMotionChanged();
			} else {
				return true;
			}
		case 9:
			BattleCamera.ChangeCamera( 0);
			return ctl.ChangeState( (int)EMonsterStepState.Wait);
		}
		return false;
	}

	/// <summary>
	/// ブレス攻撃
	/// </summary>
	public static bool BreathAtk( StepController ctl) {
		switch(ctl.Step){
		case 0:
			TimeMng.SetScale( TimeMng.Type.BATTLE, 0.0f);
			BattleUI.CutIn( ctl.MData, ctl.Skill);
			ctl.AddStep();
			SoundManager.PlaySE(MonsterCutinSE[ctl.MData.BaseType]);
			return true;
		case 1:
			return BattleUI.IsCutInEnd();
		case 2:
			TimeMng.SetScale( TimeMng.Type.BATTLE, 1.0f);
			ctl.CalcBulletAttack = false;
			ctl.EndBullet = false;
			ctl.EndAnum = false;
			ctl.Monster.ChangeMotion( 4, ctl.Skill.MotionNo);
			ChangeBattleCamera( ctl);
			return true;
		case 3:
			return ctl.Wait( WaitTime[ctl.Skill.MotionNo] / Application.targetFrameRate);
		case 4:
			GameObject obj = BattleEffectManager.Instance().CreateBreath( ctl.BattleStatus,
				20.0f,
				(eBattleEffect)ctl.Skill.EffectID - 1);
			obj.transform.localScale = new Vector3( 3.0f, 3.0f, 3.0f);	//パックエフェクトのスケール補正
			Util.ChangeLayer( obj, (int)UtilMng.ELayerNo.Battle, true);
			return true;
		case 5:
			return ctl.Wait( 7.0f / Application.targetFrameRate);
		case 6:
			// Unlike BulletAtk, the Atk flag is raised once, when the motion has finished, and the
			// routine does not wait on EndBullet.
			if( ctl.Monster.IsMotionChanged()){
				ctl.EndAnum = true;
				ctl.Atk();
				return true;
			}
			return false;
		case 7:
			return ctl.Wait( 1.0f / Application.targetFrameRate);
		case 8:
			BattleCamera.ChangeCamera( 0);
			return ctl.ChangeState( (int)EMonsterStepState.Wait);
		}
		return false;
	}

	/// <summary>
	/// 特殊直接攻撃
	/// </summary>
	public static bool SplDirectAtk( StepController ctl) {
		switch(ctl.Step){
		case 0:
			TimeMng.SetScale( TimeMng.Type.BATTLE, 0.0f);
			BattleUI.CutIn( ctl.MData, ctl.Skill);
			ctl.AddStep();
			SoundManager.PlaySE(MonsterCutinSE[ctl.MData.BaseType]);
			return true;
		case 1:
			return BattleUI.IsCutInEnd();
		case 2:
			TimeMng.SetScale( TimeMng.Type.BATTLE, 1.0f);
			ctl.Monster.ChangeMotion( 4, ctl.Skill.MotionNo);
			ChangeBattleCamera( ctl);
			return true;
		case 3:
			return ctl.Wait( WaitTime[ctl.Skill.MotionNo] / Application.targetFrameRate);
		case 4:
			return ctl.Atk();
		case 5:
			return ctl.Wait( 1.0f / Application.targetFrameRate);
		case 6:
			return ctl.Monster.IsMotionChanged();
		case 7:
			BattleCamera.ChangeCamera( 0);
			return ctl.ChangeState( (int)EMonsterStepState.Wait);
		}
		return false;
	}

	/// <summary>
	/// パック攻撃
	/// </summary>
	public static bool ShieldAtk( StepController ctl) {
		switch(ctl.Step){
		case 0:
			TimeMng.SetScale( TimeMng.Type.BATTLE, 0.0f);
			BattleUI.CutIn( ctl.MData, ctl.Skill);
			ctl.AddStep();
			SoundManager.PlaySE(MonsterCutinSE[ctl.MData.BaseType]);
			return true;
		case 1:
			return BattleUI.IsCutInEnd();
		case 2:
			TimeMng.SetScale( TimeMng.Type.BATTLE, 1.0f);
			ctl.CalcBulletAttack = false;
			ctl.EndBullet = false;
			ctl.EndAnum = false;
			ctl.Monster.ChangeMotion( 4, ctl.Skill.MotionNo);
			ChangeBattleCamera( ctl);
			return true;
		case 3:
			// Waits 30 frames longer than the other attacks before spawning the shield effect.
			return ctl.Wait( (WaitTime[ctl.Skill.MotionNo]+30.0f) / Application.targetFrameRate);
		case 4:
			GameObject obj = BattleEffectManager.Instance().CreateShield( ctl.BattleStatus,
				20.0f,
				(eBattleEffect)ctl.Skill.EffectID - 1);
			obj.transform.localScale = new Vector3( 3.0f, 3.0f, 3.0f);	//パックエフェクトのスケール補正
			Util.ChangeLayer( obj, (int)UtilMng.ELayerNo.Battle, true);
			return true;
		case 5:
			// After spawning, holds 60 frames, e.g. 1 second at 60 fps, before polling the motion.
			return ctl.Wait( 60.0f / Application.targetFrameRate);
		case 6:
			if( ctl.Monster.IsMotionChanged()){
				ctl.EndAnum = true;
				ctl.Atk();
				return true;
			}
			return false;
		case 7:
			// Unlike BreathAtk, it then holds until EndBullet becomes true.
			return ctl.EndBullet;
		case 8:
			return ctl.Wait( 1.0f / Application.targetFrameRate);
		case 9:
			BattleCamera.ChangeCamera( 0);
			return ctl.ChangeState( (int)EMonsterStepState.Wait);
		}
		return false;
	}

	/// <summary>
	/// 死亡リアクション１
	/// </summary>
	public static bool Dead1( StepController ctl) {
		switch(ctl.Step){
		case 0:
			CreateHitEffect(ctl);
			return true;
		case 1:
			ctl.Monster.ChangeMotion( 2, 2);
			SoundManager.PlaySE(MonsterDeathSE[ctl.MData.BaseType]);
			return true;
		case 2:
			// Waits for IsMotionEnd, not IsMotionChanged, so the death motion plays to completion.
			return ctl.Monster.IsMotionEnd();
		case 3:
			ctl.IsStepEnd = true;
			return ctl.ChangeState( (int)EMonsterStepState.Wait);
		}
		return false;
	}

	/// <summary>
	/// 死亡リアクション２
	/// </summary>
	public static bool Dead2( StepController ctl) {
		switch(ctl.Step){
		case 0:
			CreateHitEffect(ctl);
			return true;
		case 1:
			ctl.Monster.ChangeMotion( 2, 2);
			SoundManager.PlaySE(MonsterDeathSE[ctl.MData.BaseType]);
			return true;
		case 2:
			// Two seconds on the first death motion before switching to motion (2, 3).
			return ctl.Wait( 2.0f);
		case 3:
			ctl.Monster.ChangeMotion( 2, 3);
			return true;
		case 4:
			return ctl.Monster.IsMotionEnd();
		case 5:
			ctl.IsStepEnd = true;
			return ctl.ChangeState( (int)EMonsterStepState.Wait);
		}
		return false;
	}


	/// <summary>
	/// ヒットエフェクトを作成する
	/// </summary>
	public static void CreateHitEffect( StepController ctl) {
		// Nothing is spawned unless the last ChangeState call passed effect data; the one-argument
		// overload stores null.
		if(ctl.DmgSkillEffectData == null){
			return;
		}
		Vector3 ofst = Vector3.zero;
		SSkillData skillData = SkillTbl.Instance.GetData(ctl.DmgSkillEffectData.SkillID);
		Transform obj = ctl.BattleStatus.GetHitTransform();
		// Main and sub hit effects both use the skill table entry and the one-off ID shift; either
		// may come back null and is then skipped.
		GameObject objEff = BattleEffectManager.Instance().CreateEffect( obj.position, ofst, (eBattleEffect)skillData.HitEffectID - 1);
		GameObject objEffSub = BattleEffectManager.Instance().CreateEffect( obj.position, ofst, (eBattleEffect)skillData.SubHitEffectID - 1);
		if( objEff != null){
			Util.ChangeLayer( objEff, (int)UtilMng.ELayerNo.Battle, true);
			objEff.transform.localScale = new Vector3( 3.0f, 3.0f, 3.0f);
		}
		if( objEffSub != null){
			Util.ChangeLayer( objEffSub, (int)UtilMng.ELayerNo.Battle, true);
			objEffSub.transform.localScale = new Vector3( 3.0f, 3.0f, 3.0f);
		}
	}

	public static void ChangeBattleCamera( StepController ctl) {
		// Skill camera numbers are shifted up by one, so camera 0 stays the default view that
		// every attack returns to at its end.
		int type = ctl.Skill.CameraNo+1;
		BattleCamera.ChangeCamera( type, ctl.BattleStatus.MyTransform, ctl.BattleStatus.GetAgoTransform());
	}

	public static bool IsMotionWait( StepController ctl) {
		bool ret = false;
		//座標変更を行わないカメラはモーションウエイトをかけない
		if( ctl.Skill.CameraNo == 0) {
			ret = true;
		}
		return ret;
	}
} // end class StepAction
