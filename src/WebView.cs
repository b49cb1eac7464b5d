/*
 * Shows web pages over the game through the WebViewObject on the same GameObject. Awake
 * initialises it with a handler that parses each page message of the form name?key=value&... and
 * passes it to the callback given to Open, then converts the default margins to pixels. Open
 * applies the stored margins, shows the view and loads the URL or posts the form's data to it,
 * then injects platform script that reports page clicks as 'clicked'. Margins set after Open take
 * effect only at the next Open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(WebViewObject))]
public class WebView : UIBehaviour
{
	private string url;
	public delegate void CallFromJS(string name, Hashtable param);
	private CallFromJS callback;

	private  WebViewObject webViewObject;

	private Rect m_ButtonRect;
	private Rect m_ButtonBackRect;

	private int m_Left = 0;
	private int m_Top = 0;
	private int m_Right = 0;
	private int m_Bottom = 114;

	void Awake()
	{
		webViewObject = this.gameObject.GetComponent<WebViewObject>();

		// Every message is logged, but it is parsed and forwarded only while a callback is set,
		// and Open is what stores it.
		webViewObject.Init((msg) => {
			Debug.Log(msg);
			if (this.callback != null)
			{
				string name;
				Hashtable param;
				ParseMessage(msg, out name, out param);
				this.callback(name, param);
			}}
		,false);

		// Converts the field defaults (bottom 114, the others 0) to pixels once and stores them
		// back in the same fields, ready for Open.
		SetMargins(m_Left, m_Top, m_Right, m_Bottom);
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
        // On 1125x2436 or 375x812 screens the bottom margin becomes 20, whatever was passed.
        if (Screen.width == 1125 && Screen.height == 2436 || Screen.width == 375 && Screen.height == 812)
        {
            bottom = 20;
        }
        float conversionX = (float)Screen.width / 540f;
        float conversionY = (float)Screen.height / 960f;

        // The smaller scale fits a 540x960 reference layout inside the screen; a 1080x1440 screen
        // gives min(2, 1.5) = 1.5.
        float conversion = (conversionX > conversionY) ? conversionY : conversionX;

        float maxLeft = (float)(270 - left) * conversion;
        float maxRight = (float)(270 - right) * conversion;
        float maxTop = (float)(480 - top) * conversion;
        float maxBottom = (float)(480 - bottom) * conversion;

        // Each margin is half the screen minus the scaled distance from the centre, so spare space
        // left by fitting adds to it: at 1080x1440, left 10 gives 540 - (270 - 10) * 1.5 = 150. A
        // margin of zero stays 0.
        this.m_Left = (left == 0)? 0:Screen.width / 2 - (int)maxLeft;
        this.m_Right = (right == 0)? 0:Screen.width / 2 - (int)maxRight;
        this.m_Top = (top == 0)? 0:Screen.height / 2 - (int)maxTop;
        this.m_Bottom = (bottom == 0)? 0:Screen.height / 2 - (int)maxBottom;
	}

	public void Open(string url, CallFromJS callback, WWWForm form = null)
	{
		this.Close();

		webViewObject.SetMargins(this.m_Left, this.m_Top, this.m_Right, this.m_Bottom);
		webViewObject.SetVisibility(true);

		this.url = url;
		this.callback = callback;
		if (form == null)
		{
			webViewObject.LoadURL(url);
		}else
		{
			webViewObject.LoadPostURL(url, form.data);
		}

		// Platforms not listed here get no injected script.
		switch (Application.platform)
		{
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.IPhonePlayer:
            // Defines window.Unity.call on page load. It appends an IFRAME whose src is 'unity:'
            // plus the message and removes it at once.
            webViewObject.EvaluateJS("" +
                                     "window.addEventListener('load', function() {" +
                                     "	window.Unity = {" +
									 "		call:function(msg) {" +
									 "			var iframe = document.createElement('IFRAME');" +
									 "			iframe.setAttribute('src', 'unity:' + msg);" +
									 "			document.documentElement.appendChild(iframe);" +
									 "			iframe.parentNode.removeChild(iframe);" +
									 "			iframe = null;" +
									 "		}" +
									 "	}" +
                                     "}, false);");
            webViewObject.EvaluateJS("" +
				"window.addEventListener('load', function() {" +
				"	window.addEventListener('click', function() {" +
				"		Unity.call('clicked');" +
				"	}, false);" +
				"}, false);");
			break;
		case RuntimePlatform.Android:
			webViewObject.EvaluateJS("" +
				"window.addEventListener('load', function() {" +
				"	window.addEventListener('click', function() {" +
				"		Unity.call('clicked');" +
				"	}, false);" +
				"}, false);");
			break;
		case RuntimePlatform.OSXWebPlayer:
		case RuntimePlatform.WindowsWebPlayer:
			webViewObject.EvaluateJS("" +
				"parent.$(function() {" +
				"	window.Unity = {" +
				"		call:function(msg) {" +
				"			parent.unityWebView.sendMessage('WebViewObject', msg)" +
				"		}" +
				"	};" +
				"	parent.$(window).click(function() {" +
				"		window.Unity.call('clicked');" +
				"	});" +
				"});");
			break;
		case RuntimePlatform.WindowsEditor:
			Debug.Log("d");
				webViewObject.EvaluateJS("" +
				"parent.$(function() {" +
				"	window.Unity = {" +
				"		call:function(msg) {" +
				"			parent.unityWebView.sendMessage('WebViewObject', msg)" +
				"		}" +
				"	};" +
				"	parent.$(window).click(function() {" +
				"		window.Unity.call('clicked');" +
				"	});" +
				"});");
			break;
		}
	}

	public void Close()
	{
		webViewObject.SetVisibility(false);
	}

	void ParseMessage(string message, out string name, out Hashtable param)
	{
		// Splits at the first '?', so "buy?id=3&n=2" gives the name "buy" and the table {id: "3",
		// n: "2"}. Without a '?', the whole message is the name and the table is empty.
		int i = message.IndexOf("?");
		if (i == -1)
		{
			name = message;
			param = new Hashtable();
			return;
		}
		name = message.Substring(0, i);

		param = new Hashtable();
		// Values stay strings and are not URL-decoded. A repeated key keeps its last value, and
		// "a=b=c" stores "b". A segment without '=' (an empty one after a trailing '&') is skipped.
		string[] tmp = message.Substring(i+1).Split('&');
		foreach (string s in tmp)
		{
			string[] keyvalue = s.Split('=');
			if (keyvalue.Length < 2) continue;
			param[keyvalue[0]] = keyvalue[1];
		}
	}

	/// <summary>
	/// Returns the URL last passed to Open, or null before any Open.
	/// </summary>
	public string GetURL()
	{
		return url;
	}
}
