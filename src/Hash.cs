using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// SHA-256 of save files for their hash files. The stream is read from its current position to
/// its end and left open there (callers rewind first when they need the whole file).
/// </summary>
public class Hash
{
	/// <summary>
	/// Lower-case hex SHA-256 of the rest of the stream. stretch is the number of hash rounds:
	/// 1 (or less) is the plain SHA-256 of the data, each round above that hashes the previous
	/// 32-byte digest again.
	/// </summary>
	public static string GetSHA(Stream st, int stretch)
	{
		using (SHA256 sha = SHA256.Create())
		{
			byte[] digest = sha.ComputeHash(st);

			// ストレッチング
			for (int i = 1; i < stretch; ++i)
			{
				digest = sha.ComputeHash(digest);
			}

			return toHex(digest);
		}
	}

	/// <summary>
	/// True when GetSHA of the rest of the stream with the same stretch equals sha.
	/// </summary>
	public static bool VerifySHA(FileStream st, string sha, int stretch)
	{
		return GetSHA(st, stretch) == sha;
	}

	private static string toHex(byte[] data)
	{
		StringBuilder sb = new StringBuilder(data.Length * 2);
		for (int i = 0; i < data.Length; ++i)
		{
			sb.Append(data[i].ToString("x2"));
		}
		return sb.ToString();
	}
}
