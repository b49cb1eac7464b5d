/// <summary>
/// A scrambled int with a key of its own (the ranking point). cval is the CryptInt transform of
/// val xor ckey. Setting cval or ckey stores it as given without re-encoding, so a saved cval and
/// ckey pair set in either order gives back the saved val. A struct; default(NetCryptInt) reads 0.
/// </summary>
public struct NetCryptInt
{
	private int m_CVal;		// 暗号化後の値
	private int m_CKey;		// 暗号キー
	private string m_Tag;	// デバッグ用の名前(値には影響しない)

	public NetCryptInt(int val, int key)
	{
		m_CKey = key;
		m_CVal = CryptInt.Encode(val ^ key);
		m_Tag = null;
	}

	public NetCryptInt(int val, int key, string tag)
	{
		m_CKey = key;
		m_CVal = CryptInt.Encode(val ^ key);
		m_Tag = tag;
	}

	/// <summary>
	/// The plain value, decoded with the current ckey. Writing encodes with the current ckey.
	/// </summary>
	public int val
	{
		get { return CryptInt.Decode(m_CVal) ^ m_CKey; }
		set { m_CVal = CryptInt.Encode(value ^ m_CKey); }
	}

	/// <summary>
	/// The stored (scrambled) form, saved together with ckey.
	/// </summary>
	public int cval
	{
		get { return m_CVal; }
		set { m_CVal = value; }
	}

	/// <summary>
	/// The key. Setting it keeps cval as it is (val then reads through the new key).
	/// </summary>
	public int ckey
	{
		get { return m_CKey; }
		set { m_CKey = value; }
	}

	public override string ToString()
	{
		return val.ToString();
	}
}
