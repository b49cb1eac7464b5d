/*
 * Holds one skill's settings as a struct of table values and derives a few views from them. Name
 * picks between the two name strings by device language, CheckFlag reads single bits of Flag, and
 * GetOpt1 to GetOpt3 gather each effect slot's six option fields into an array.
 */
using UnityEngine;

public struct SSkillData {
	public int		ID;
	public int		SkillID;
    public string JpName;
    public string EngName;
    /// <summary>
    /// Japanese devices get JpName; every other system language gets EngName.
    /// </summary>
    public string Name
    {
        get
        {
            if( Application.systemLanguage == SystemLanguage.Japanese )
            {
                return JpName;
            }

            return EngName;
        }
    }

	public int		AtkArea;
	public int		Category;
	public int 		CoolTime;
	public int 		StartSkillCoolTime;
	public int 		EnemyRigorTime;
	public int		Flag;
	public int		Missile;
	public int      Penetration;
    public int      IgnoreGlobalCooltime;
	public int		Interrupt;
	public int		Immediate;
	/// <summary>
	/// Effect slots 1 to 3 each have a Type, Target and Frame plus six options; the slot number in
	/// the field names matches the GetOpt method that reads them.
	/// </summary>
	public int		SkillEffectType1;
	public int 		SkillEffectTarget1;
	public int 		SkillEffectFrame1;
	public int		SkillEffectOpt1_1;
	public int		SkillEffectOpt1_2;
	public int		SkillEffectOpt1_3;
	public int		SkillEffectOpt1_4;
	public int		SkillEffectOpt1_5;
	public int		SkillEffectOpt1_6;
	public int		SkillEffectType2;
	public int 		SkillEffectTarget2;
	public int 		SkillEffectFrame2;
	public int		SkillEffectOpt2_1;
	public int		SkillEffectOpt2_2;
	public int		SkillEffectOpt2_3;
	public int		SkillEffectOpt2_4;
	public int		SkillEffectOpt2_5;
	public int		SkillEffectOpt2_6;
	public int		SkillEffectType3;
	public int 		SkillEffectTarget3;
	public int 		SkillEffectFrame3;
	public int		SkillEffectOpt3_1;
	public int		SkillEffectOpt3_2;
	public int		SkillEffectOpt3_3;
	public int		SkillEffectOpt3_4;
	public int		SkillEffectOpt3_5;
	public int		SkillEffectOpt3_6;
	public eHitCheckType	EnemyHitCheckType;
	public float 	EnemyHitCheckAngle;
	public int		EnemyHitCheckFrame;
	public int		CameraNo;
	public int		AtkCondNo;
	public int		DmgCondNo;
	public int		MotionNo;
	public double	MotionSpeed;
	public int		EffectID;
	public int		SubEffectID;
	public int		HitEffectID;
	public int		SubHitEffectID;
	public int		IconNo;

	/// <summary>
	/// Example: Interrupt is bit 3, so Flag 8 makes CheckFlag(Interrupt) true.
	/// </summary>
	public	bool	CheckFlag(eSkillFlag flg)
	{
		// The enum value is the bit position counted from zero; for example, value 0 tests the
		// lowest bit, so any odd Flag sets it.
		return (Flag & (1 << (int)flg)) != 0;
	}

	/// <summary>
	/// Returns a fresh array, so changing it does not alter the struct.
	/// </summary>
	public int[] GetOpt1()
	{
		// Option n of the slot lands at index n minus 1, so Opt1_1 is element 0 and Opt1_6 is
		// element 5.
		int[]	Opt1 = new int[6];
		Opt1[0] = SkillEffectOpt1_1;
		Opt1[1] = SkillEffectOpt1_2;
		Opt1[2] = SkillEffectOpt1_3;
		Opt1[3] = SkillEffectOpt1_4;
		Opt1[4] = SkillEffectOpt1_5;
		Opt1[5] = SkillEffectOpt1_6;
		return Opt1;
	}

	public int[] GetOpt2()
	{
		// Same layout as GetOpt1, taken from the slot 2 option fields.
		int[]	Opt2 = new int[6];
		Opt2[0] = SkillEffectOpt2_1;
		Opt2[1] = SkillEffectOpt2_2;
		Opt2[2] = SkillEffectOpt2_3;
		Opt2[3] = SkillEffectOpt2_4;
		Opt2[4] = SkillEffectOpt2_5;
		Opt2[5] = SkillEffectOpt2_6;
		return Opt2;
	}

	public int[] GetOpt3()
	{
		// Same layout as GetOpt1, taken from the slot 3 option fields.
		int[]	Opt3 = new int[6];
		Opt3[0] = SkillEffectOpt3_1;
		Opt3[1] = SkillEffectOpt3_2;
		Opt3[2] = SkillEffectOpt3_3;
		Opt3[3] = SkillEffectOpt3_4;
		Opt3[4] = SkillEffectOpt3_5;
		Opt3[5] = SkillEffectOpt3_6;
		return Opt3;
	}

};
