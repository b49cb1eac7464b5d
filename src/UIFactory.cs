using UnityEngine;


// 使用方法
// UIFactory.Instance().UIイベント生成メソッド()
//

public class UIFactory : MonoBehaviour
{
    private static UIFactory instance = null;

    /// <summary>
    /// Creates a UIFactory object if none exists. A component made this way has every serialized
    /// list and the window prefab unassigned.
    /// </summary>
    public static UIFactory Instance()
    {
        if ( instance == null ){
            GameObject gameObject = new GameObject("UIFactory");
            instance = gameObject.AddComponent<UIFactory>();
        }
        return instance;
    }

    /// <summary>
    /// The first instance is kept across scenes, and later ones destroy their own object.
    /// </summary>
    void Awake()
    {
        if (instance == null) {

            // 最初に生成された UIFactory にアタッチされているインスタンスを静的メンバ変数に格納する
            instance = this;
            
            // 今回の場合は Single Session のサンプルなので DontDestroyOnLoad は不要だが、状況によって使い分ける
            // Scene を遷移しても破棄せず、またインスタンスを持ち続けたい場合は使用すればよい
            DontDestroyOnLoad(this.transform.gameObject);
        } 
        else if (instance != this) {
            // UIFactory を載せたゲームオブジェクトを Destroy() する
            Destroy(this.gameObject);
        }
    }




    /**
     * Monster Rarity アイコン画像 取得
     * @param int rarity モンスター Rarity [empty,D,C,B,A,S,SS,SSS]
     * @return Sprite  モンスタータイプアイコンのSprite クラス
     */
    [SerializeField]
    private Sprite[] monsterRarityIconList;
    /// <summary>
    /// The rarity is used directly as an index, so the array order must match the rarity values. An
    /// out-of-range value throws IndexOutOfRangeException.
    /// </summary>
    public Sprite GetMonsterRarityIcon(int rarity) {
        return monsterRarityIconList[rarity];
    }





    /**
     * Monster Type アイコン画像 取得
     * @param int type モンスター Type [ false, ゴーレム,ガーゴイル,アーマー,デーモン,スライム, ドラゴン ]
     * @return Sprite  MIのモンスタータイプアイコンのSprite クラスを返却 
     */
    [SerializeField]
    private Sprite[] monsterTypeIconList;   
    /// <summary>
    /// The array order must match the type values, and an out-of-range value throws.
    /// </summary>
    public Sprite GetMonsterTypeIcon(int type) {
        return monsterTypeIconList[type];
    }





    /**
     * Monster 背景画像アイコン画像 取得
     * @param int bg_type モンスター Type [ 赤 / 青 ]
     * @return Sprite 背景色画像アイコンのSprite クラスを返却
     */
    [SerializeField]
    private Sprite[] monsterBGIconList;
    /// <summary>
    /// The array order must match bg_type, and an out-of-range value throws.
    /// </summary>
    public Sprite GetMonsterBGIcon (int bg_type)
    {
        return monsterBGIconList[bg_type];
    }





    /**
     * Monster Skill Type アイコン 取得
     * @param int skill_type モンスタースキルアイコンの指定 [リジェネ・ガード・タフネス・混乱・沈黙・睡眠・スタン]
     * @return Sprite MI [スキル画像]の用意されているステータス異常を画像の物として返却
     */
    [SerializeField]
    private Sprite[] monsterSkillIconList;
    /// <summary>
    /// The array order must match skill_type, and an out-of-range value throws.
    /// </summary>
    public Sprite GetMonsterSkillIcon(int skill_type) {
        return monsterSkillIconList[skill_type];
    }



    [SerializeField]
    private GameObject commonMessageWindow;
    /// <summary>
    /// Each call makes a new, unparented window. The caller sets its parent and closes it.
    /// </summary>
    public UICommonMessageWindow MakeCommonMessageWindow() {
        return Instantiate(commonMessageWindow).GetComponent<UICommonMessageWindow>();
    }

    /// <summary>
    /// ショップアイコン表示
    /// </summary>
    /// <param name="icon_type">The icon type.</param>
    [SerializeField]
    private Sprite[] shopIconList;
    /// <summary>
    /// icon_type indexes the array directly, and an out-of-range value throws.
    /// </summary>
    public Sprite GetShopIcon(int icon_type)
    {
        return shopIconList[icon_type];
    }

    /// <summary>
    /// エフェカシーアイコン表示
    /// </summary>
    /// <returns>The effecacy icon.</returns>
    /// <param name="icon_type">Icon type.</param>
    [SerializeField]
    private Sprite[] EffecacyIconList;
    /// <summary>
    /// icon_type indexes the array directly, and an out-of-range value throws.
    /// </summary>
    public Sprite GetEffecacyIcon(int icon_type)
    {
        return EffecacyIconList[icon_type];
    }
}
