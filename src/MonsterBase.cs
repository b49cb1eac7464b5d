//---------------------------------------------------
// モンスター共通定義
//---------------------------------------------------
public class MonsterBase {
	/// <summary>
	/// The clock a monster's animation runs on (AnimCharacter.UpdateTime): the TimeMng channel
	/// number; 0 keeps the animation still.
	/// </summary>
	public enum Timer {
		Monster		= (int)TimeMng.Type.BATTLE,		// バトルの時間で動く
	}
}
