/*
 * Pure easing curves for Vector3 tweens: each turns elapsed t over duration into a fraction of the
 * from-to distance, and returns exactly to once t reaches duration.
 */
using UnityEngine;

//-----------------------------------------
// イージング
//   from から to へ duration 秒かけて動かしたときの t 秒時点の値
//-----------------------------------------
public static class Easing {

	// 減速
	public static Vector3 easeOutQuad( Vector3 from, Vector3 to, float duration, float t )
	{
		if( t >= duration ) return to;
		float r = t / duration;
		// At r = 0.5 the factor is -0.5 × -1.5 = 0.75, so half the time covers three quarters of
		// the way.
		return from + ( to - from ) * ( -r * ( r - 2.0f ) );
	}

	// 加速して減速
	public static Vector3 easeInOutQuad( Vector3 from, Vector3 to, float duration, float t )
	{
		if( t >= duration ) return to;
		// r runs from 0 to 2 over the whole duration, and the first half ends at a factor of 0.5.
		float r = t / ( duration / 2.0f );
		if( r < 1.0f ) {
			return from + ( to - from ) * ( 0.5f * r * r );
		}
		r -= 1.0f;
		return from + ( to - from ) * ( -0.5f * ( r * ( r - 2.0f ) - 1.0f ) );
	}
}
