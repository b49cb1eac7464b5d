/*
 * Keeps one persistent TextManager that loads every UI string from a JSON resource chosen by
 * system language, then serves lookups by string tag or by TextTag position. Japanese selects the
 * JP file and every other language the US file. Later copies destroy themselves in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

//-----------------------------
// テキスト管理クラス
//-----------------------------
public class TextManager : MonoBehaviour
{
	//-------------------
	// インナークラス
	//-------------------
	[System.Serializable]
	private class TextData{
		public string tag;
		public string text;
	}
	[System.Serializable]
	private class TextList{
		public List<TextData> list;
	}


	/** インスタンス */
	private static TextManager m_Instance = null;

	// テキスト一覧
	private List<TextData> m_TextList;


	/** 起動時処理 */
	void Awake()
	{
		if( m_Instance == null ){
			m_Instance = this;
			DontDestroyOnLoad( gameObject );

			// テキスト読み込み
			LoadTextData();

		}
		else{
			Destroy( gameObject );
		}
	}


	/** テキスト読み込み */
	private void LoadTextData()
	{
		string file_path = "Text/" + GetRegion() + "/AllText";
		TextAsset textAsset = LoadTextAssets(file_path);
		
		if( textAsset != null && string.IsNullOrEmpty( textAsset.text ) == false ){
			// m_TextList stays null if the asset is missing or empty, and both GetText overloads
			// assume it was filled.
			m_TextList = JsonUtility.FromJson<TextList>(textAsset.text).list;
		}
		return;
	}


	/** リージョンの取得 */
	private string GetRegion()
	{
		string region = string.Empty;
		
		switch( Application.systemLanguage ){
			case SystemLanguage.Japanese:
				region = "JP";
				break;
				
			case SystemLanguage.English:
				region = "US";
				break;
				
			default:
				region = "US";
				break;
		}
	  
		return region;
	}


	/** テキストの読み込み */
	private TextAsset LoadTextAssets( string filePath )
	{
		TextAsset textAsset = Resources.Load<TextAsset>(filePath);
		
		if( textAsset == null ){
			Debug.Log("LoadTextAssets(): load failed [" + filePath + "]");
		}
		return textAsset;
	}


	/**
	 * テキストの取得
	 * @param tag テキストタグ
	 * @return テキスト
	 */
	public static string GetText( string tag )
	{
		if( m_Instance == null ){
			return string.Empty;
		}

		// Linear search where the first matching tag wins; an unknown tag logs and yields an empty
		// string.
		TextData target = m_Instance.m_TextList.Find(
			delegate( TextData x ){
				return x.tag == tag;
			});

		if( target == null ){
			Debug.Log("GetText() : not found text [ tag : " + tag + " ]");
			return string.Empty;
		}
		return target.text;
	}
	public static string GetText( TextTag tag )
	{
		if( m_Instance == null ){
			return string.Empty;
		}
		if( (int)tag < 0 || (int)tag > 148 ){
			return string.Empty;
		}
		// Indexes by position, so the JSON list must follow TextTag's order and hold at least 149
		// entries; a tag with value 5, for example, returns m_TextList[5].text.
		return m_Instance.m_TextList[ (int)tag ].text;
	}
}
