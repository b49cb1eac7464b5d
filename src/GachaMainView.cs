/*
 * Holds the summon menu's buttons and coin text, assigned through serialized fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaMainView : MonoBehaviour {

	public Button backBtn;
	public Button coinPlusBtn;
	public Text coinText;
	public Button coinGachaBtn;
	public Button realMoneyGachaBtn;
	public Button listBtn;
	public Button ruleBtn;
}
