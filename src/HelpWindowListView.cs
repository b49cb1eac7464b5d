/*
 * Collects the Text components of a help window's list view under one MonoBehaviour. It declares
 * no methods and holds no state beyond these references. Most entries come in pairs: a *NameText
 * field holds a section or item title and the field after it holds that item's body. They are
 * grouped by topic: coins, level-up and wave bonuses, prizes, sets, skills, rankings and the
 * jackpot. As public fields on a MonoBehaviour, Unity serializes them, so they can be wired up in
 * the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Renaming any of these public fields drops the value Unity serialized under the old name, so
/// references set in a scene or prefab would then need to be reassigned.
/// </summary>
public class HelpWindowListView : MonoBehaviour
{
    /// <summary>
    /// Heading for the whole coin section. Unlike the coin-type pairs below it, it has no matching
    /// body field.
    /// </summary>
    public Text helpCoinNameText;                       // コイン(タイトル)

    public Text helpNormalCoinNameText;                 // 基本コイン(タイトル)
    public Text helpNormalCoinText;                     // 基本コイン
    public Text helpMonsterCoinNameText;                // モンスターコイン(タイトル)
    public Text helpMonsterCoinText;                    // モンスターコイン
    public Text helpBonusCoinNameText;                  // ボーナスコイン(タイトル)
    public Text helpBonusCoinText;                      // ボーナスコイン
    public Text helpExpCoinNameText;                    // 経験値コイン(タイトル)
    public Text helpExpCoinText;                        // 経験値コイン
    public Text helpWallCoinNameText;                   // ウォールコイン(タイトル)
    public Text helpWallCoinText;                       // ウォールコイン
    public Text helpLightingCoinNameText;               // ライトニングコイン(タイトル)
    public Text helpLightingCoinText;                   // ライトニングコイン
    public Text helpGiftCoinNameText;                   // ギフトコイン(タイトル)
    public Text helpGiftCoinText;                       // ギフトコイン
    public Text helpGodCoinNameText;                    // ゴッドコイン(タイトル)
    public Text helpGodCoinText;                        // ゴッドコイン
    public Text helpZeusCoinNameText;                   // ゼウスコイン(タイトル)
    public Text helpZeusCoinText;                       // ゼウスコイン

    /// <summary>
    /// Bonus-event pairs, in the same title-then-body layout as the coins.
    /// </summary>
    public Text helpLvupNameText;                       // LVUPボーナス(タイトル)
    public Text helpLvupText;                           // LVUPボーナス
    public Text helpCoinUpNameText;                     // コインアップ(タイトル)
    public Text helpCoinUpText;                         // コインアップ
    public Text helpBigWaveNameText;                    // ビッグウェイブ(タイトル)
    public Text helpBigWaveText;                        // ビッグウェイブ

    /// <summary>
    /// The prize and set sections each have one title and two body fields, so text for these topics
    /// is split across two components.
    /// </summary>
    public Text helpPrizeNameText;                      // 景品(タイトル)
    public Text helpPrizeSummonText;                    // 景品生成方法
    public Text helpPrizeAtkText;                       // 景品生成レベル

    public Text helpSetNameText;                        // セット(タイトル)
    public Text helpSetSlotText;                        // セット方法
    public Text helpSetListText;                        // スロット枠個数

    public Text helpSkillNameText;                      // スキル(タイトル)
    public Text helpSkillText;                          // スキル使用方法

    public Text helpSkillGiftupNameText;                // スキル登場ギフトアップ(タイトル)
    public Text helpSkillGiftupText;                    // スキル登場ギフトアップ
    public Text helpSkillLightingupNameText;            // スキル登場ライトニングアップ(タイトル)
    public Text helpSkillLightingupText;                // スキル登場ライトニングアップ
    public Text helpSkillWallUpNameText;                // スキル登場ウォールアップ(タイトル)
    public Text helpSkillWallUpText;                    // スキル登場ウォールアップ
    public Text helpSkillBonusUpNameText;               // スキル登場ボーナスアップ(タイトル)
    public Text helpSkillBonusUpText;                   // スキル登場ボーナスアップ
    public Text helpSkillZeusUpNameText;                // スキル登場ゼウスアップ(タイトル)
    public Text helpSkillZeusUpText;                    // スキル登場ゼウスアップ
    public Text helpSkillPowerHummerNameText;           // スキル登場パワーハンマーアップ(タイトル)
    public Text helpSkillPowerHummerText;               // スキル登場パワーハンマーアップ
    public Text helpSkillHillNameText;                  // スキル登場コインアップ(タイトル)
    public Text helpSkillHillText;                      // スキル登場コインアップ
    /// <summary>
    /// This field and helpSkillSlotText have no title partner, as do helpRankingNumNumberText,
    /// helpRankingAtkMonsterSlotText and helpJackPodStartText further down.
    /// </summary>
    public Text helpSkillMaxText;                       // 画面上限レベル

    /// <summary>
    /// Carries the same label as helpSetListText but is a separate component, so each can show
    /// different text.
    /// </summary>
    public Text helpSkillSlotText;                      // スロット枠個数
    public Text helpRankingNameText;                    // ランキング(タイトル)
    public Text helpRankingText;                        // ランキングの種類
    public Text helpRankingNumNumberText;               // ランキングの種類数
    public Text helpRankingTotalNameText;               // ランキング総討伐数(タイトル)
    public Text helpRankingTotalText;                   // ランキング総討伐数
    public Text helpRankingAtkMonsterNameText;          // ランキング最大攻撃力のモンスター(タイトル)
    public Text helpRankingAtkMonsterText;              // ランキング最大攻撃力のモンスター
    public Text helpRankingAtkMonsterSlotText;          // 最大枠を持つモンスター数

    /// <summary>
    /// The jackpot section closes the list with a title, a description and a separate field for the
    /// fall-count start.
    /// </summary>
    public Text helpJackPodNameText;                    // ジャックポット(タイトル)
    public Text helpJackPodText;                        // ジャックポット説明
    public Text helpJackPodStartText;                   // ジャックポット落下カウント開始
}
