/// <summary>
/// Declares skill codes: a callback taking SkillEffectCalcData, passive skills, categories, effect
/// kinds and their option indices, targets, flags, hold types, slot ids and the two battle sides.
/// </summary>
public delegate void SkillEffectCalcFunc(SkillEffectCalcData Data);

public enum ePassiveSkill
{
	GIFTUP = 0,
	LIGHTNING = 1,
	WALL = 2,
	BONUSUP = 3,
	ZEUSUP = 4,
	POWERHUMMER = 5,
	COINRECOVER = 6,
}

public enum eSkillCategory
{
	Normal = 0,
	Subserve = 1,
	Special = 2,
	Max = 3,
}

public enum eSkillEffect
{
	None = 0,
	Attack = 1,
	Heal = 2,
	DirectDMG = 3,
	RecoverState = 4,
	Paralyze = 5,
	Blindness = 6,
	Hold = 7,
	DmgOfTime = 8,
	Regenerate = 9,
	AtkUP = 10,
	GrdUP = 11,
	SpdUP = 12,
	CriUP = 13,
	AllUP = 14,
	AtkDown = 15,
	GrdDown = 16,
	SpdDown = 17,
	CriDown = 18,
	AllDown = 19,
	Shield = 20,
	FixState = 21,
	Counter = 22,
	Dodge = 23,
	ComboHit = 24,
	ContinuumAttack = 25,
	ExpUP = 26,
	GoldUP = 27,
	CreateHitEffect = 28,
	ChangeSkill = 29,
	Max = 30,
}

public enum eSkillEffectOpt
{
	/// <summary>
	/// Option members are grouped by effect and reuse values. AttackDmg, HPDirect, ExecProbability,
	/// StateDirect, DodgeRate, ShieldAlleviationRate and ChangeSkillRate are all 0, and DmgAtkRate
	/// equals DotAndRegenerateProbability (4), so a switch cannot list two of them as separate
	/// cases.
	/// </summary>
	AttackDmg = 0,
	AttackDmgRate = 1,
	HPDirect = 0,
	HPRate = 1,
	DmgAtkRate = 4,
	DotAndRegenerateInterval = 2,
	DotAndRegenerateNums = 3,
	DotAndRegenerateProbability = 4,
	ExecProbability = 0,
	StateDirect = 0,
	StateRate = 1,
	ComboNum = 2,
	ComboDmgUPRate = 3,
	DodgeRate = 0,
	DodgeNum = 1,
	DodgeType = 2,
	CounterNum = 2,
	CounterType = 3,
	ShieldAlleviationRate = 0,
	ShieldNum = 1,
	ShieldType = 2,
	HoldType = 1,
	ChangeSkillRate = 0,
	ChangeSkillID = 1,
}

public enum eSkillEffectTarget
{
	Self = 0,
	Enemy = 1,
	All = 2,
}

public enum eSkillFlag
{
	Missile = 0,
	Penetration = 1,
	IgnoreGlobalCooltime = 2,
	Interrupt = 3,
	Immediate = 4,
}

public enum eSkillHoldType
{
	Sub = 0,
	Spl = 1,
	All = 2,
}

public enum eSkillSlotID
{
	SkillSlotID1 = 0,
	SkillSlotID2 = 1,
	SkillSlotID3 = 2,
	/// <summary>
	/// SkillNum (3) is the slot count, one past the last slot index.
	/// </summary>
	SkillNum = 3,
}

/// <summary>
/// The sides of a battle; End is their count.
/// </summary>
public enum eActiveType
{
	Player = 0,
	Enemy = 1,
	End = 2,
}
