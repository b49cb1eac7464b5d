/*
 * Runs the title screen as a per-frame state machine: wait for AndroidOBBSeq to finish, wait for
 * the Start press, ask for a name if none is stored, authenticate with that name, fetch user info
 * from the database, then load MainGame. Each waiting state re-checks its condition every frame,
 * and besides Update only the retry dialog's callback changes the state.
 */
using UnityEngine;

public class TitleSequence : MonoBehaviour {

	
	public GameObject nameuiprefab;
	private GameObject uiobj;
	private TitleMainController titleCtl;
	private NameUI nameUI;

	private EState state;

	enum EState
	{
		FILELOAD,
		OBB,
		WAIT,
		NAME,
		AUTHSTART,
		AUTH,
		RTDB,
		RTDBSYNC,
		RTDBERROR,
		NEXTGAME,
		END,
	};

	// Use this for initialization
	void Start () {
		// Requires an object named TitleMain carrying a TitleMainController in the scene.
		titleCtl = GameObject.Find ("TitleMain").GetComponent<TitleMainController> ();


		LocalFileMng.BaseLoad ();

		state = EState.FILELOAD;
	}

	// Update is called once per frame
	void Update () {
		switch (state) {
		case EState.FILELOAD:
			fileLoad ();
			state = EState.OBB;
			break;

		case EState.OBB:
			if (AndroidOBBSeq.IsEnd ()) {
				state = EState.WAIT;
			}
			break;

		case EState.WAIT:
			if (TouchManager.BackBtn (TouchManager.Focus.GAME)) {
				UnityEngine.Application.Quit ();
				return;
			}

			if (titleCtl.IsStart ()) {
				if (isNameCheck ()) {
					state = EState.AUTHSTART;
				} else {
					makeNameUI ();
					state = EState.NAME;
				}
			}
			break;

		case EState.NAME:
			if (nameUI.IsClose ()) {
				// An empty name counts as cancel: the UI is destroyed and uiobj cleared so
				// makeNameUI can build a fresh one, and the start flag is reset so the player must
				// press Start again.
				if (nameUI.Name != string.Empty) {
					BCProfile.Name = nameUI.Name;
					LocalFileMng.BaseSave ();
					state = EState.AUTHSTART;
				} else {
					Destroy (uiobj);
					uiobj = null;
					titleCtl.IsStartfalse ();
					state = EState.WAIT;
				}
			}

			break;

		case EState.AUTHSTART:
			//ネット接続状態の確認
			LoadingUIMgr.Instance ().OpenIndicator ();
			ServiceMng.Auth (BCProfile.Name);
			state = EState.AUTH;
			break;


		case EState.AUTH:
			if (ServiceMng.IsAuthEnd ()) {
				Fdb.ConnectDB ();
				Fdb.SetUserName (BCProfile.Name);
				LocalFileMng.BaseSave ();
				// A profile already marked as recovered skips the database fetch.
				if (BCProfile.CompletedDbRecover) {
					state = EState.NEXTGAME;
				} else {
					state = EState.RTDB;
				}
			}
			break;

		case EState.RTDB:
			Fdb.GetUserInfo ();
			state = EState.RTDBSYNC;
			break;

		case EState.RTDBSYNC:
			if (Fdb.IsGetUserInfo ()) {
				if (Fdb.IsGetUserInfoSuccess ()) {
					state = EState.NEXTGAME;
				} else {
					rtdbErrorDialog ();
					state = EState.RTDBERROR;
				}
			}
			break;

		// Stays idle until the retry dialog's OK callback sets the state back to RTDB.
		case EState.RTDBERROR:

			break;

		case EState.NEXTGAME:
			LoadingUIMgr.Instance ().CloseIndicator ();
			nextGame ();
			state = EState.END;
			break;
		}
	}

	private void fileLoad(){
		
	}

	private bool isNameCheck(){
		bool retbool = false;

		if (BCProfile.Name == string.Empty) {
		} else {
			retbool = true;
		}
		return retbool;
	}

	private void makeNameUI(){
		// Prevents building a second name UI while one exists.
		if (uiobj != null) {
			return;
		}
		uiobj = Instantiate (nameuiprefab);
		nameUI = uiobj.GetComponent<NameUI> ();
		uiobj.transform.SetParent (titleCtl.transform, false);

	}

	//--------------------------------------

	private void rtdbErrorDialog(){
		UIMessageWindow.OpneMiniOK (TextManager.GetText(TextTag.NetError_Title), TextManager.GetText(TextTag.NetError_Retry), () => {
			UIMessageWindow.Close();
			state = EState.RTDB;
		});

	}

	private void nextGame(){
		SceneLoader.LoadSceneAsync("MainGame", 1.0f);
	}
}
