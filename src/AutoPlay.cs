/*
 * Replays a fixed list of screen positions as touches. After Play, any frame in which Time.time
 * has reached nextTime counts as one touch at the next position, wrapping round to the start.
 * IsTouch and GetTouchPos share one step per frame, so calling both in the same frame advances
 * only once.
 */
using UnityEngine;

/// <summary>
/// 動画撮影用の自動タッチ。Play で始めると interval 秒ごとに pos を順にタッチする(繰り返し)。
/// Stop で止める。止まっている間 TouchManager は実際の入力を使う。
/// </summary>
public static class AutoPlay {

	private static Vector3[] touchPos = null;	// タッチ位置(スクリーン座標)
	private static float interval;
	private static float nextTime;				// 次にタッチする時間
	private static int touchIdx;				// 今のタッチ位置
	private static int touchFrame = -1;			// 判定したフレーム
	private static bool isTouch;

	public static void Play(Vector3[] pos, float time)
	{
		touchPos = pos;
		interval = time;
		nextTime = Time.time;
		touchIdx = -1;
		touchFrame = -1;
		isTouch = false;
	}

	public static void Stop()
	{
		touchPos = null;
	}

	public static bool IsPlay()
	{
		return touchPos != null;
	}

	// このフレームでタッチしたか
	public static bool IsTouch()
	{
		update();
		return isTouch;
	}

	public static Vector3 GetTouchPos()
	{
		update();
		// Before the first touch, touchIdx is -1, and Max makes that position 0.
		return touchPos[Mathf.Max(touchIdx, 0)];
	}

	// 1フレームに1回だけ進める
	private static void update()
	{
		if (touchFrame == Time.frameCount) {
			return;
		}
		touchFrame = Time.frameCount;

		isTouch = Time.time >= nextTime;
		if (isTouch) {
			touchIdx = (touchIdx + 1) % touchPos.Length;
			// nextTime advances from the Play time, not from the current frame, so after a long
			// frame the missed touches come one per frame.
			nextTime += interval;
		}
	}
}
