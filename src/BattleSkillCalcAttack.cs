/*
 * Applies attack-type skill effects to the enemy. Normal attacks get their damage from
 * DamageCalc.CalcDmg, scale it and hand it to EnemyMng.Damage. Direct damage builds the damage
 * record from the skill's HP-based options instead. Combo and continuous attacks reuse the normal
 * attack, then set a state timer or a continuation flag that later steps read. CheckShield lowers
 * incoming damage through the shield state timer and counts down the shield's uses.
 */
using UnityEngine;
using System;

public class BattleSkillCalcAttack : BattleSkillCalcBase
{
    public BattleSkillCalcAttack()
    {
    }

    /// <summary>
    /// Full-strength attack: rate 1.0 with the dodge-check flag set.
    /// </summary>
    public static void Attack(SkillEffectCalcData Data)
    {
        Attack(Data, 1.0f, true);
    }

    public static int CheckShield(SkillEffectCalcData AttackData, int Dmg)
    {
        int Target = AttackData.Passive;

        BattleCharaTimer shtim = enemyStep.BattleStatus.GetStateTimer(eStateTimerType.Shield);
        // With no active shield the damage passes through unchanged.
        if (!shtim.IsEnable()) { return Dmg; }

        // 攻撃の属性チェック
        if (shtim.skillEffectData.Opt[(int)eSkillEffectOpt.ShieldType] == 1)
        {
            // ShieldType 1 acts only on missile-flagged attacks and ShieldType 0 only on
            // non-missile ones. Any other value applies the shield to both kinds.
            if (!AttackData.CheckFlag(eSkillFlag.Missile))
            {
                return Dmg;
            }
        }
        else if (shtim.skillEffectData.Opt[(int)eSkillEffectOpt.ShieldType] == 0)
        {
            if (AttackData.CheckFlag(eSkillFlag.Missile))
            {
                return Dmg;
            }
        }


        // Penetrating attacks skip the reduction but still use up a shield charge below.
        bool IsPene = AttackData.CheckFlag(eSkillFlag.Penetration);
        if (!IsPene)
        {
            // The rate is in 1/10000 units. For example, a rate of 2500 on 400 damage removes 100
            // and leaves 300.
            Dmg -= (int)(shtim.skillEffectData.Opt[(int)eSkillEffectOpt.ShieldAlleviationRate] / 10000.0f * Dmg);
            // Clamps at zero, so a rate above 10000 gives 0 rather than a negative hit.
            Dmg = (int)CommonFunc.ReturnBig(Dmg, 0.0f);
        }

        shtim.loopCount++;
        // Once the count of hits reaches ShieldNum, passing null to SetStateTimer ends the shield.
        if (shtim.skillEffectData.Opt[(int)eSkillEffectOpt.ShieldNum] <= shtim.loopCount)
        {
            enemyStep.BattleStatus.SetStateTimer(eStateTimerType.Shield, null);
        }


        return Dmg;
    }

    /** 攻撃命令 */
    public static void Attack(SkillEffectCalcData Data, float DmgRate, bool isDogeCheckExe)
    {
        // An effect already marked as missed deals nothing.
        if (Data.isMiss)
        {
            return;
        }

        bool IsAtkEnemy = (Data.Active != Data.Passive);

        Data.isMiss = false;
        SDmgData DmgData = DamageCalc.CalcDmg(Data);
        // The scaled value is truncated, e.g. 250 × 1.2 gives 300.
        DmgData.Dmg.val = (int)(DmgData.Dmg.val * DmgRate);

        EnemyMng.Damage(DmgData, Data);


    }

    public static void DirectDmg(SkillEffectCalcData Data)
    {
        Debug.Log("DirectDmg");

        DirectDmg(Data, false, false);
    }

    /// <summary>
    /// Damage comes from the enemy's max HP through the skill's HP options, not from attack stats
    /// or the guard curve.
    /// </summary>
    public static void DirectDmg(SkillEffectCalcData Data, bool isDmgOfTime, bool isCounter)
    {

        SDmgData DmgData = new SDmgData();
        DmgData.Dmg = new CryptInt((int)(UnityEngine.Random.value * 1000.0f));

        if (isCounter)
        {
            DmgData.Dmg.val = Data.GetCounterDmg(EnemyMng.GetEnemyDat().EnemyMaxHP.val);
        }
        else
        {
            DmgData.Dmg.val = Data.GetChangeHP(EnemyMng.GetEnemyDat().EnemyMaxHP.val);
        }

        // Uses -1 as the damage condition and no critical, unlike CalcDmg, which takes the
        // condition from the attacking skill.
        DmgData.DmgCond = -1;
        DmgData.Critical = false;

        DmgData.DmgOfTime = isDmgOfTime;

        EnemyMng.Damage(DmgData, Data);
    }

    public static void ComboHit(SkillEffectCalcData Data)
    {
        Debug.Log("ComboHit");

        Attack(Data);

        // The combo timer is set only when the attack was not marked as missed.
        if (!Data.isMiss)
        {
            stepctl.BattleStatus.SetStateTimer(eStateTimerType.ComboHit, Data);
        }
    }

    static public void ContinuumAttack(SkillEffectCalcData Data)
    {
		Debug.Log("ContinuumAttack");
        // An effect carrying a non-negative SubMonster is handled as a single combo hit instead.
        if (0 <= Data.SubMonster)
        {
            ComboHit(Data);
            return;
        }


        int ContinuumID = stepctl.ContinuumCount;

        // For example, the third hit (ContinuumID 2) with ComboDmgUPRate 1500 gives 1 + 2 × 0.15 =
        // 1.3.
        float DmgRate = 1.0f + ContinuumID * Data.Opt[(int)eSkillEffectOpt.ComboDmgUPRate] / 10000.0f;

        Attack(Data, DmgRate, true);

        // With ComboNum 3, hits 0 and 1 set IsContinuum and hit 2 does not.
        if (ContinuumID + 1 < Data.Opt[(int)eSkillEffectOpt.ComboNum])
        {
            stepctl.IsContinuum = true;
        }
    }
}
