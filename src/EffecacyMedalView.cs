/*
 * Holds the icon, gauge and text references that EffecacyMedalController fills in.
 */
using UnityEngine;
using UnityEngine.UI;


public class EffecacyMedalView : MonoBehaviour {

	public Image iconImg;
	public Image gaugeImg;
	public Text  timeText;

}
