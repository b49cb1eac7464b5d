/*
 * Pairs a skill's icon image with the text that shows its level.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class MonsterSkillIconView
{
	public Image IconImg;
	public Text IconText;
}
