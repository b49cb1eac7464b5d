/*
 * Holds the static handler table and step controllers shared by the skill calculation classes, and
 * reports whether the global cool time blocks a skill.
 */
using UnityEngine;

public class BattleSkillCalcBase
{
	protected static SkillEffectCalcFunc[] s_SkillEffectCalcFunc;
	protected static StepController stepctl;
	protected static StepController enemyStep;

	//--------------------------------------------------------------------------------
	/*
		フィールド＆グローバル
	*/

    //グローバルクールタイム中か
    public static bool IsFixState(SkillEffectCalcData Data)
    {
        // Needs SetStepController to have run; the flag below overrides an active FixState timer.
        bool IsFix = stepctl.BattleStatus.GetStateTimer(eStateTimerType.FixState).IsEnable();

        if (Data.CheckFlag(eSkillFlag.IgnoreGlobalCooltime))
        {
            IsFix = false;
        }

        return IsFix;
    }
}
