/*
 * A lazily built singleton holds the BGM and SE master lists, parsed by JsonUtility from the
 * SoundMaster text resource. Each lookup scans one list in order and returns the first entry whose
 * soundID or soundName matches, or null.
 */
using UnityEngine;
using System.Collections.Generic;

//-----------------------------------------
// サウンドマスタ管理
//   Resources/SoundMaster（JSON）を最初の Instance() で読み込み、
//   soundID またはキー（soundName）でマスタを引く
//-----------------------------------------
public class SoundDataManager
{
	//-------------------
	// インナークラス
	//-------------------
	[System.Serializable]
	private class SoundMaster{
		/// <summary>
		/// Field names must match the JSON keys bgm and se for JsonUtility to fill them.
		/// </summary>
		public List<SoundBGMMasterInfo> bgm;
		public List<SoundSEMasterInfo> se;
	}

	/** インスタンス */
	private static SoundDataManager s_Instance = null;

	// マスタ一覧
	private List<SoundBGMMasterInfo> m_BGMList;
	private List<SoundSEMasterInfo> m_SEList;

	public static SoundDataManager Instance()
	{
		if( s_Instance == null ){
			s_Instance = new SoundDataManager();
		}
		return s_Instance;
	}

	private SoundDataManager()
	{
		// マスタ読み込み
		TextAsset textAsset = Resources.Load<TextAsset>("SoundMaster");
		// If the resource is missing, textAsset is null and the text access throws. s_Instance
		// then stays null, so the next Instance() tries again.
		SoundMaster master = JsonUtility.FromJson<SoundMaster>(textAsset.text);
		m_BGMList = master.bgm;
		m_SEList = master.se;
	}

	// BGMマスタの取得（無ければ null）
	public SoundBGMMasterInfo GetSoundBGMMasterInfo( int id )
	{
		// Duplicate IDs or names resolve to the entry that comes first in the JSON.
		return m_BGMList.Find( x => x.soundID == id );
	}
	public SoundBGMMasterInfo GetSoundBGMMasterInfo( string key )
	{
		return m_BGMList.Find( x => x.soundName == key );
	}

	// SEマスタの取得（無ければ null）
	public SoundSEMasterInfo GetSoundSEMasterInfo( int id )
	{
		return m_SEList.Find( x => x.soundID == id );
	}
	public SoundSEMasterInfo GetSoundSEMasterInfo( string key )
	{
		return m_SEList.Find( x => x.soundName == key );
	}
}
