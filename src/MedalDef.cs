//---------------------------------------------------
// メダル定義
//---------------------------------------------------
public class MedalDef {
	/// <summary>
	/// Kinds of medal that never pay when pocketed. They lie outside the SaveType codes 0-7, so no
	/// saved medal takes them.
	/// </summary>
	public enum MedalType {
		Miss		= 100,
		BombMiss	= 101,
	}
}
