/*
 * Turns a skill effect into a damage record for the player monster hitting the current enemy.
 * CalcDmg starts from the attacker's AtkBase scaled by the skill's damage option. It then applies
 * a 3×3 base-type matchup factor and a guard fraction derived from the defender's GuardBase. Two
 * random spreads and a floor of 1 follow. The static guard constants at the end of the class shape
 * the guard curve.
 */
using UnityEngine;

public class DamageCalc
{
    /// <summary>
    /// Caps Num at Max.
    /// </summary>
    private static float CheckCap(float Num, float Max)
    {
        if (Max < Num) return Max;
        else return Num;
    }

    // 攻撃が当たったかどうか判定を行う
    public static bool CheckAtkHit(MonsterBattleStatus Atk, MonsterBattleStatus Dmg)
    {
        return true;
    }

    public static SDmgData CalcDmg(SkillEffectCalcData SkillEffectData)
    {

        // Rows are indexed by the attacker's BaseTypeGroup and columns by the defender's. Each
        // type deals 1.5× to one type and 0.75× to another. Group values outside 0–2 throw on
        // indexing.
        float[][] BaseTypeADJ = new float[][]
        {
            new float[] { 1.0f, 1.5f, 0.75f },
            new float[] { 0.75f, 1.0f, 1.5f },
            new float[] { 1.5f, 0.75f, 1.0f }
        };

        SDmgData DmgData = new SDmgData();
        MonsterBattleStatus ActiveChara = PlayerMonsterMng.BattleStatus;
        MonsterBattleStatus PassiveChara = EnemyMng.GetEnemyDat().BattleStatus;
        SStatusData ActiveSta = ActiveChara.NowStatusData;
        SStatusData PassiveSta = PassiveChara.NowStatusData;
        int ActiveBase = PlayerMonsterMng.ActiveMonsterData.BaseTypeGroup;
        int PassiveBase = EnemyMng.GetEnemyDat().Data.BaseTypeGroup;
        SSkillData AtkSkill = ActiveChara.GetNowAtkData();

        DmgData.Critical = false;

        // AttackDmg has already divided by 100, so this is the raw option / 10000. For example,
        // 5000 gives AMP 0.5 and DmgVal = 1.5 × AtkBase.
        float AMP = SkillEffectData.AttackDmg / 100.0f;

        float DmgVal = ActiveSta.AtkBase * (AMP + 1.0f);

        DmgVal *= BaseTypeADJ[ActiveBase][PassiveBase];

        if (SkillEffectData.SubMonster < 0)
        {
            DmgVal *= GetRegioDmgADJ(ActiveChara, PassiveChara);
        }

        float TryGuard = 0.0f;
        // Below 10000 the guard is a quadratic curve. For example, GuardBase 1000 gives (10.1 −
        // 0.68²) / 100 × 0.97 ≈ 0.093, about 9.3% less damage. From 10000 up it uses the value at
        // 9999 plus a small linear term.
        if (PassiveSta.GuardBase < 10000.0f)
        {
            TryGuard = (s_GuardRate1 * (PassiveSta.GuardBase / 100.0f)
                        - PassiveSta.GuardBase * s_GuardRate2 * (PassiveSta.GuardBase * s_GuardRate2))
                        / 100.0f * s_GuardRate3;
        }
        else
        {
            TryGuard = (s_GuardRate1 * 99.99f - 9999.0f * s_GuardRate2 * (9999.0f * s_GuardRate2))
                         / 100.0f * s_GuardRate3;
            TryGuard += (PassiveSta.GuardBase - 9999.0f) * s_GuardRate4;
        }

        // The cap of 0.99 keeps at least 1% of the damage.
        TryGuard = DamageCalc.CheckCap(TryGuard, s_MaxGuard);
        DmgVal *= (1.0f - TryGuard);

        // Spread of ±4%: the factor runs from 0.96 to 1.04.
        DmgVal *= 0.96f + 0.08f * Random.value;

        float rand = Random.value;
        // A further spread of ±AttackRate. With AttackRate 0.1 the factor runs from 0.9 to 1.1.
        DmgVal = DmgVal - DmgVal * SkillEffectData.AttackRate + DmgVal * SkillEffectData.AttackRate * 2 * rand;

        // A hit never rounds down to zero damage.
        if (DmgVal < 1.0f)
        {
            DmgVal = 1.0f;
        }

        if (DmgVal < 1.0f)
        {
            DmgVal = 1.0f;
        }

        DmgData.Dmg = new CryptInt((int)DmgVal);
        DmgData.DmgCond = AtkSkill.DmgCondNo;
        DmgData.DmgOfTime = false;

        return DmgData;
    }

    private static float GetRegioDmgADJ(MonsterBattleStatus Atk, MonsterBattleStatus Dmg)
    {
        return 1.0f;
    }

    private static float s_GuardRate1 = 1.01f;
    private static float s_GuardRate2 = 0.00068f;
    private static float s_GuardRate3 = 0.97f;
    private static float s_GuardRate4 = 0.0000092f;
    private static float s_MaxGuard = 0.99f;
}
