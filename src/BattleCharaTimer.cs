/*
 * Tracks one timed status or repeating skill effect for a battle character. SetTimer stores effect
 * data and derives a countdown from its type. Exec, called each update, counts that down in game
 * time. When the countdown crosses from positive to zero, the effect is applied through
 * BattleSkillCalc.TimerOfZeroExec, and then either re-armed via CheckLoop or cleared. Holding
 * non-null data is what IsEnable treats as an active timer.
 */
using System;
using UnityEngine;

/*================================================================================
	差し込み処理ロジック管理
================================================================================*/

public class BattleCharaTimer
{
	private eStateTimerType m_Type;
	private int m_LoopCount;
	private SkillEffectCalcData m_SkillEffectData;
	private float m_Timer;

    private BattleCharaTimer()
    {
    }

    public BattleCharaTimer(eStateTimerType Type)
    {
        m_Type = Type;

		// Starts inactive: null data gives a timer of 0, raised to 0.0001, so the first Exec sees
		// a positive-to-zero step but TimerEndExec returns at once on null data.
		SetTimer(null);
    }

    public SkillEffectCalcData skillEffectData
    {
        get { return m_SkillEffectData; }
    }

	public int loopCount
	{
		get { return m_LoopCount; }
		set { m_LoopCount = value; }
	}

    public eStateTimerType type
    {
        get { return m_Type; }
    }


    public void SetTimer(SkillEffectCalcData SkillEffectData)
    {
		SetTimer(SkillEffectData,true,false);
    }

    public void SetTimer(SkillEffectCalcData SkillEffectData,bool InitCount,bool ForceInit )
    {
		switch(m_Type){
			case eStateTimerType.Paralysis:
			case eStateTimerType.Blindness:
			case eStateTimerType.HoldSubSkill:
			case eStateTimerType.HoldSplSkill:
                //新規スキルは、既存スキルの効果時間中は上書きできない
                if (IsEnable() && ForceInit == false)
                {
                    // Returns before data, loop count or timer are touched, so the running effect
                    // keeps its remaining time.
                    return;
                }
                break;
		}

        if (SkillEffectData != null)
        {
            // Builds a new SkillEffectCalcData from the argument; CalcTimerFrame later writes
            // EffectFrame into this stored instance.
            m_SkillEffectData = new SkillEffectCalcData(SkillEffectData);
        }
        else
        {
            m_SkillEffectData = null;
        }

        if (InitCount)
        {
			m_LoopCount = 0;
        }

		if (m_SkillEffectData != null) {
			switch (m_SkillEffectData.Type) {
				case (int)eSkillEffect.ComboHit: //継続攻撃
					m_Timer = 0.2f;
					break;
                case (int)eSkillEffect.DmgOfTime://直接ダメージ
				case (int)eSkillEffect.Regenerate://直接回復
					//30Fを1として扱う(Optの単位)
					m_Timer = m_SkillEffectData.Opt[(int)eSkillEffectOpt.DotAndRegenerateInterval] / 100.0f * 30.0f;
					break;
				default:
					if (m_Type == eStateTimerType.ComboHit) {
						m_Timer = 0.2f;
					} else {
						m_Timer = CalcTimerFrame(m_SkillEffectData);
					}
					break;
			}
		}else {
			m_Timer = 0.0f;
		}

        if (m_Timer <= 0.0f)
        {
            // A floor of 0.0001 keeps the timer positive, so the next Exec tick crosses to zero
            // and runs TimerEndExec once.
            m_Timer = 0.0001f;
        }
    }

    public int CalcTimerFrame(SkillEffectCalcData Data)
    {
        int AddFrame = 0;
        int Hokei    = 0;

        // Works on the stored m_SkillEffectData; AddFrame and Hokei are 0, so this is EffectFrame
        // clamped to at least 1 (0 or -5 become 1), written back into the stored data.
        int Frame = m_SkillEffectData.EffectFrame + AddFrame + Hokei;

        if (Frame <= 0)
        {
            Frame = 1;
        }

		m_SkillEffectData.EffectFrame = Frame;

		return Frame;
    }

	public bool ComboCheck(){
		if(EnemyMng.IsEnemyDead())
			return false;
		
		return true;
	}

    public void Exec()
    {
        // PreTimer lets the end check below fire only on the tick that takes the timer from
        // positive to zero, not on every tick spent at zero.
        float PreTimer = m_Timer;

        Tick();

        switch (m_Type)
        {
            case eStateTimerType.Paralysis:
                ParalysisExec();
                break;
			case eStateTimerType.ComboHit:
				if (ComboCheck() == false) {
					// Clears the combo once the enemy is dead; the timer becomes 0.0001, so the
					// end check fires on the following Exec and returns on null data.
					SetTimer (null);
				}
                break;
        }

        if (m_Timer <= 0.0f && 0.0f < PreTimer)
        {
            TimerEndExec();
        }
    }

    private void Tick()
    {
        m_Timer -= TimeMng.DeltaTime ( TimeMng.Type.GAMETIME);

        if (m_Timer < 0.0f)
        {
            m_Timer = 0.0f;
        }
    }

    private void TimerEndExec()
    {
		if (m_SkillEffectData == null) {
			return;
		}

		// Applies the effect; the data is checked again afterwards because CheckLoop below
		// dereferences it.
		BattleSkillCalc.TimerOfZeroExec(this);

		if (m_SkillEffectData == null) {
			return;
		}

		// Re-arming keeps the loop count (InitCount false) and then raises it, so successive
		// firings see loop 0, 1, 2 and so on.
		if (m_SkillEffectData.CheckLoop(m_LoopCount,m_Type == eStateTimerType.ComboHit)) {
			// The running effect re-arms itself, past the no-overwrite rule for new skills.
			SetTimer(m_SkillEffectData,false,true);
			m_LoopCount++;
		} else {
			m_SkillEffectData = null;
		}
    }

    //麻痺処理
    private void ParalysisExec()
    {
	}

	public bool IsEnable()
	{
		if (m_SkillEffectData == null)
		{
			return false;
		}

		return true;
	}

}
