/*
 * Holds references to the images, button, texts and attack-info root of one thumbnail, filled in
 * by MonsterThumbnailController.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonsterThumbnailView : MonoBehaviour
{
	public Image bgImage;							
	public Image monsterImage;						
	public Button selectButton;						
	public Image rareImage;							
	public Image monsterTypeImage;					
	public Image upImage;							
	public Image downImage;							
	public Transform atkInfoRoot;					
	public Text atkText;							
	public Text levelText;							
}
