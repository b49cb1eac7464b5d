/// <summary>
/// A scrambled int that is set once by the constructor and only read afterwards. Uses the same
/// fixed transform as CryptInt; default(ConstCryptInt) reads 0.
/// </summary>
public struct ConstCryptInt
{
	private readonly int m_CVal;	// 暗号化後の値

	public ConstCryptInt(int val)
	{
		m_CVal = CryptInt.Encode(val);
	}

	public int val
	{
		get { return CryptInt.Decode(m_CVal); }
	}

	public override string ToString()
	{
		return val.ToString();
	}
}
