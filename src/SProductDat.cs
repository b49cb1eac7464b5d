/*
 * Holds a product ID, whether it is consumable, and a debug response code that the two-argument
 * constructor sets to 0.
 */
using UnityEngine;

//
//	プロダクトデータ
//
public struct SProductDat
{
	public string		productid;	// 商品ID
	public bool			consume;	// 消費型か？
	public int			debugcode;	// デバッグレスポンスコード
	
//	初期化
	public SProductDat( string id, bool consume )
	{
		productid	= id;
		this.consume = consume;
		debugcode	= 0;
	}
//	初期化
	public SProductDat( string id, bool consume, int debugcode )
	{
		productid	= id;
		this.consume = consume;
		this.debugcode	= debugcode;
	}
};
