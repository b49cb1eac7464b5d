/*
 * Holds references to the parts of one monster plate, which MonsterPlateController fills in.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonsterPlateView : MonoBehaviour
{
	public Text nameText;			
	public Text atkText;			
	public MonsterSkillIconView [] skillIcon;
	public Button descriptionBtn;	
	public Button decideBtn;
	public Text descriptionText;
	public Text decideText;

	public Transform thumbnailRoot;
}
