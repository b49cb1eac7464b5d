/*
 * Plain data classes for monster tables. MonsterBaseData holds placement, collision and shadow
 * sizes, and MonsterBaseState holds base battle stats. MonsterData is one table row. It adds
 * derived properties: Name picks a language, IsBoss and BaseTypeGroup classify rarity and base
 * type, and the named passive properties return Passive1 to Passive7.
 */
using UnityEngine;

// --------------------------------------------------------------- //
// モンスター基礎データ
// --------------------------------------------------------------- //
public class MonsterBaseData
{
    public float BaseY;         // プレイヤーをこの座標以下に行かせない用
    public float PlayerRadius;  // プレイヤーの半径
    public float CameraRadius;  // カメラ衝突判定用
    public float ShadowScale;   // モンスターの影の大きさ

    public float EnemyBaseY;         // プレイヤーをこの座標以下に行かせない用
    public float EnemyScale;         // 敵モンスターのスケール
    public float EnemyShadowScale;   // モンスターの影の大きさ
}

// --------------------------------------------------------------- //
// モンスターの基礎ステータスデータ
// --------------------------------------------------------------- //
public class MonsterBaseState
{
    public int Level;		        // レベル　
    public int HP;              	// 体力
    public float Critical;      	// クリティカル率

    public float Speed;         	// プレイヤー進行速度　！！未使用！！
    public float AtkBase;           // 攻撃力の基礎値
    public float WeakAtkBase;       // 弱点を攻撃した時の攻撃力の基礎値
    public float GrdBase;           // 防御力の基礎値
}

// --------------------------------------------------------------- //
// モンスターデータ
// --------------------------------------------------------------- //
public class MonsterData{
    // モンスター基礎データ
    public int ID;              // 基礎情報ID

    public string Label;        // ラベル
    public string JpName;       // 日本語名
    public string EngName;      // 英名

    /// <summary>
    /// Also indexes the 12-entry type tables in Monster. GetHead, BaseTypeGroup and the list filter
    /// all match on this value.
    /// </summary>
    public int BaseType;        // 種別（サーバー側では未使用）
    /// <summary>
    /// Monster.GetAssetPath uses this as the two-digit model number, or as an index into
    /// PrefabName.
    /// </summary>
    public int ModelNo;         // モデル種別（アセットバンドル名）

	public int MonsterNo;	    // 図鑑番号
	/// <summary>
	/// Compared against the rarity constants below; a value of 5 or more counts as a boss.
	/// </summary>
	public int Rarity;	        // 登場レアリティ

    public int ModelType;		// Assets/Resources/Character/Monster/Data/MonsterModel.proto の型になっている
	public int Arubino;	        // モンスターのアルビノ体フラグ0:普通1:アルビノ
	public int TyusenDis;      	// ドラコレベルアップに必要なタヌキ数（未使用）
	public long TyusenStart;   	// 有効開始日時
	public long TyusenEnd;     	// 有効最終日時

    // Lvupによって変化する可能性のあるステータス
    public int AtkBase;			// LV1時点の攻撃力
    public int WeakAtkBase;		// LV1時点の弱属性攻撃力
    public int DefBase;         // LV1時点の防御力
    public int CrtBase;         // LV1時点のクリティカル率であるが未使用
    public int SpdBase;			// LV1時点の速度であるが未使用

    public int MaxAtkBase;     	// 最大値の攻撃力
    public int MaxWeakAtkBase; 	// 最大値の弱属性攻撃力
    public int MaxDefBase;   	// 最大値の防御力
    public int MaxCrtBase;		// 最大値のクリティカル率であるが未使用
    public int MaxSpdBase;     	// 最大値の速度であるが未使用

    public int WeakAtkGuage;	// 弱属性タップの中央値
    public int LV;				// 初期値
    public int MaxLV;			// レベル限界値

    public int UpgrowthType;	// レベルアップで数値変化純度カーブ 「UpgrowthCurveの種類」

    public int AtkID;			// InGameItem_MstのID
    public int AtkSkill;		// 攻撃スキルのskill_numverで指定 「skilldata」
    public int SubSkill;		// サブスキルのskill_numverで指定 「skilldata」
    public int SplSkill;		// 特殊能力のskill_numverで指定  「skilldata」
    public int Passive1;		// パッシブリングのItemMstのID
    public int Passive2;		// パッシブリングのItemMstのID
    public int Passive3;		// パッシブリングのItemMstのID
    public int Passive4;		// パッシブリングのItemMstのID
    public int Passive5;		// パッシブリングのItemMstのID
    public int Passive6;		// パッシブリングのItemMstのID
    public int Passive7;		// パッシブリングのItemMstのID
    public int ADVPassiveSkill1; 	// ADVパッシブスキルのskill_numverで指定 「skilldata」
    public int ADVPassiveSkill2;	// ADVパッシブスキルのskill_numverで指定 「skilldata」
    public int ADVPassiveSkill3;	// ADVパッシブスキルのskill_numverで指定 「skilldata」
    public int BtlPassiveSkill1;	// 戦闘パッシブスキルのskill_numverで指定 「skilldata」
    public int BtlPassiveSkill2;	// 戦闘パッシブスキルのskill_numverで指定 「skilldata」
    public int BtlPassiveSkill3;	// 戦闘パッシブスキルのskill_numverで指定 「skilldata」

    public int Price;           // 王冠価格
    public int Omake;           // 1時間に1回生成されるキャラ

    public int MonsterGroup;    // 初期おまけゲット時の引数

    /// <summary>
    /// A Japanese system language returns JpName; every other language returns EngName.
    /// </summary>
    public string Name{
        get{
            switch(Application.systemLanguage){
                case SystemLanguage.Japanese:
                    return JpName;
                default:
                    return EngName;
            }
        }
    }

    #region パラメータ1

    /// <summary>
    /// The named rarities run from 0 to 4. No constant names 5 or above, which IsBoss treats as
    /// boss rarity.
    /// </summary>
    public const int RarityC = 0;
    public const int RarityUC = 1;
    public const int RarityR = 2;
    public const int RaritySR = 3;
    public const int RarityL = 4;

    public bool IsBoss{
        get{
            // Example: Rarity 4 (RarityL) is not a boss, while Rarity 5 is.
            return 5 <= Rarity;
        }
    }

    /// <summary>
    /// Maps BaseType 0 to 11 into groups 0, 1 and 2. Types k and k+6 always share a group; for
    /// example, 1 and 7 both give 2. Any value outside 0 to 11 also gives 2.
    /// </summary>
    public int BaseTypeGroup{
        get{
            switch(BaseType){
                case 1:
                case 3:
                case 7:
                case 9:
                    return 2;
                case 2:
                case 4:
                case 8:
                case 10:
                    return 1;
                case 0:
                case 5:
                case 6:
                case 11:
                    return 0;
            }
            return 2;
        }
    }

    #endregion

    #region パラメータ2

    /// <summary>
    /// Each named property returns one passive slot unchanged, from GiftUp as Passive1 through
    /// CoinRecover as Passive7.
    /// </summary>
    public int GiftUp{
        get{
            return Passive1;
        }
    }

    public int Lightning{
        get{
            return Passive2;
        }
    }

    public int WallUp{
        get{
            return Passive3;
        }
    }

    public int BonusUp{
        get{
            return Passive4;
        }
    }

    public int ZeusUp{
        get{
            return Passive5;
        }
    }

    public int PowerHummer{
        get{
            return Passive6;
        }
    }

    public int CoinRecover{
        get{
            return Passive7;
        }
    }

    #endregion
}
