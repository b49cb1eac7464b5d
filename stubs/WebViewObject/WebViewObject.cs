// Stand-in for the unity-webview plugin's WebViewObject component. No page is fetched or drawn:
// it keeps what the scripts set (the URL and any posted form data, the margins, whether it is
// visible, the scripts it was asked to run) and hands a message the page posts to the callback given
// to Init. Post(message) is how the start or a test makes the page post a message.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> m_Callback;
	readonly List<string> m_Scripts = new List<string>();

	/// <summary>Sets the page bridge up: messages the page posts go to callback.</summary>
	public void Init(Action<string> cb, bool transparent)
	{
		m_Callback = cb;
		Transparent = transparent;
	}

	public void LoadURL(string url)
	{
		Url = url;
		PostData = null;
		m_Scripts.Clear();
	}

	public void LoadPostURL(string url, byte[] postData)
	{
		Url = url;
		PostData = postData;
		m_Scripts.Clear();
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		Left = left; Top = top; Right = right; Bottom = bottom;
	}

	public void SetVisibility(bool v) { Visible = v; }

	/// <summary>Runs a script in the page: there is no page here, so it is only kept (EvaluatedScripts).</summary>
	public void EvaluateJS(string js) { m_Scripts.Add(js); }

	/// <summary>The page posts a message (what the page's script would send): it goes to the
	/// callback given to Init.</summary>
	public void Post(string message)
	{
		if (m_Callback != null) m_Callback(message);
	}

	// What the scripts set, for the start and tests to read.
	public string Url { get; private set; }
	public byte[] PostData { get; private set; }
	public bool Visible { get; private set; }
	public bool Transparent { get; private set; }
	public int Left { get; private set; }
	public int Top { get; private set; }
	public int Right { get; private set; }
	public int Bottom { get; private set; }
	public IList<string> EvaluatedScripts { get { return m_Scripts.AsReadOnly(); } }
}
