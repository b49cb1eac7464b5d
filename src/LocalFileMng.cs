/*
 * Persistent singleton that owns the three save files and decides when they are written. While
 * auto-save is on, Update calls each file's Write every frame, advancing any requested staged
 * write by one step, and every 5 seconds of global time it requests a new game-data write and
 * sends ranking points. Losing focus and quitting write all three at once through _save, but only
 * while auto-save is on. gameLoad reads all three files, applies them only when every read
 * succeeded, and records whether a usable save existed.
 */
using UnityEngine;

public class LocalFileMng : MonoBehaviour
{

	static private LocalFileMng instance;
	/// <summary>
	/// Written into each file header and compared by CheckFileVersion on read.
	/// </summary>
	static private int fileVersion = 14;

	private BaseSaveFile baseSave;
	private GameSaveFile gameSave;
	private MonsterSaveFile monsterSave;


	private bool fileLoaded;
	private bool isFileExists;
	private bool gameAutoSave;
	private float saveTime;


	static public  string GetFilePath(string path)
	{
		// Every save file name resolves under Unity's persistentDataPath.
		return Application.persistentDataPath + "/" + path;
	}

	static public int GetFileVersion()
	{

		return fileVersion;
	}

	static public int GetFileDebugCode()
	{
		return 0;
	}

	static public bool FileLoaded()
	{

		if (instance != null)
		{

			return instance.fileLoaded;
		}
		return false;

	}

	static public bool IsFileExists()
	{

		if (instance != null)
		{

			return instance.isFileExists;
		}

		return false;

	}

	static public void BaseLoad()
	{
		if (instance != null)
		{
			instance.baseLoad();
		}
	}

	static public void BaseSave()
	{

		if (instance != null)
		{

			instance.baseSave.Write();
		}


	}


	static public void GameLoad()
	{
		if (instance != null)
		{
			instance.gameLoad();
		}
	}

	static public void GameSaveStart()
	{
		if (instance != null)
		{
			instance.gameAutoSave = true;
		}
	}

	static public void GameSaveStop()
	{
		if (instance != null)
		{
			instance.gameAutoSave = false;
		}
	}


	static public void ReqGameDataSave()
	{

		if (instance != null)
		{

			instance.gameSave.ReqBunsanWrite();
		}
	}

	static public void ReqMonsterDataSave()
	{
		if (instance != null)
		{

			instance.monsterSave.ReqBunsanWrite();
		}
	}

	static public void Save()
	{
		if (instance != null)
		{
			instance._save();
		}
	}

	static public void DeleteFile()
	{
		if (instance != null)
		{
			instance.baseSave.DeleteFile();
			instance.gameSave.DeleteFile();
			instance.monsterSave.DeleteFile();
		}
	}


	// instance化 & DontDestroyOnLoadする
	void Awake()
	{
		if (null == instance)
		{

			instance = gameObject.GetComponent<LocalFileMng>();

			baseSave = new BaseSaveFile();
			gameSave = new GameSaveFile();
			monsterSave = new MonsterSaveFile();
			
			DontDestroyOnLoad(this.gameObject);

		}
		else
		{
			// シーンに二つ目単品で存在している場合は破棄する(Hierarchy　上に複数個配置している場合の対策)
			Destroy(this.gameObject);
		}
	}


    void Start()
    {
		saveTime = 0.0f;
    }

	void Update()
	{
		if (gameAutoSave)
		{

			gameSave.Write();
			monsterSave.Write();

			// Accumulates global delta time; at 60 frames per second, about 0.0167 s each, the
			// request fires after roughly 300 frames.
			saveTime += TimeMng.DeltaTime(TimeMng.Type.GLOBAL);
			if (saveTime >= 5.0f)
			{

				gameSave.ReqBunsanWrite();
				saveTime = 0.0f;

				RankingManager.SendPoint();
			}

		}


	}

	private void _save()
	{
		baseSave.Write();
		// BatWrite runs all steps of the staged write at once instead of one per frame, so the
		// files are complete before focus is lost or the app quits.
		gameSave.BatWrite();
		monsterSave.BatWrite();
	}


	void OnApplicationFocus(bool focus)
	{

		// アプリフォーカスジャナイ時（画面に表示されていない時）にデータを更新
		if (!focus)
		{
			if (gameAutoSave)
			{
				_save();
			}
		}
	}

	void OnApplicationQuit()
	{
		if (gameAutoSave)
		{
			_save();
		}
	}


	private void baseLoad()
	{

		bool ret = true;

		// 読み込み
		if (!baseSave.Read())
		{

			Debug.Log("読み込みエラー");
			ret = false;
		}

		// データの反映
		if (ret)
		{

			Debug.Log("データ復帰");
			if (!baseSave.DataWrite())
			{
				Debug.Log("データ読み込みエラー");
				ret = false;
			}

		}
	}


	private void gameLoad()
	{

		bool ret = true;

		// 読み込み
		if (!baseSave.Read())
		{

			Debug.Log("読み込みエラー");
			ret = false;
		}


		// 読み込み
		if (!gameSave.Read())
		{

			Debug.Log("読み込みエラー");
			ret = false;
		}

		// 読み込み
		if (!monsterSave.Read())
		{

			Debug.Log("読み込みエラー");
			ret = false;
		}


		// データの反映
		if (ret)
		{

			Debug.Log("データ復帰");
			if (!baseSave.DataWrite())
			{
				Debug.Log("データ読み込みエラー");
				ret = false;
			}

			if (!gameSave.DataWrite())
			{
				Debug.Log("データ読み込みエラー");
				ret = false;
			}

			if (!monsterSave.DataWrite())
			{
				Debug.Log("データ読み込みエラー");
				ret = false;
			}

			if (!ret)
			{

				// When any file fails to apply, MedalMng.AllDestoryMedal runs.
				MedalMng.AllDestoryMedal();
			}

		}

		// False if any read or apply failed, so a damaged save is reported to analytics as a first
		// start.
		isFileExists = ret;

		fileLoaded = true;

		if (isFileExists)
		{

			Analytics.GameReStart();

		}
		else
		{

			Analytics.GameFirstStart();
		}


		Fdb.UpdateCoin(MedalMng.CryptMedalNum.val, MedalMng.CryptMedalBuyNum.val);
	}




}
