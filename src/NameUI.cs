/*
 * Builds a name-change dialog from a prefab, fills it with the current profile name and lets the
 * player submit a new one. Start wires the buttons and loads a banned-word list. Update then runs
 * a state machine: INPUT waits for a button or a back press, OK validates, ERROR opens a message
 * box whose OK returns to INPUT, and CLOSE plays the out animation before the dialog object is
 * destroyed. The owner polls IsClose and then reads Name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;
using System.Text.RegularExpressions;

public class NameUI : MonoBehaviour {
	public GameObject	nameprefab;
	public GameObject	nameui;
	InputField			input;
	Animator			anim;
	Text				titleText;
	Text				descText;
	Text				maxText;
	Button				okBtn;
	Text				okBtnText;
	Button				closeBtn;

	bool				isClose;

	string[] outList;

	private TouchManager.Focus tFocus;

	private string		name;

	private enum EState{
		NONE,
		INPUT,
		OK,
		ERROR,
		ERROR_MES,
		CLOSE,
		CLOSEEND
	}

	private EState state;

	public string Name{
		get{return name;}
	}
	
	public bool IsClose()
	{
		return isClose;
	}

	int nameError;

	void Start () {

		// The previous touch focus is saved so that both exit paths, back press and finished
		// close, can hand it back.
		tFocus = TouchManager.GetFocus();
		TouchManager.ChangeFocus(TouchManager.Focus.NAMEUI);

		nameui = Instantiate( nameprefab );
		nameui.transform.SetParent( transform.parent, false );
		input = nameui.transform.Find("null/inputField").GetComponent<InputField>();
		titleText =	nameui.transform.Find("null/title/Text_00").GetComponent<Text>();
		descText =	nameui.transform.Find("null/Text_00").GetComponent<Text>();
		maxText =	nameui.transform.Find("null/Text_01").GetComponent<Text>();

		okBtn = nameui.transform.Find("null/btn0").GetComponent<Button>();
		okBtn.GetComponent<Button>().onClick.RemoveAllListeners();
		okBtn.GetComponent<Button>().onClick.AddListener(okClick);
		okBtnText =	nameui.transform.Find("null/btn0/Text_00").GetComponent<Text>();
		closeBtn = nameui.transform.Find("null/btn_close").GetComponent<Button>();
		closeBtn.GetComponent<Button>().onClick.AddListener(closeClick);

		closeBtn.gameObject.SetActive (false);

		titleText.text		= TextManager.GetText( TextTag.OptionMenuChangeName );
		descText.text		= TextManager.GetText( TextTag.ChangeNameDialogText );
		maxText.text		= TextManager.GetText( TextTag.ChangeNameDialogMaxText );

		okBtnText.text		= TextManager.GetText( TextTag.ChangeNameDialogDecide );

		anim = nameui.GetComponent<Animator>();
		anim.Play("in");

		// Each line of the ngword resource becomes one banned word, with LF or CRLF line ends; empty
		// lines (a trailing newline) give no entry.
		TextAsset text = Resources.Load("ngword") as TextAsset;
		outList = text.text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);

		input.characterLimit = 10;
      	input.text = BCProfile.Name;

		isClose = false;
		state = EState.INPUT;
	}
	
	void Update () {

		switch (state)
		{
			case EState.INPUT:
				if(TouchManager.BackBtn( TouchManager.Focus.NAMEUI ) == true){
	
					TouchManager.ChangeFocus(tFocus);

					nameui.SetActive(false);
					isClose = true;
					state = EState.NONE;
					// A back press discards the edit, so Name reports the stored profile name and
					// the owner writes back the same value.
					name = BCProfile.Name;
					Destroy(nameui);
				}
				break;

			case EState.OK:
				// The text is copied before validation, so Name holds it even when the check
				// fails; the next OK after the error box overwrites it.
				name = input.text;
				nameError = checkName();
				if(nameError == 0){
					state = EState.CLOSE;
				}else{
					state = EState.ERROR;
				}
				break;

			case EState.ERROR:
				errorMes();
				state = EState.ERROR_MES;
				break;

			case EState.CLOSE:
				anim.Play("out",0,0);
				state = EState.CLOSEEND;
				break;

			case EState.CLOSEEND:
				// normalizedTime reaches 1 at the end of the out clip, which Play restarted at
				// time 0 on the previous frame.
				if(anim.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f){	
					TouchManager.ChangeFocus(tFocus);

					nameui.SetActive(false);
					isClose = true;
					state = EState.NONE;
					Destroy(nameui);
				}
				break;
		}
		
		// The animator is stepped by hand on the OPTION clock; speed is raised only for this
		// manual step and left at 0 so the engine's own animator pass does not advance it again.
		anim.speed = 1.0f;
      	anim.Update(TimeMng.DeltaTime(TimeMng.Type.OPTION));
		anim.speed = 0;
	}


	/// <summary>
	/// Clicks are ignored outside INPUT, so a double click or a click while the error box is open
	/// starts no second check.
	/// </summary>
	private void okClick() {
		if(state != EState.INPUT){
			return;
		}
		state = EState.OK;
	}


	private void closeClick() {
		if(state != EState.INPUT){
			return;
		}
		state = EState.CLOSE;
	}

	/// <summary>
	/// Returns 0 for an acceptable name, 1 for empty or blank, 2 for digits only and 99 when a
	/// banned word occurs anywhere; checks run in that order, so "123" gives 2 before the
	/// banned-word scan.
	/// </summary>
	private int checkName(){
		int outNum = 0;

		//文字数が0の時
		if (name == string.Empty) {
			return 1;
		}

		//空白だけの時（半角スペース、全角スペース）
		string okSpace = @"[^\s　]";
		if (!Regex.IsMatch(name, okSpace))
		{
			return 1;
		}	
				
	   //数字のみの時
		string okNum = @"^[0-9]+$";
		// Only ASCII digits match [0-9], so a name of full-width digits passes this check.
		if( Regex.IsMatch(name, okNum) ){
			return 2;
		}

	
		//NGワード判定
		//ひらがなカタカナ全角半角同一視している
		CompareInfo comparer = System.Globalization.CultureInfo.CurrentCulture.CompareInfo;

		for (int i = 0; i < outList.Length; i++) {
			// The match ignores kana type and width, so hiragana and katakana forms, and
			// full-width and half-width forms, of a banned word all match.
			if (comparer.IndexOf(name, outList[i], CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth) >= 0) {
				Debug.Log("error : " + outList[i]);

				return 99;
			}
		}

		return outNum;
	}


	
	

	/// <summary>
	/// The box's OK callback is the only way out of ERROR_MES, which Update does not handle, back
	/// to INPUT.
	/// </summary>
	private void errorMes()
	{
		string message = string.Empty;
		Debug.Log("name error : " + nameError);
		switch (nameError)
		{
			case 1:
				message = TextManager.GetText( TextTag.NameError_None );
				break;
			case 2:
				message = TextManager.GetText( TextTag.NameError_Num );
				break;
			case 99:
				message = TextManager.GetText( TextTag.NameError_Other );
				break;
			default:
				message = TextManager.GetText( TextTag.NameError_Other );
				break;
		}

		UIMessageWindow.OpneMiniOK (TextManager.GetText (TextTag.NameError_Title), message, () => {
			UIMessageWindow.Close();
			state = EState.INPUT;
		});

	}
}
