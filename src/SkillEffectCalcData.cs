/*
 * Carries one skill effect's parameters through the battle calculations: the acting and receiving
 * sides, effect type, flags and an Opt array of integer options indexed by eSkillEffectOpt. Most
 * derived values read Opt entries as fixed-point numbers, with rates in 1/10000. The constructors
 * resolve the receiving side from the target kind or copy another instance. The loop checks decide
 * how many repeats damage-over-time, regeneration and combo effects get.
 */
using UnityEngine;

public class SkillEffectCalcData
{

    public eSkillCategory Category;
    
    public int SkillID;
    
    public int Active;
    
    public int Passive;
    
    public int Type;
    
    public int Target;
    
    public int EffectFrame;
    
    public int Flag;
    
    public int[] Opt;

    public bool isMiss;

    public int SubMonster;

    private SkillEffectCalcData()
    {

    }

    public SkillEffectCalcData(int SkillIDData, int CategoryData, int ActiveSide, int TypeData,
                                int TargetData, int EffectFrameData, int[] OptData, int FlagData,
                                int SubMonsterNo)
    {
        this.SkillID = SkillIDData;
        this.Category = (eSkillCategory)CategoryData;
        this.Active = ActiveSide;
        this.Type = TypeData;
        this.Target = TargetData;
        // The input is divided by 100, multiplied by 30 and truncated: 150 becomes 45 and 5
        // becomes 1.
        this.EffectFrame = (int)(EffectFrameData / 100.0f * 30.0f);
        // Arrays are references, so this instance shares OptData with the caller.
        this.Opt = OptData;
        this.Flag = FlagData;
        this.isMiss = false;
        this.SubMonster = SubMonsterNo;

        // Self and All receive on the acting side, and Enemy on the next side, wrapping at
        // eActiveType.End. Other targets leave Passive at 0.
        switch (this.Target)
        {
            case (int)eSkillEffectTarget.Self:
            case (int)eSkillEffectTarget.All:
                this.Passive = this.Active;
                break;
            case (int)eSkillEffectTarget.Enemy:
                this.Passive = (this.Active + 1) % (int)eActiveType.End;
                break;
        }
    }

    public SkillEffectCalcData(SkillEffectCalcData Data)
    {
        this.Category = Data.Category;
        this.SkillID = Data.SkillID;
        this.Active = Data.Active;
        this.Passive = Data.Passive;
        this.Type = Data.Type;
        this.Target = Data.Target;
        this.EffectFrame = Data.EffectFrame;
        this.Flag = Data.Flag;
        this.isMiss = Data.isMiss;
        this.SubMonster = Data.SubMonster;

        // Opt is copied element by element, so later edits to either copy's options stay separate.
        // A null Data.Opt throws here.
        this.Opt = new int[Data.Opt.Length];
        for (int o = 0; o < this.Opt.Length; o++)
        {
            this.Opt[o] = Data.Opt[o];
        }
    }

    /// <summary>
    /// For All targets this steps Passive to the next side, wrapping, and returns true. Other
    /// targets are left unchanged and return false.
    /// </summary>
    public bool ChangeTarget()
    {
        switch (this.Target)
        {
            case (int)eSkillEffectTarget.All:
                this.Passive = (this.Passive + 1) % (int)eActiveType.End;
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Opt / 100; CalcDmg divides by 100 again.
    /// </summary>
    public float AttackDmg { get { return this.Opt[(int)eSkillEffectOpt.AttackDmg] / 100.0f; } }

    public float AttackRate { get { return this.Opt[(int)eSkillEffectOpt.AttackDmgRate] / 10000.0f; } }

    public bool CheckExecSplEffect()
    {
        switch (this.Type)
        {
            case (int)eSkillEffect.DmgOfTime:
                // Random.value lies in [0, 1], so the product lies in [0, 10000] and % maps 10000
                // to 0. The probability is in 1/10000: 2500 passes about 25% of the time.
                return Random.value * 10000.0f % 10000.0f < this.Opt[(int)eSkillEffectOpt.DotAndRegenerateProbability];

            case (int)eSkillEffect.RecoverState:
                return Random.value * 10000.0f % 10000.0f < this.Opt[(int)eSkillEffectOpt.ExecProbability];

            default:
                return Random.value * 10000.0f % 10000.0f < this.Opt[(int)eSkillEffectOpt.ExecProbability];
        }
    }

    public int HPDirect
    {
        get
        {
            return this.Opt[(int)eSkillEffectOpt.HPDirect];
        }
    }

    public float HPRate
    {
        get
        {
            return this.Opt[(int)eSkillEffectOpt.HPRate] / 10000.0f;
        }
    }

    public int GetChangeHP(int BaseHP)
    {
        // A flat amount plus a truncated share of BaseHP. HPDirect 100 with HPRate 500 and BaseHP
        // 2000 gives 100 + 100 = 200.
        return (this.HPDirect + (int)(BaseHP*this.HPRate));
    }

    public int GetCounterDmg(int BaseHP)
    {
        // DmgAtkRate is divided by 10000 and truncated, so 25000 adds 2 to the HP-based amount.
        return this.GetChangeHP(BaseHP) + (int)(this.Opt[(int)eSkillEffectOpt.DmgAtkRate] / 10000.0f * 1.0f);
    }

    public eSkillHoldType HoldType
    {
        get
        {
            return (eSkillHoldType)this.Opt[(int)eSkillEffectOpt.HoldType];
        }
    }

    public bool CheckDotAndRegenerateLoop(int Count)
    {
        return Count < this.Opt[(int)eSkillEffectOpt.DotAndRegenerateNums];
    }

    public bool ComboAttackLoopCheck(int Count)
    {
        // With ComboNum 5, counts 0, 1 and 2 continue and 3 stops.
        return Count + 2 < this.Opt[(int)eSkillEffectOpt.ComboNum];
    }

    public bool CheckLoop(int Count, bool isForceComboCheck)
    {
        // A forced combo check overrides the type. Types other than DmgOfTime, Regenerate and
        // ContinuumAttack never loop.
        if (isForceComboCheck)
        {
            return this.ComboAttackLoopCheck(Count);
        }

        switch (this.Type)
        {
            case (int)eSkillEffect.DmgOfTime:
            case (int)eSkillEffect.Regenerate:
                return this.CheckDotAndRegenerateLoop(Count);
            case (int)eSkillEffect.ContinuumAttack:
                return this.ComboAttackLoopCheck(Count);
            default:
                return false;
        }
    }

    public float GetChangeState(float Base)
    {
        // Base 200 with StateRate 1500 and StateDirect 10 gives 10 + 30 = 40.
        return this.Opt[(int)eSkillEffectOpt.StateDirect] + Base * this.Opt[(int)eSkillEffectOpt.StateRate] / 10000.0f;
    }

    public bool CheckFlag(eSkillFlag flg)
    {
        // The eSkillFlag value is a bit index: value 3 tests bit 0x08.
        return ((this.Flag & (0x01 << (int)flg)) != 0x00);
    }
}
