/*
 * Serializable master entry for one sound effect; SEManager loads fileName plus .asb.
 */
using UnityEngine;

[System.Serializable]
public class SoundSEMasterInfo
{
	public int			soundID;
	public string		soundName;
	public string		fileName;
}
