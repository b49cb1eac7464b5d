/*
 * Serializable master entry for one music track; fileName goes unchanged to the streamed load.
 */
using UnityEngine;

[System.Serializable]
public class SoundBGMMasterInfo
{
	public int			soundID;
	public string		soundName;
	public string		fileName;
}
