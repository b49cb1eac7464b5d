/// <summary>
/// サウンドをまとめておいておくクラス
/// コードがわかりやすくするためだけのもの
/// </summary>
public class AllBGM
{
	/// <summary>
	/// Each value spells out its constant's name exactly, and because these are const fields the
	/// literal is compiled into every place that uses it.
	/// </summary>
	public const string MainBGM			= "MainBGM";
	public const string FeverBGM			= "FeverBGM";
	public const string TitleBGM			= "TitleBGM";
	public const string SummonBGM			= "SummonBGM";
}

/// <summary>
/// AllSE holds sound-effect keys; ShopListPlateController passes AllSE.REGISTER to
/// SoundManager.PlaySE, so these strings are what that call receives, and changing a value changes
/// what every caller sends.
/// </summary>
public class AllSE
{       
	/// <summary>
	/// BUTTON_MAIN and BUTTON_TAB are two separate keys, so a caller picks between them by name;
	/// neither is derived from the other.
	/// </summary>
	public const string BUTTON_MAIN				="BUTTON_MAIN";
	public const string BUTTON_TAB					="BUTTON_TAB";
	/// <summary>
	/// The TUNAMI keys are one ALL entry plus numbered 1 and 2 entries; a new numbered variant
	/// would follow the same pattern.
	/// </summary>
	public const string TUNAMI_ALL					="TUNAMI_ALL";
	public const string TUNAMI_1					="TUNAMI_1";
	public const string TUNAMI_2					="TUNAMI_2";
	public const string PRIZE_GET					="PRIZE_GET";
	public const string PRIZE_DAMAGE				="PRIZE_DAMAGE";
	public const string PRIZE_BONUS				="PRIZE_BONUS";
	public const string PRIZE_HIT_A				="PRIZE_HIT_A";
	public const string PRIZE_HIT_B				="PRIZE_HIT_B";
	public const string RAPIDFIRE					="RAPIDFIRE";
	public const string ORB_GET					="ORB_GET";
	public const string MEDAL_GET					="MEDAL_GET";
	public const string MEDAL_KNIGHT				="MEDAL_KNIGHT";
	public const string MEDAL_BISHOP				="MEDAL_BISHOP";
	public const string MEDAL_BRAVE				="MEDAL_BRAVE";
	public const string MEDAL_EXP					="MEDAL_EXP";
	public const string MEDAL_BONUS				="MEDAL_BONUS";
	public const string MEDAL_BONUS2				="MEDAL_BONUS2";
	public const string SHOT						="SHOT";
	public const string MEDAL_OUT					="MEDAL_OUT";
	public const string LEVEL_UP					="LEVEL_UP";
	public const string LIGHTNING					="LIGHTNING";
	public const string GIFT						="GIFT";
	public const string ATTACK						="ATTACK";
	/// <summary>
	/// BUDDY keys fall into three runs: the effect keys starting here, the BUDDY_HIT_ keys, and the
	/// BUDDY_START_ keys with two-letter suffixes.
	/// </summary>
	public const string BUDDY_DARK_BREATH			="BUDDY_DARK_BREATH";
	public const string BUDDY_FIRE_BALL_BIG		="BUDDY_FIRE_BALL_BIG";
	public const string BUDDY_FIRE_BALL_SMALL		="BUDDY_FIRE_BALL_SMALL";
	public const string BUDDY_FIRE_BREATH			="BUDDY_FIRE_BREATH";
	public const string BUDDY_HOLY_ARROW			="BUDDY_HOLY_ARROW";
	public const string BUDDY_ICE_BALL				="BUDDY_ICE_BALL";
	public const string BUDDY_ICE_BREATH			="BUDDY_ICE_BREATH";
	public const string BUDDY_LIGHTNING			="BUDDY_LIGHTNING";
	public const string BUDDY_POISON_BALL			="BUDDY_POISON_BALL";
	public const string BUDDY_POISON_BREATH		="BUDDY_POISON_BREATH";
	public const string BUDDY_RECOVERY				="BUDDY_RECOVERY";
	public const string BUDDY_SHIELD				="BUDDY_SHIELD";
	public const string BUDDY_SONIC_BOOM			="BUDDY_SONIC_BOOM";
	public const string BUDDY_THUNDER_BALL			="BUDDY_THUNDER_BALL";
	public const string BUDDY_HIT_DARK				="BUDDY_HIT_DARK";
	public const string BUDDY_HIT_FIRE				="BUDDY_HIT_FIRE";
	public const string BUDDY_HIT_ICE				="BUDDY_HIT_ICE";
	public const string BUDDY_HIT_KIBA				="BUDDY_HIT_KIBA";
	public const string BUDDY_HIT_POISON			="BUDDY_HIT_POISON";
	public const string BUDDY_HIT_THUNDER			="BUDDY_HIT_THUNDER";
	public const string BUDDY_HIT_TOSSHIN			="BUDDY_HIT_TOSSHIN";
	public const string BUDDY_HIT_TUME				="BUDDY_HIT_TUME";
	public const string BUDDY_HIT_TUNO				="BUDDY_HIT_TUNO";
	public const string BUDDY_START_WV				="BUDDY_START_WV";
	public const string BUDDY_START_WO				="BUDDY_START_WO";
	public const string BUDDY_START_HR				="BUDDY_START_HR";
	public const string BUDDY_START_BD				="BUDDY_START_BD";
	public const string BUDDY_START_BF				="BUDDY_START_BF";
	public const string BUDDY_START_DR				="BUDDY_START_DR";
	public const string SUMMON_SE					="SUMMON_SE";
	public const string JINGLE_MONSTER_LVUP		="JINGLE_MONSTER_LVUP";
	public const string JINGLE_MONSTER_GET			="JINGLE_MONSTER_GET";
	public const string JINGLE_RANKING_RESULT		="JINGLE_RANKING_RESULT";
	public const string TITLE_START_BUTTON			="TITLE_START_BUTTON";
	public const string KAZAN_UP					="KAZAN_UP";
	public const string KAZAN_DOWN					="KAZAN_DOWN";
	public const string COIN_LOSE					="COIN_LOSE";
	public const string MALESTROM_BUTTON			="MALESTROM_BUTTON";
	public const string MONSTER_MEMBER				="MONSTER_MEMBER";
	public const string MONSTER_SELECT				="MONSTER_SELECT";
	public const string REGISTER					="REGISTER";
	/// <summary>
	/// CUTIN_, DEATH_ and APPEAR_ each cover the same six suffixes (BIRD, COW, DOG, HORSE,
	/// SKYDRAGON, SNAKEDRAGON), so a key added to one run normally needs partners in the other two
	/// to keep the sets parallel.
	/// </summary>
	public const string CUTIN_BIRD					="CUTIN_BIRD";
	public const string CUTIN_COW					="CUTIN_COW";
	public const string CUTIN_DOG					="CUTIN_DOG";
	public const string CUTIN_HORSE				="CUTIN_HORSE";
	public const string CUTIN_SKYDRAGON			="CUTIN_SKYDRAGON";
	public const string CUTIN_SNAKEDRAGON			="CUTIN_SNAKEDRAGON";
	public const string DEATH_BIRD					="DEATH_BIRD";
	public const string DEATH_COW					="DEATH_COW";
	public const string DEATH_DOG					="DEATH_DOG";
	public const string DEATH_HORSE				="DEATH_HORSE";
	public const string DEATH_SKYDRAGON			="DEATH_SKYDRAGON";
	public const string DEATH_SNAKEDRAGON			="DEATH_SNAKEDRAGON";
	public const string APPEAR_BIRD				="APPEAR_BIRD";
	public const string APPEAR_COW					="APPEAR_COW";
	public const string APPEAR_DOG					="APPEAR_DOG";
	public const string APPEAR_HORSE				="APPEAR_HORSE";
	public const string APPEAR_SKYDRAGON			="APPEAR_SKYDRAGON";
	public const string APPEAR_SNAKEDRAGON			="APPEAR_SNAKEDRAGON";
	/// <summary>
	/// The COIN_ keys here run alphabetically from GIFT to ZEUS, while COIN_LOSE and the COIN_GET_
	/// pair sit elsewhere in the class, so search by prefix rather than by position.
	/// </summary>
	public const string COIN_GIFT					="COIN_GIFT";
	public const string COIN_GOD					="COIN_GOD";
	public const string COIN_LIGHTNING				="COIN_LIGHTNING";
	public const string COIN_MAGMA					="COIN_MAGMA";
	public const string COIN_MONSTER				="COIN_MONSTER";
	public const string COIN_ZEUS					="COIN_ZEUS";
	public const string SYSTEM_SORT				="SYSTEM_SORT";
	/// <summary>
	/// Callers should reference these constants rather than retype the text, since any difference
	/// in spelling or case yields a different string.
	/// </summary>
	public const string COIN_GET_NOMAL				="COIN_GET_NOMAL";
	public const string COIN_GET_SPECIAL			="COIN_GET_SPECIAL";
}
