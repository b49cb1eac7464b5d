/*
 * Debug menu handlers: the scene buttons register a name with ProjectMng.DebugModeIn and then load
 * that scene, while two buttons clear the file cache or the local save instead.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class DebugMode : MonoBehaviour {
    public void OnTitle()
    {
        ProjectMng.DebugModeIn("Title");
        SceneManager.LoadScene("Title");
    }
    public void OnMainGame()
    {
        ProjectMng.DebugModeIn("MainGame");
        SceneManager.LoadScene("MainGame");
    }
    public void OnBattle()
    {
		ProjectMng.DebugModeIn ("Battle");
		SceneManager.LoadScene ("Battle");
	}
	
	public void OnMonsterDescriptionModel()
	{
		ProjectMng.DebugModeIn ("MonsterDescription");
		SceneManager.LoadScene ("MonsterDescription");
	}

    public void OnGacha()
    {
        ProjectMng.DebugModeIn("Gacha");
        SceneManager.LoadScene("Gacha");
    }

    /// <summary>
    /// Clears cached files only, and no scene change follows.
    /// </summary>
    public void OnCacheClr()
    {
        FileCacheMgr.DeleteAll();
    }

    public void OnSaveClr()
    {
        LocalFileMng.DeleteFile();
    }

    public void OnRanking()
    {
        // Registers the name Ranking but loads the scene RankingTest, so the two strings differ
        // here, unlike the other handlers.
        ProjectMng.DebugModeIn("Ranking");
        SceneManager.LoadScene("RankingTest");
    }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
