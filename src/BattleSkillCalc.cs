/*
 * Runs a skill's effects by dispatching each SkillEffectCalcData to a handler picked from a table
 * indexed by effect type. Init fills that table, SetSkillData turns a skill's three effect slots
 * into three data entries, SkillCalcMain runs them in order, and Exit drops them. TimerOfZeroExec
 * is where BattleCharaTimer lands when a countdown reaches zero, applying damage over time or
 * combo hits whose damage rate grows with each loop.
 */
using System;
using UnityEngine;

//	スキル処理ロジック管理

public class BattleSkillCalc : BattleSkillCalcBase
{
    //スキル演算処理テーブル
	private static SkillEffectCalcData[] skillCalcDat;

	//--------------------------------------------------------------------------------

    //初期化
	public static void Init()
	{
		s_SkillEffectCalcFunc = new SkillEffectCalcFunc[(int)eSkillEffect.Max];
		// Entries left null, such as None, ExpUP and GoldUP, are skipped by SkillEffectCalc.
		s_SkillEffectCalcFunc[(int)eSkillEffect.None] = null; //プレースホルダー

        s_SkillEffectCalcFunc[(int)eSkillEffect.Attack] = new SkillEffectCalcFunc(BattleSkillCalcAttack.Attack);
        s_SkillEffectCalcFunc[(int)eSkillEffect.DirectDMG] = new SkillEffectCalcFunc(BattleSkillCalcAttack.DirectDmg);
		s_SkillEffectCalcFunc [(int)eSkillEffect.ComboHit] = new SkillEffectCalcFunc(BattleSkillCalcAttack.ComboHit);
		s_SkillEffectCalcFunc [(int)eSkillEffect.ContinuumAttack] = new SkillEffectCalcFunc(BattleSkillCalcAttack.ContinuumAttack);
		s_SkillEffectCalcFunc [(int)eSkillEffect.ExpUP] = null;
		s_SkillEffectCalcFunc [(int)eSkillEffect.GoldUP] = null;
		s_SkillEffectCalcFunc [(int)eSkillEffect.CreateHitEffect] = new SkillEffectCalcFunc(CreateHitEffect);
	}

	//ステップコントローラを登録
	public static void SetStepController(StepController sc, StepController esc)
	{
		stepctl = sc;
		enemyStep = esc;
	}
    
	//カテゴリごとに演算処理を格納

    public static void SetSkillData (SSkillData Skill) {
	        //キャラからスキル効果を授かる
			skillCalcDat = new SkillEffectCalcData[3];
	        // The three entries share the skill's ID, category and flags; only type, target, frame
	        // and options differ per slot.
	        skillCalcDat[0] = new SkillEffectCalcData (Skill.SkillID, Skill.Category, 0, Skill.SkillEffectType1, Skill.SkillEffectTarget1, Skill.SkillEffectFrame1, Skill.GetOpt1(), Skill.Flag, -1);
	        skillCalcDat[1] = new SkillEffectCalcData (Skill.SkillID, Skill.Category, 0, Skill.SkillEffectType2, Skill.SkillEffectTarget2, Skill.SkillEffectFrame2, Skill.GetOpt2(), Skill.Flag, -1);
	        skillCalcDat[2] = new SkillEffectCalcData (Skill.SkillID, Skill.Category, 0, Skill.SkillEffectType3, Skill.SkillEffectTarget3, Skill.SkillEffectFrame3, Skill.GetOpt3(), Skill.Flag, -1);
	}
	//終了間に行う
	public static void Exit()
	{
		stepctl = null;
		s_SkillEffectCalcFunc = null;
		skillCalcDat = null;
	}

	//スキル演算処理
	public static void SkillCalcMain( )
	{
		// Needs SetSkillData first, since skillCalcDat is null before it and after Exit; a miss on
		// any entry stops the remaining entries.
		for (int i = 0; i < skillCalcDat.Length; ++i) {
			SkillEffectCalc (skillCalcDat[i]);
			if (skillCalcDat [i].isMiss) {
				return;
			}
			// When ChangeTarget reports true the same entry runs once more, and a miss there also
			// ends the whole run.
			if (skillCalcDat [i].ChangeTarget ()) {
				SkillEffectCalc (skillCalcDat [i]);
				if (skillCalcDat [i].isMiss) {
					return;
				}
			}
		}
	}

	public static void TimerOfZeroExec(BattleCharaTimer Timer)
	{
		// Data is not null-checked here; BattleCharaTimer.TimerEndExec calls this only after
		// confirming the timer still holds data.
		SkillEffectCalcData Data = Timer.skillEffectData;
		float Rate = 1.0f;

		switch (Data.Type)
		{
            case (int)eSkillEffect.DmgOfTime:
				BattleSkillCalcAttack.DirectDmg (Data,true,false);
                break;
			case (int)eSkillEffect.Regenerate:
				break;
			case (int)eSkillEffect.ComboHit:
				// The rate grows linearly with loops, with Opt in ten-thousandths: Opt 500 gives 1
				// + 1 * 0.05 = 1.05 at loop 0 and 1 + 3 * 0.05 = 1.15 at loop 2.
				Rate = 1.0f+((1.0f+(float)Timer.loopCount)*((float)Data.Opt[(int)eSkillEffectOpt.ComboDmgUPRate]/10000.0f));
				BattleSkillCalcAttack.Attack(Data, Rate, false);
				break;
			default:
				// Any other effect type on a ComboHit timer gets the same rising-rate attack;
				// otherwise nothing happens.
				if (Timer.type == eStateTimerType.ComboHit) {
					Rate = 1.0f+((1.0f+(float)Timer.loopCount)*((float)Data.Opt[(int)eSkillEffectOpt.ComboDmgUPRate]/10000.0f));
					BattleSkillCalcAttack.Attack(Data, Rate, false);
				}
				break;
		}
	}
    //スキル演算処理（1つだけ）
    public static void SkillEffectCalc(SkillEffectCalcData Data)
    {
		// Types outside 0 to Max-1, or without a handler, are ignored, so they produce no effect.
		if (Data.Type < 0 || (int)eSkillEffect.Max <= Data.Type) {
			return;
		}

        if (s_SkillEffectCalcFunc[Data.Type] == null)
        {
            return;
        }

        s_SkillEffectCalcFunc[Data.Type].Invoke(Data);
		return;
    }

	public static void CreateHitEffect(SkillEffectCalcData Data)
	{
	}
    
}
