/*
 * Holds one monster's battle state: its current attack skill, current stat block, one
 * BattleCharaTimer per state-timer type and transforms used to place effects. Create must run
 * first, because it allocates the timer array that SetStateTimer, GetStateTimer and Exec index by
 * eStateTimerType. SetPlayerMonster then fills the stats and attack skill from the tables for the
 * active player monster. AfterSettingMonster adjusts the transforms once both monsters exist. Exec
 * advances the timers on each call.
 */
using UnityEngine;

public class MonsterBattleStatus
{
    private int[] skillLv;
    private int[] skillList;
    private BattleCharaTimer[] stateTimer;
    private SSkillData nowAtkData;
    private SStatusData nowData;
    private SStatusData baseData;
    private SStatusData dispNow;
    private SStatusData dispBase;
    private MonsterData monsterData;

    private Transform agoTransform;
    private Transform myTransform;
    private Transform oppTransform;
    private Transform hitTransform;
    private StepController stepCtl;

    public void Create(MonsterData dat)
    {
        monsterData = dat;

        skillLv = new int[(int)eSkillSlotID.SkillNum];
        skillList = new int[(int)eSkillSlotID.SkillNum];

        stateTimer = new BattleCharaTimer[(int)eStateTimerType.Max];
        // Every type gets its own timer, so GetStateTimer returns an object for any type below
        // Max. Indexes at Max or above throw.
        for (int s = 0; s < (int)eStateTimerType.Max; s++)
        {
            stateTimer[s] = new BattleCharaTimer((eStateTimerType)s);
        }
    }

    public void SetPlayerMonster()
    {
        int SkillID = 0;
        // AtkID picks which of the three skills is the current attack. Any other value leaves
        // SkillID at 0.
        switch (monsterData.AtkID)
        {
            case (int)eSkillSlotID.SkillSlotID1: SkillID = monsterData.AtkSkill; break;
            case (int)eSkillSlotID.SkillSlotID2: SkillID = monsterData.SubSkill; break;
            case (int)eSkillSlotID.SkillSlotID3: SkillID = monsterData.SplSkill; break;

        }
        nowAtkData = SkillTbl.Instance.GetDataFromIndex(SkillID);

        MonsterStatus.SInfo MonInfo = PlayerMonsterMng.ActiveMonsterStatusInfo;
        // Stats come from the base-state table at the active monster's level. HP is not assigned
        // here.
        MonsterBaseState BaseState = MonsterTbl.Instance.GetBaseStateData(monsterData.ID, MonInfo.Level.val);
        nowData.AtkBase = BaseState.AtkBase;
        nowData.WeakAtkBase = BaseState.WeakAtkBase;
        nowData.GuardBase = BaseState.GrdBase;
        nowData.Critical = BaseState.Critical;
        nowData.Speed = BaseState.Speed;

        myTransform = PlayerMonsterMng.ActiveMonster.transform;
        oppTransform = EnemyMng.GetMonsterPosition();
        // The hit transform starts as the player monster itself until AfterSettingMonster supplies
        // the other monster's hit-effect transform.
        hitTransform = PlayerMonsterMng.ActiveMonster.transform;
    }

    public void AfterSettingMonster(Monster my, Monster other)
    {
        agoTransform = my.GetAgoTransform();
        // With no other monster, the earlier hit transform is kept.
        if (other != null)
        {
            hitTransform = other.GetHitEffectTransform();
        }
    }

    /// <summary>
    /// CheckShield passes null here to end a used-up shield.
    /// </summary>
    public void SetStateTimer(eStateTimerType Type, SkillEffectCalcData SkillData)
    {
        stateTimer[(int)Type].SetTimer(SkillData);
    }

    public BattleCharaTimer GetStateTimer(eStateTimerType Type)
    {
        return stateTimer[(int)Type];
    }

    public MonsterData GetMonsterData()
    {
        return monsterData;
    }

    public SSkillData GetNowAtkData()
    {
        return nowAtkData;
    }

    public SStatusData NowStatusData { get { return nowData; } }

    public int HP { get { return nowData.HP; } }
    public int BaseHP { get { return baseData.HP; } }

    public Transform MyTransform { get { return myTransform; } set { myTransform = value; } }
    public Transform OppTransform { set { oppTransform = value; } get { return oppTransform; } }
    public StepController Step { get { return stepCtl; } set { stepCtl = value; } }


    public void Exec()
    {
        execTimer();
    }

    private void execTimer()
    {
        for (int t = 0; t < (int)eStateTimerType.Max; t++)
        {
            // Each timer's Exec runs on every call, whether the timer is enabled or not.
            stateTimer[t].Exec();
            if (!stateTimer[t].IsEnable())
            {
                continue;
            }
        }

    }

    public Transform GetAgoTransform()
    {
        return agoTransform;
    }

    public Transform GetHitTransform()
    {
        return hitTransform;
    }
}
