/*
 * Sets up the game scene. Awake gives touch focus to the game, turns debug mode on and reads the
 * Instance of several tables. Start loads saved data and begins saving. Update marks the load as
 * finished once the file is loaded and runs the back-button quit flow.
 */
using UnityEngine;

public class MainGame : MonoBehaviour {

	/// <summary>
	/// Back-button state: 0 waits for a press, 1 waits for the dialog answer, 2 saves and quits,
	/// and 99 matches no case, so later frames do nothing.
	/// </summary>
	private int backstate;
	private bool isLoadEnd = false;

    void Awake()
    {
        TouchManager.ChangeFocus( TouchManager.Focus.GAME );

		GameDebugMng.SetDebugActive( true );


        var m_UpTbl         = MonsterUpgrowthCurveTbl.Instance;
        var m_MonsterTbl    = MonsterTbl.Instance;
        var m_SkillTbl      = SkillTbl.Instance;
        var m_RankingDummy  = RankingDummyUser.Instance;
        var m_RankingReward = RankingRewardTbl.Instance;
    }

	// Use this for initialization
	void Start () {
        LocalFileMng.GameLoad();
		LocalFileMng.GameSaveStart();
        backstate = 0;
	}
	
	// Update is called once per frame
	void Update () {
		load();
        backBtnExec();
	}

	private void load(){
		if (!isLoadEnd) {
			if( LocalFileMng.FileLoaded() ){
                // Once the file has loaded, a pending database recovery is marked as completed.
                if( BCProfile.DatabaseRecover )
                { BCProfile.CompletedDbRecover = true; }
				isLoadEnd = true;
			}
		}
	}

    private void backBtnExec(){
        switch( backstate ){
        case 0: // 検知待ち
            if( TouchManager.BackBtn( TouchManager.Focus.GAME ) ){
                // Saving stops while the quit dialog is open. It restarts only if the player
                // answers no, which also returns to state 0.
                LocalFileMng.GameSaveStop();
                backstate++;
                UIMessageWindow.OpenMiniYesNo(string.Empty, TextManager.GetText(TextTag.ApplicationCloseText), (bool ok) => {
                    if(ok){ backstate = 2; }
                    else { LocalFileMng.GameSaveStart(); backstate = 0; }
                    UIMessageWindow.Close();
                });
            }
            break;
        case 1:
            break;
        case 2:
            // This explicit save matters because saving was stopped when the dialog opened.
            LocalFileMng.Save();
            Application.Quit();
            backstate = 99;
            break;
        }
    }
}
