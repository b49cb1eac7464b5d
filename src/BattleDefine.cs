/// <summary>
/// Defines battle data types and codes: a damage result with its amount and its critical and
/// damage-over-time flags, a unit's status values, and enums naming camera shots, effects, sounds,
/// counter kinds, hit regions, hit-check modes and state timers.
/// </summary>
public struct SDmgData
{
	public int DmgCond;
	public CryptInt Dmg;
	public bool Critical;
	public bool DmgOfTime;
}

public struct SStatusData
{
	public int LV;
	public int HP;
	public float Critical;
	public float Speed;
	public float AtkBase;
	public float WeakAtkBase;
	public float GuardBase;
	/// <summary>
	/// An array in a struct is a reference, so copying an SStatusData copies only the reference and
	/// both copies share one array.
	/// </summary>
	public float[] RegioDmgADJ;
}

public enum eBattleCamraType
{
	Normal = 0,
	Atk_00 = 1,
	Atk_01 = 2,
	Atk_02 = 3,
	WeakAtk = 4,
	MonsterIn = 5,
}

public enum eBattleEffect
{
	/// <summary>
	/// No member has an explicit value, so each is its position from Hit = 0 (Fireball_M is 5) and
	/// Max, the last, is the count, 68. Inserting a member shifts every later value.
	/// </summary>
	Hit,
	Fire,
	Fireball,
	Ground_00,
	Ground_01,
	Fireball_M,
	Fireball_L,
	Iceball_S,
	Iceball_M,
	Iceball_L,
	Thanderball_S,
	Thanderball_M,
	Thanderball_L,
	Poisonball_S,
	Poisonball_M,
	Poisonball_L,
	Darkball_S,
	Darkball_M,
	Darkball_L,
	Firebless_S,
	Firebless_M,
	Firebless_L,
	Icebless_S,
	Icebless_M,
	Icebless_L,
	Poisonbless_S,
	Poisonbless_M,
	Poisonbless_L,
	Darkbless_S,
	Darkbless_M,
	Darkbless_L,
	Tunohit,
	Tumehit,
	Kibahit,
	Firehit,
	Icehit,
	Thanderhit,
	Poisonhit,
	Darkhit,
	Tossinhit,
	Criticalhit,
	Aura_r,
	Aura_y,
	Aura_b,
	Shield,
	Kurayami,
	Syukuhuku,
	Sibire,
	Doku,
	Fuuin,
	Thander,
	Nekohit,
	Fireball_LL,
	Iceball_LL,
	Thanderball_LL,
	Poisonball_LL,
	Darkball_LL,
	Voice,
	Meteo,
	Meteohit,
	Hubuki,
	Firewave,
	Rain,
	Poisonrain,
	Heal,
	Bloody,
	Bloodyhit,
	ThunderMawari,
	Max
}

public enum eBattleSE
{
	BtnPush = 0,
	PlayerAtk = 1,
	PlayerCrit = 2,
	PlayerDmg = 3,
	BtnPushSubserve = 4,
	BtnPushSpl = 5,
	HitDark = 6,
	HitFire = 7,
	HitIce = 8,
	HitKiba = 9,
	HitPoison = 10,
	HitThunder = 11,
	HitTossin = 12,
	HitTume = 13,
	HitTuno = 14,
	SkillDarkBreath = 15,
	SkillFireBallBig = 16,
	SkillFireBallSmall = 17,
	SkillFireBallBreath = 18,
	SkillHolyArrow = 19,
	SkillIceBall = 20,
	SkillIceBreath = 21,
	SkillLightning = 22,
	SkillPoisonBall = 23,
	SkillPoisonBreath = 24,
	SkillShield = 25,
	SkillSonicBoom = 26,
	SkillThunderBall = 27,
	WinAnim = 28,
	/// <summary>
	/// None is -1, below the 0 to 28 range the other members use, so it equals no other member.
	/// </summary>
	None = -1,
}

public enum eCounterType
{
	Direct = 0,
	Missile = 1,
	All = 2,
}

public enum eDmgRegio
{
	Front = 0,
	Left = 1,
	Back = 2,
	Right = 3,
	Max = 4,
}

public enum eHitCheckType
{
	AllTime = 0,
	RotRange = 1,
}

/// <summary>
/// Values differ from the same-named eSkillEffect members (AtkUP is 6 here and 10 there), so a
/// plain cast between the two enums gives a different kind.
/// </summary>
public enum eStateTimerType
{
	Paralysis = 0,
	Blindness = 1,
	HoldSubSkill = 2,
	HoldSplSkill = 3,
	DmgOfTime = 4,
	Regenerate = 5,
	AtkUP = 6,
	GrdUP = 7,
	SpdUP = 8,
	CriUP = 9,
	AtkDown = 10,
	GrdDown = 11,
	SpdDown = 12,
	CriDown = 13,
	FixState = 14,
	Counter = 15,
	Shield = 16,
	Dodge = 17,
	ComboHit = 18,
	Max = 19,
}
