using UnityEngine;

//----------------------------------------------------
// 神の恩恵（女神メダル）
// 動画広告を見るかを聞き、見終わったらコインのジャックポットを降らせる
// GimmickMngの子オブジェクトに付ける
//----------------------------------------------------
public class DevineGrace : MonoBehaviour {

	// 恩恵で降らせるコイン枚数
	private int graceCoin = 100;

	/// <summary>
	/// Offers the grace only when a video ad can play: yes plays the ad, and only a finished ad
	/// rains the jackpot and says so; no, a skipped or a failed ad gives nothing.
	/// </summary>
	public void Req(){
		if( !AdsenceManager.Instance().IsPlay() ){ return; }

		UIMessageWindow.OpenMiniYesNo(
			TextManager.GetText( TextTag.DevineGraceSelect ),
			TextManager.GetText( TextTag.AdShowSelect ),
			( bool ok ) => {
				UIMessageWindow.Close();
				if( ok ){
					AdsenceManager.Instance().Play( onFinished );
				}
			});
	}

	// 広告を最後まで見た
	private void onFinished(){
		ShowerMng.Jackpot( graceCoin );
		UIMessageWindow.OpneMiniOK(
			TextManager.GetText( TextTag.DevineGraceSelect ),
			TextManager.GetText( TextTag.AdShowEnd ),
			() => { UIMessageWindow.Close(); } );
	}
}
