/// <summary>
/// Declares monster codes: a no-argument callback delegate, step states, buddy animations, base
/// types and their groups, races, monster type identifiers, head-rotation axes and the attack
/// motion number.
/// </summary>
public delegate void CallbackAnimCharacterCreate();

public enum EMonsterStepState
{
	Wait = 0,
	Atk00 = 1,
	Atk01 = 2,
	Atk02 = 3,
	Atk03 = 4,
	Atk04 = 5,
	Atk05 = 6,
	Atk06 = 7,
	Atk07 = 8,
	Atk08 = 9,
	WeakAtk = 10,
	Dmg = 11,
	WeakDmg = 12,
	Dead1 = 13,
	Dead2 = 14,
	Max = 15,
	/// <summary>
	/// These names reuse the values 1 to 9 of Atk00 to Atk08, so DirectAtk equals Atk00 and
	/// ShieldAtk equals Atk08. ToString on such a value may return either name.
	/// </summary>
	DirectAtk = 1,
	BulletAtk = 2,
	BreathAtk = 3,
	SplDirectAtk = 4,
	ThunderAtk_EffYPrefToEnemy = 5,
	ThunderAtk_ToEnemy = 6,
	ThunderAtk_EffYPrefToSelf = 7,
	ThunderAtk_ToSelf = 8,
	ShieldAtk = 9,
	/// <summary>
	/// Atk_Head (1) and Atk_End (9) equal the first and last attack step values, so a range test
	/// between them covers Atk00 to Atk08.
	/// </summary>
	Atk_Head = 1,
	Atk_End = 9,
}

public enum EStepOTFlag
{
	Atk = 0,
	SubAtk = 1,
}

internal enum eBuddyCharaAnim
{
	Wait = 0,
	AdventureWait = 1,
	BuddyWait_0 = 2,
	BuddyWait_1 = 3,
	BadWait = 4,
	Run = 5,
	LeftTurn = 6,
	RightTurn = 7,
	Walk = 8,
	Atk_0 = 9,
	Atk_1 = 10,
	Atk_2 = 11,
	Dmg = 12,
	Dead = 13,
	Break = 14,
	Appear = 15,
	Avoid = 16,
	DeadGnd = 17,
	Dig = 18,
	Max = 19,
}

public enum eMonsterBaseType
{
	WV = 0,
	WO = 1,
	HR = 2,
	BD = 3,
	BF = 4,
	DR = 5,
	/// <summary>
	/// Each boss type is its normal type plus 6, so WV (0) pairs with BOSS_WV (6).
	/// </summary>
	BOSS_WV = 6,
	BOSS_WO = 7,
	BOSS_HR = 8,
	BOSS_BD = 9,
	BOSS_BF = 10,
	BOSS_DR = 11,
	Max = 12,
	/// <summary>
	/// NormalMax equals BOSS_WV, so values below it are the six normal types, while Max (12) counts
	/// all of them.
	/// </summary>
	NormalMax = 6,
}

public enum eMonsterBaseTypeGroup
{
	LikeMeet = 0,
	LikeVegetable = 1,
	LikeFruit = 2,
	Max = 3,
}

public enum eMonsterDataFlag
{
	UnLot = 0,
}

public enum eMonsterRaceType
{
	Dragon = 0,
	Wolf = 1,
	Horse = 2,
	Bird = 3,
	Cow = 4,
	Snake = 5,
	Max = 6,
}

public enum eMonsterType
{
	/// <summary>
	/// Each later member takes the previous value plus one, so WO05 is 2 and WO07 is 3. List order,
	/// not the number in the name, sets each value, and inserting a member shifts every member
	/// after it up to WO_BOSS_000.
	/// </summary>
	WO00 = 1,
	WO05,
	WO07,
	WO06,
	WO03,
	WO16,
	WO04,
	WO08,
	WO02,
	WO12,
	WO13,
	WO14,
	WO15,
	WO01,
	WO09,
	WO10,
	WO11,
	WO28,
	WO27,
	WO17,
	WO18,
	WO19,
	WO20,
	WO21,
	WO26,
	WO22,
	WO25,
	WO29,
	WO30,
	WO23,
	BF01,
	BF14,
	BF03,
	BF13,
	BF20,
	BF07,
	BF12,
	BF15,
	BF21,
	BF16,
	BF06,
	BF09,
	BF22,
	BF05,
	BF17,
	BF02,
	BF23,
	BF24,
	BF08,
	BF18,
	BF19,
	BF04,
	BF10,
	BF11,
	HR01,
	HR07,
	HR08,
	HR09,
	HR10,
	HR02,
	HR11,
	HR12,
	HR13,
	HR14,
	HR05,
	HR15,
	HR16,
	HR17,
	HR18,
	HR03,
	HR04,
	HR26,
	HR06,
	HR19,
	HR20,
	HR21,
	HR24,
	HR27,
	HR29,
	HR23,
	HR28,
	HR22,
	HR25,
	DR04,
	DR14,
	DR15,
	DR24,
	DR09,
	DR16,
	DR07,
	DR17,
	DR18,
	DR01,
	DR12,
	DR13,
	DR06,
	DR23,
	DR02,
	DR19,
	DR05,
	DR20,
	DR03,
	DR10,
	DR11,
	DR08,
	DR22,
	BD00,
	BD11,
	BD12,
	BD13,
	BD14,
	BD15,
	BD22,
	BD23,
	BD18,
	BD19,
	BD20,
	BD21,
	BD01,
	BD04,
	BD07,
	BD24,
	BD02,
	BD10,
	BD08,
	BD09,
	BD03,
	BD05,
	BD06,
	BD16,
	BD17,
	WV02,
	WV09,
	WV10,
	WV00,
	WV07,
	WV18,
	WV08,
	WV03,
	WV11,
	WV12,
	WV05,
	WV04,
	WV06,
	WV19,
	WV13,
	WV15,
	WV14,
	WV17,
	WV16,
	WO_BOSS_000 = 100000,
	BIGBOSS_100001 = 100001,
	BIGBOSS_100002 = 100002,
	BIGBOSS_100003 = 100003,
	BIGBOSS_100004 = 100004,
	BIGBOSS_100011 = 100011,
	BIGBOSS_100012 = 100012,
	BIGBOSS_100013 = 100013,
	BIGBOSS_100014 = 100014,
}

/// <summary>
/// The axis HeadRotExec turns the head bones on.
/// </summary>
public enum eHeadRotType
{
	RotX = 0,
	RotMinusY = 1,
	RotMinusZ = 2,
}

/// <summary>
/// Motion numbers of AnimCharacter.ChangeMotion; attacks are 4 with the skill's motion as sub
/// number, as StepAction plays them.
/// </summary>
public enum AnimationType
{
	Attack = 4,
}
