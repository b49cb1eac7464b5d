/*
 * Builds asset-bundle file names from game ids and enums and turns them into load requests. Each
 * LoadReq_ helper adds a category folder, LoadReq adds the platform folder, DownloadMgr.CreateURL
 * adds the streaming-assets root, and FileLoadMgr queues the URL and returns a load id. The caller
 * then polls isLoaded and isError with that id, reads the asset through GetAsset and releases it
 * with Unload. Nothing here holds state of its own.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

public static class AssetBundleMgr {
	public enum eAnimType {
		Quest = 0,
		Battle,
	};

	public enum eRace {
		BD = 0,
		BF,
		DR,
		HR,
		WO,
		WV,
	};

	public enum eGender {
		Male = 0,
		Female,
		None,
	};

	public enum ePart {
		Upper = 0,
		Lower,
		OnePiece,
		Head,
		Hat,
		Helmet,
	};

	public enum eMapType {
		Quest = 0,
		Battle,
		Village,
		Town,
		Farm,
		Home,
	};

	public enum eMapAssetType {
		Model,
		Light,
		RenderSetting,
		Num
	}

	// バンドルと同じ階層のフォルダパス付きファイル名からバンドルロード要求をする
	public static int LoadReq( string url ) {
		// Example: LoadReq_Monster(2, 7) passes "Monster/dr_ad0007.asb" here, which becomes
		// "<streamingAssetsPath>/android/Monster/dr_ad0007.asb"; asking for the same URL twice
		// returns the same id.
		return FileLoadMgr.LoadReq(AssetBundleMgr.CreateURL(url), FileLoadMgr.eType.Asb);
	}

	public static int LoadReq_AnimatorCtrl( AssetBundleMgr.eRace race ) {
		string fileName = "Motion/" + AssetBundleMgr.GetFileName_Animator(race);
		return LoadReq(fileName);
	}

	public static int LoadReq_Avatar(AssetBundleMgr.eGender gender, AssetBundleMgr.ePart part, int id)
	{
		return LoadReq("Player/" + AssetBundleMgr.GetFileName_Avatar(gender, part, id));
	}

	public static int LoadReq_Map(int mapId, AssetBundleMgr.eMapType type, AssetBundleMgr.eMapAssetType objType)
	{
		return LoadReq("Map/" + AssetBundleMgr.GetFileName_Map(mapId, type, objType));
	}

	public static int LoadReq_MapOption(int mapId, int mapOptionId, AssetBundleMgr.eMapType type)
	{
		return LoadReq("Map/" + AssetBundleMgr.GetFileName_MapOption(mapId, mapOptionId, type));
	}

	public static int LoadReq_Monster(int mdl_id, int mdl_number)
	{
		return LoadReq("Monster/" + AssetBundleMgr.GetFileName_Monster(mdl_id, mdl_number));
	}

	public static int LoadReq_Effect(string fileName)
	{
		return LoadReq("Effect/" + fileName);
	}

	public static int LoadReq_AnimatorCtrl( int mdl_id ) {
		string fileName = "Motion/" + AssetBundleMgr.GetFileName_Animator(mdl_id);
		return LoadReq(fileName);
	}

	public static int LoadReq_QuestData( int questScriptID ) {
		return LoadReq( "QuestData/" + AssetBundleMgr.GetFileName_QuestData(questScriptID) );
	}

	// ファイルのアンロード
	public static void Unload(int loadId, bool force = false)
	{
		FileLoadMgr.Unload(loadId, force);
	}

	// 全ファイルのアンロード処理
	public static void UnloadAll(bool unloadAllLoadedObjects = true)
	{
		FileLoadMgr.UnloadAll(unloadAllLoadedObjects);
	}

	// 指定ファイルのロード確認処理
	public static bool isLoaded(int loadId)
	{
		// A failed load also ends in the loaded state, so check isError before using the asset.
		return FileLoadMgr.isLoaded(loadId);
	}

	// 指定ファイルのロードエラー確認処理
	public static bool isError(int loadId)
	{
		return FileLoadMgr.isError(loadId);
	}


	// バンドルの AssetBundle の取得
	public static UnityEngine.Object GetAsset( int loadId )
	{
		// Returns null for an unknown id, a load still running or a failed one; otherwise loads
		// the asset named after the bundle file.
		return FileLoadMgr.GetAssetBundle( loadId );
	}

	public static UnityEngine.Object GetAsset_Monster( int loadId )
	{
		return GetAsset(loadId);
	}

	public static UnityEngine.RuntimeAnimatorController GetAsset_AnimatorCtrl( int loadId )
	{
		return GetAsset( loadId ) as UnityEngine.RuntimeAnimatorController;
	}

	public static eRace GetMonsterRace(int monsModelId)
	{
		eRace[] arrayRace = {
			eRace.BD,
			eRace.BF,
			eRace.DR,
			eRace.HR,
			eRace.WO,
			eRace.WV
		};
		// Ids 0 to 5 map to the race with the same value; any other id throws
		// IndexOutOfRangeException.
		return arrayRace[monsModelId];
	}

	public static string GetPlatformDirName()
	{
		return "android/";
	}

	public static string GetFileName_Monster(AssetBundleMgr.eRace race, int id)
	{
		string[] arrayDir = {
			"bd_ad",
			"bf_ad",
			"dr_ad",
			"hr_ad",
			"wo_ad",
			"wv_ad"
		};
		// The id is padded to four digits, so race DR with id 7 gives "dr_ad0007.asb"; larger ids
		// are not cut, so 12345 gives "dr_ad12345.asb".
		return arrayDir[(int)race] + id.ToString("D4") + ".asb";
	}

	public static string GetFileName_Animator(AssetBundleMgr.eRace race)
	{
		//目次作成時は"sil_"が入る
		string[] arrayDir = {
			"adbd",
			"adbf",
			"addr",
			"adhr",
			"adwo",
			"adwv"
		};
		return arrayDir[(int)race] + "_ac" + ".asb";
	}

	//mdl_idをeRaceに変換
	public static eRace convModelIDToRaceID(int mdl_id)
	{
		// The cast does no range check; a value outside 0 to 5 passes through, and the array
		// lookups in GetFileName_Monster and GetFileName_Animator then throw.
		eRace race = (eRace)mdl_id;
		return race;
	}

	public static string GetFileName_Monster(int mdl_id, int mdl_number)
	{
		return GetFileName_Monster(convModelIDToRaceID(mdl_id), mdl_number);
	}

	public static string GetFileName_Animator(int mdl_id)
	{
		return GetFileName_Animator(convModelIDToRaceID(mdl_id));
	}

	public static string GetFileName_Avatar(AssetBundleMgr.eGender gender, AssetBundleMgr.ePart part, int id)
	{
		string[] arrayPart = new string[]
		{
			"_up",
			"_dw",
			"_op",
			"_hd",
			"_ht",
			"_hl"
		};
		string[] arrayGender = new string[]
		{
			"_m",
			"_f",
			"_"
		};
		// A hat always takes the None gender suffix, a bare underscore: (Female, Hat, 12) gives
		// "pl_ht_0012.asb", while (Female, Upper, 12) gives "pl_up_f0012.asb".
		if (part == AssetBundleMgr.ePart.Hat)
		{
			gender = AssetBundleMgr.eGender.None;
		}
		return "pl" + arrayPart[(int)part] + arrayGender[(int)gender] + id.ToString("D4") + ".asb";
	}

	public static string GetFileName_Map( int mapId, AssetBundleMgr.eMapType type, AssetBundleMgr.eMapAssetType objType )
	{
		string[] arrayDir = {
			"",
			"_dlight",
			"_rendersetting",
		};
		// The asset type picks the suffix: Light gives "fm01_dlight.asb", and Model adds nothing,
		// giving "fm01.asb".
		return GetMapFilePrefix(mapId, type) + arrayDir[ (int)objType ] + ".asb";
	}

	public static string GetFileName_MapOption( int mapId, int mapOptionId, AssetBundleMgr.eMapType type )
	{
		// The option id is padded to two digits, so option 3 gives "fm01_03.asb".
		return GetMapFilePrefix(mapId, type) + "_" + mapOptionId.ToString("D2") + ".asb";
	}

	private static string GetMapFilePrefix( int mapId, AssetBundleMgr.eMapType type )
	{
		// The prefix is the same whatever mapId and type are passed, so every map and map-option
		// file name starts with it.
		string retPrefix = "fm01";	// 暫定
		
		return retPrefix;
	}

	public static string GetFileName_QuestData(int questScriptID)
	{
		// Quest 42 gives "0042_quest.asb".
		return string.Format("{0}_quest.asb", questScriptID.ToString("D4"));
	}

	public static string CreateURL(string filePath)
	{
		return DownloadMgr.CreateURL(AssetBundleMgr.GetPlatformDirName() + filePath);
	}
}
