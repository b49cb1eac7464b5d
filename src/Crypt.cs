using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The cipher of the save files and of the tables under Resources/Encrypted/: AES-256-CBC with
/// PKCS7 padding, then HMAC-SHA256 over IV and ciphertext. Output layout:
/// [16-byte random IV][ciphertext][32-byte HMAC]. Both keys are the project's own, derived in
/// code from a passphrase. Decrypt checks the HMAC before writing anything, so a changed or cut
/// input fails with a code and leaves the output untouched.
/// Streams are read from their current position to the end and written at their current
/// position; they are flushed but never closed.
/// </summary>
public class Crypt
{
	// エラーコード (errorcode に返す値、成功は 0)
	public const int ERR_LENGTH = 2;	// 長さ不正 (IV+HMAC に満たない、ブロック境界でない)
	public const int ERR_VERIFY = 3;	// HMAC 不一致 (改ざん・破損・別の鍵)
	public const int ERR_PADDING = 4;	// 復号失敗 (パディング不正)
	public const int ERR_IO = 5;		// 読み書き中の例外

	private const int IV_SIZE = 16;
	private const int MAC_SIZE = 32;
	private const int BLOCK_SIZE = 16;

	// 鍵の元になる文字列 (プロジェクト独自)
	private const string PASSPHRASE = "CoinPusher.LocalSave.v1";

	private static readonly byte[] s_EncKey = deriveKey("enc");
	private static readonly byte[] s_MacKey = deriveKey("mac");

	//------------------------------------------------------------------------
	// ファイル (先頭から全体を処理)
	//------------------------------------------------------------------------
	public static bool FileEncrypt(FileStream ifs, FileStream ofs, ref int errorcode)
	{
		ifs.Position = 0;
		return Encrypt(ifs, ofs, ref errorcode);
	}

	public static bool FileDecrypt(FileStream ifs, FileStream ofs, ref int errorcode)
	{
		ifs.Position = 0;
		return Decrypt(ifs, ofs, ref errorcode);
	}

	//------------------------------------------------------------------------
	// ストリーム
	//------------------------------------------------------------------------
	public static bool Encrypt(Stream input, Stream output, ref int errorcode)
	{
		errorcode = 0;
		try
		{
			byte[] plain = readAll(input);
			byte[] iv = new byte[IV_SIZE];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(iv);
			}
			byte[] body;
			using (Aes aes = Aes.Create())
			using (ICryptoTransform enc = aes.CreateEncryptor(s_EncKey, iv))
			{
				body = enc.TransformFinalBlock(plain, 0, plain.Length);
			}
			output.Write(iv, 0, IV_SIZE);
			output.Write(body, 0, body.Length);
			output.Write(calcMac(iv, body), 0, MAC_SIZE);
			output.Flush();
			return true;
		}
		catch (IOException)
		{
			errorcode = ERR_IO;
			return false;
		}
	}

	public static bool Decrypt(Stream input, Stream output, ref int errorcode)
	{
		errorcode = 0;
		try
		{
			byte[] data = readAll(input);
			int bodyLen = data.Length - IV_SIZE - MAC_SIZE;
			if (bodyLen < BLOCK_SIZE || (bodyLen % BLOCK_SIZE) != 0)
			{
				errorcode = ERR_LENGTH;
				return false;
			}
			byte[] iv = new byte[IV_SIZE];
			byte[] body = new byte[bodyLen];
			byte[] mac = new byte[MAC_SIZE];
			Buffer.BlockCopy(data, 0, iv, 0, IV_SIZE);
			Buffer.BlockCopy(data, IV_SIZE, body, 0, bodyLen);
			Buffer.BlockCopy(data, IV_SIZE + bodyLen, mac, 0, MAC_SIZE);

			// 改ざんチェック (復号より先)
			if (!CryptographicOperations.FixedTimeEquals(calcMac(iv, body), mac))
			{
				errorcode = ERR_VERIFY;
				return false;
			}
			byte[] plain;
			using (Aes aes = Aes.Create())
			using (ICryptoTransform dec = aes.CreateDecryptor(s_EncKey, iv))
			{
				plain = dec.TransformFinalBlock(body, 0, bodyLen);
			}
			output.Write(plain, 0, plain.Length);
			output.Flush();
			return true;
		}
		catch (CryptographicException)
		{
			errorcode = ERR_PADDING;
			return false;
		}
		catch (IOException)
		{
			errorcode = ERR_IO;
			return false;
		}
	}

	//------------------------------------------------------------------------
	// 内部処理
	//------------------------------------------------------------------------
	// 用途別の 32 バイト鍵 : SHA-256(用途 + ":" + PASSPHRASE)
	private static byte[] deriveKey(string purpose)
	{
		using (SHA256 sha = SHA256.Create())
		{
			return sha.ComputeHash(Encoding.UTF8.GetBytes(purpose + ":" + PASSPHRASE));
		}
	}

	private static byte[] calcMac(byte[] iv, byte[] body)
	{
		using (HMACSHA256 hmac = new HMACSHA256(s_MacKey))
		{
			hmac.TransformBlock(iv, 0, iv.Length, null, 0);
			hmac.TransformFinalBlock(body, 0, body.Length);
			return hmac.Hash;
		}
	}

	private static byte[] readAll(Stream st)
	{
		using (MemoryStream mem = new MemoryStream())
		{
			st.CopyTo(mem);
			return mem.ToArray();
		}
	}
}
