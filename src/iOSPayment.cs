/*
 * Declares an iOS payment type that adds nothing to PaymentInterface.
 */
using UnityEngine;

//
//	iOS用支払いクラス
//
public class iOSPayment : PaymentInterface
{
	public iOSPayment()
	{
	}
}
