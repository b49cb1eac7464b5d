/*
 * Presents a WebView as a modal page. Open saves the current touch focus, switches it to
 * GACHALIST, stores the close-button delegate, opens the page and sets the close button's label
 * from TextManager. Close, the close button and OnDestroy all restore the saved focus, and Close
 * also hides the page.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebViewController : UIBehaviour {
	public WebView webView;

	private ButtonClickDelegate closeButtonDelegate;

	private TouchManager.Focus tFocus;

	public void SetMargins(int left, int top, int right, int bottom)
	{
		webView.SetMargins(left, top, right, bottom);
	}
	
	public void Open(string url,WebView.CallFromJS webDelegate, ButtonClickDelegate closeButtonDelegate)
	{
		this.Open (url, webDelegate, null, closeButtonDelegate);
	}
	
	public void Open(string url,WebView.CallFromJS webDelegate, WWWForm form, ButtonClickDelegate closeButtonDelegate)
	{
		tFocus = TouchManager.GetFocus ();
		TouchManager.ChangeFocus (TouchManager.Focus.GACHALIST);
		this.closeButtonDelegate = closeButtonDelegate;
		webView.Open (url, webDelegate, form); 
		Transform tText = this.transform.Find("uig_web_window/btn0/Text_00");
		tText.GetComponent<Text>().text = TextManager.GetText(TextTag.SummonWevViewClose);
	}
	
	public void Close()
	{
		TouchManager.ChangeFocus (tFocus);
		webView.Close();
	}

	public void OnCloseButtonClick()
	{
		TouchManager.ChangeFocus (tFocus);
		// This restores focus but does not call webView.Close, so hiding the page is left to the
		// delegate.
		OnButtonClick (closeButtonDelegate);
	}

	void OnDestroy () {
		this.Close ();
	}
	void Update()
	{
		// A back press while in GACHALIST focus closes the page as the close button does.
		if (TouchManager.BackBtn (TouchManager.Focus.GACHALIST)) {
			this.OnCloseButtonClick();
			return;
		}

	}
}
