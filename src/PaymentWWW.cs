/*
 * Runs one HTTP request through Unity's WWW, with a timeout for each attempt and a few retries,
 * and advances only when the owner calls Update each frame. The constructors store either a form
 * or a raw body with headers and start the first attempt, and startConnect chooses between the two
 * by whether headers is null. The owner polls IsEnd, then checks IsTimeOut and IsError before
 * reading GetText or Error.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//
//	WWW通信コントローラ
//
public class PaymentWWW
{
	public PaymentWWW( string url, WWWForm form )
	{
		wwwForm		= form;
		netRetryCount	= 0;
		startConnect( url );
	}
	public PaymentWWW( string url, byte[] postData, Dictionary<string, string> headers )
	{
		this.postData	= postData;
		this.headers	= headers;
		netRetryCount	= 0;
		startConnect( url );
	}
	
	
//	作業は全て完了したか？
	public bool IsEnd()
	{
		return isEnd;
	}
//	データ取得
	public string GetText()
	{
		return www.text;
	}
//	エラー発生したか？
	public bool IsError()
	{
		return isError;
	}
//	エラー文字列取得
	public string Error()
	{
		return www.error;
	}	
//	タイムアウトしたか？
	public bool IsTimeOut()
	{
		return isTimeOut;
	}
	

//	更新
	public void Update()
	{
		switch( state ){
		case eState.Connect: // 送信中
			iEnum.MoveNext();
			if( www.isDone ){
				if( !string.IsNullOrEmpty( www.error ) ){
					state = eState.Error;
				} else {
					isEnd	= true;
					state = eState.None;
				}
			} else {
				// タイムアウトの処理
				if( timeOutExe() ){
					isEnd	= true;
					isTimeOut = true;
					// www is released and dropped on timeout, so GetText and Error must not be
					// called once IsTimeOut is true.
					www.Dispose();
					www		= null;
					iEnum	= null;
					state = eState.None;
				}
			}
			break;
		case eState.Error:	// エラー
			netRetryCount++;
			// With netRetry at 3, the first and second errors wait 3 seconds and reconnect to the
			// same URL, and the third sets isError, so at most three attempts are made.
			if( netRetryCount < netRetry ){
				waitTimeCount	= 0;
				state = eState.Wait;
			} else {
				isError = true;
				isEnd	= true;
				state = eState.None;
			}
			break;
		case eState.Wait:	// リトライ待ち
			waitTimeCount += Time.unscaledDeltaTime;
			if( waitTimeCount >= waitTime ){
				startConnect( www.url );
			}
			break;
		}
	}

//	コネクトを開始する
	private void startConnect( string url )
	{
		if( headers == null ){
			www	= new WWW( url, wwwForm );
		} else {
			www	= new WWW( url, postData, headers );
		}
		timeOutCnt	= 0;
		iEnum	= connectExt();
		state	= eState.Connect;
	}
	
//	接続待ちのイテレータ返し
	private IEnumerator connectExt()
	{
		while( !(www.isDone) ){
			yield return www;
		}
	}

//	タイムアウト判定
	private bool timeOutExe()
	{
		bool	bRet = false;
		timeOutCnt += Time.unscaledDeltaTime;
		if( timeOutCnt >= timeOut ){
			bRet = true;
		}
		return bRet;
	}

//	ステート
	private enum eState{
		None,		
		Connect,
		Error,
		Wait,
	};
	private eState	state;
	
	private WWW		www;
	private WWWForm	wwwForm;
	
	private byte[]	postData;
	private Dictionary<string, string>	headers;
	
	private IEnumerator	iEnum;
	
	private bool	isEnd;
	private bool	isError;
	private bool	isTimeOut;
	
	private float	timeOutCnt;
	private float	timeOut		= 10.0f;

	private int		netRetryCount;
	private int		netRetry	= 3;
	private float	waitTimeCount;
	private float	waitTime	= 3.0f;
}
