using System;

/// <summary>
/// An int kept in memory and in save files only in a scrambled form (cval). The transform is
/// fixed: the same val gives the same cval in every instance and every run, so saved cvals load
/// back and two cvals compare equal exactly when their vals do. cval 0 is val 0, so a fresh
/// default(CryptInt) reads 0. A struct: assigning copies the value.
/// </summary>
public struct CryptInt
{
	// 変換用の定数(奇数であること:乗算を逆算できるように)
	private const uint MUL = 0x2C1B3C6Du;
	private const int ROT = 13;
	private static readonly uint MUL_INV = calcInverse(MUL);

	private int m_CVal;		// 暗号化後の値

	public CryptInt(int val)
	{
		m_CVal = Encode(val);
	}

	/// <summary>
	/// The plain value. Reading decodes cval, writing stores the encoded form.
	/// </summary>
	public int val
	{
		get { return Decode(m_CVal); }
		set { m_CVal = Encode(value); }
	}

	/// <summary>
	/// The stored (scrambled) form, as written to and read from save files.
	/// </summary>
	public int cval
	{
		get { return m_CVal; }
		set { m_CVal = value; }
	}

	public override string ToString()
	{
		return val.ToString();
	}

	//------------------------------------------------------------------------
	// 変換 (0 は 0 のまま、全単射)
	//------------------------------------------------------------------------
	internal static int Encode(int val)
	{
		unchecked
		{
			uint x = (uint)val;
			x *= MUL;
			x = (x << ROT) | (x >> (32 - ROT));
			x ^= x >> 16;
			return (int)x;
		}
	}

	internal static int Decode(int cval)
	{
		unchecked
		{
			uint x = (uint)cval;
			x ^= x >> 16;
			x = (x >> ROT) | (x << (32 - ROT));
			x *= MUL_INV;
			return (int)x;
		}
	}

	// 奇数 a の 2^32 を法とする逆数 (ニュートン法)
	private static uint calcInverse(uint a)
	{
		unchecked
		{
			uint inv = a;
			for (int i = 0; i < 5; ++i)
			{
				inv *= 2u - a * inv;
			}
			return inv;
		}
	}
}
