/*
 * Shared plumbing for save files: each subclass sets four names (plain, plain hash, encrypted,
 * encrypted hash), writes into ".tmp" files, then copies them over the real names. A SHA string of
 * the content is kept in a separate hash file and checked on read. An encrypted save is first
 * written as an "org"-prefixed plain temp file, hashed, then encrypted into the crypt temp file,
 * and the plain copy is deleted. Reading reverses this: decrypt to an "org" file, verify it
 * against its hash, copy it into a MemoryStream, delete the decrypted file. A staged write runs
 * the bunsanWrite steps in order, indexed by bunsanIndex while bunsanWriteReq is set.
 */
using System.IO;
using UnityEngine;

public class LocalFileBase
{



    // ファイルバージョン(使用しない場合は0を返す
    protected int FileVersion;
    protected string FileName;
    protected string HashFileName;
    protected string CryptFileName;
    protected string HashCryptFileName;
    protected BinaryWriter stWrite;
    protected BinaryReader stRead;
    protected FileStream fStream;
	protected MemoryStream stMemory;
	protected MemoryStream stCryptMemory;
	/// <summary>
	/// A subclass compares TmpFileCount against this to decide whether its temp files form a full
	/// set.
	/// </summary>
	protected int FileNum = 4;
	protected System.Action[] bunsanWrite;
	protected int bunsanIndex;
	/// <summary>
	/// Passed to both Hash.GetSHA when writing and Hash.VerifySHA when reading.
	/// </summary>
	protected int Streach = 1;
	protected bool bunsanWriteReq;

	public enum Error
	{
		SUCCESS = 0,
		FILENONE,
		OPENFAILED,
		WRITEFAILED,
		READFAILED
	}

	protected Error errorcode;



	public LocalFileBase()
	{



	}



	/// <summary>
	/// Restarts a staged write from its first step; a subclass's Write then runs one step per call.
	/// </summary>
	public void ReqBunsanWrite()
	{
		bunsanWriteReq = true;
		bunsanIndex = 0;
	}



	public virtual void Write() {}

	public virtual void BatWrite() {}

    public virtual bool Read() { return false; }



	/// <summary>
	/// Opens the .tmp file if present, else the real one, verifies it against the hash file and
	/// copies it into stMemory; returns null if no file exists, the hash does not match or the copy
	/// throws.
	/// </summary>
	protected MemoryStream ReadNormalFile(string filename, string hashfile)
	{

		stMemory = null;

		using (var st = MakeReadFileStream(filename))
		{

			if (st == null) return null;

			if (!VerifyHash(st, hashfile))
			{

				stMemory = null;
				return null;
			}

			stMemory = new MemoryStream();
			if( !MemoryStreamCopy(st, stMemory) )
			{
				stMemory = null;
			}
		}

		return stMemory;

	}

	/// <summary>
	/// Decrypts to an "org"-prefixed plain file, checks it against the hash file, loads it into
	/// memory, then deletes that plain file. Returns null when the hash does not match.
	/// </summary>
	protected MemoryStream ReadCryptFile(string filename, string hashfile)
	{

		stCryptMemory = null;

		int err = 0;

		// Decryption produces the "org" file that MakeReadCryptFileStream opens next; if it fails
		// there is nothing to read.
		if (!FileDecrypt(filename, ref err))
		{

			return null;
		}


		using (var st = MakeReadCryptFileStream(filename))
		{
			
			if (st == null) return null;

			stCryptMemory = new MemoryStream();
			if( !VerifyHash(st, hashfile) || !MemoryStreamCopy(st, stCryptMemory) )
			{
				stCryptMemory = null;
			}
		}

		// Runs on both a match and a mismatch, so the decrypted plain file is removed once it has
		// been opened.
		DecryptFileDelete(filename);


		return stCryptMemory;

	}

    protected FileStream MakeWriteFileStream(string filename)
    {
        // Writes always target filename.tmp; TmpFileCopy later copies it over the real file.
        fStream = new FileStream(LocalFileMng.GetFilePath(TmpFileName(filename)), FileMode.Create, FileAccess.ReadWrite);
        return fStream;
    }

	protected FileStream MakeWriteCryptFileStream(string filename)
	{
		fStream = new FileStream(LocalFileMng.GetFilePath(TmpFileName("org" + filename)), FileMode.Create, FileAccess.ReadWrite);
		return fStream;
	}


    protected FileStream MakeReadFileStream(string filename)
    {
        // A leftover .tmp file wins over the real one, so data written but not yet copied is still
        // what gets read.
        if( File.Exists(LocalFileMng.GetFilePath(TmpFileName(filename))))
        {
            fStream = File.Open(LocalFileMng.GetFilePath(TmpFileName(filename)), FileMode.Open, FileAccess.Read);
        }
        else if( File.Exists(LocalFileMng.GetFilePath(filename)))
        {
            fStream = File.Open(LocalFileMng.GetFilePath(filename), FileMode.Open, FileAccess.Read);
        }
        else
        {
            fStream = null;
        }

        return fStream;

    }

	protected FileStream MakeReadCryptFileStream(string filename)
	{
		// Only the decrypted "org" file is opened, with no .tmp lookup, because FileDecrypt writes
		// it under that exact name.
		if( File.Exists(LocalFileMng.GetFilePath("org" + filename)))
		{
			fStream = File.Open(LocalFileMng.GetFilePath("org" + filename), FileMode.Open, FileAccess.Read);
		}
		else
		{
			fStream = null;
		}

		return fStream;

	}


	protected string MakeHash(System.IO.Stream st)
	{

		return Hash.GetSHA(st, Streach);
	}

	protected bool MakeHashFile(string file, string hashfile)
	{

		bool ret = true;

		string sha = string.Empty;


		// Hashes the .tmp file just written and stores the hash string, through
		// MakeWriteFileStream, in hashfile.tmp.
		using (var st = File.Open(LocalFileMng.GetFilePath(TmpFileName(file)), FileMode.Open, FileAccess.Read))
		{

			sha = MakeHash(st);

			using (var stw = new BinaryWriter(MakeWriteFileStream(hashfile)))
			{
				stw.Write(sha);
			}
		}

		return ret;
	}


	protected bool MakeHashCryptFile(string file, string hashfile)
	{

		bool ret = true;

		string sha = string.Empty;


		// Hashes the plain "org" temp file before encryption, so the stored hash matches the plain
		// data ReadCryptFile gets back after decryption.
		using (var st = File.Open(LocalFileMng.GetFilePath(TmpFileName("org"+file)), FileMode.Open, FileAccess.Read))
		{

			sha = MakeHash(st);

			using (var stw = new BinaryWriter(MakeWriteFileStream(hashfile)))
			{
				stw.Write(sha);
			}
		}

		return ret;
	}


    protected bool VerifyHash(FileStream ifs, string hashfile)
    {
        bool ret = false;

		// Hashing starts from the beginning no matter where the caller left the stream.
		ifs.Position = 0;
        using (var st = MakeReadFileStream(hashfile))
        {

			if (st == null) return false;

            using (var r = new BinaryReader(st))
            {

                // BinaryWriter.Write(string) stored the hash length-prefixed, so ReadString reads
                // it back whole.
                string sha = r.ReadString();

                if (Hash.VerifySHA(ifs, sha, Streach))
                {
                    ret = true;
                }
            }

        }

        return ret;
    }

    protected string TmpFileName(string filename)
    {
        return filename + ".tmp";
    }

    /// <summary>
    /// Commits a write: each of the four .tmp files that exists is copied over its real name,
    /// overwriting it. The temp files themselves stay, and MakeReadFileStream keeps preferring
    /// them.
    /// </summary>
    protected void TmpFileCopy()
    {
        if (File.Exists(LocalFileMng.GetFilePath(TmpFileName(FileName))))
        {
            File.Copy(LocalFileMng.GetFilePath(TmpFileName(FileName)), LocalFileMng.GetFilePath(FileName), true);
        }

        if (File.Exists(LocalFileMng.GetFilePath(TmpFileName(HashFileName))))
        {
            File.Copy(LocalFileMng.GetFilePath(TmpFileName(HashFileName)), LocalFileMng.GetFilePath(HashFileName), true);
        }

        if (File.Exists(LocalFileMng.GetFilePath(TmpFileName(CryptFileName))))
        {
            File.Copy(LocalFileMng.GetFilePath(TmpFileName(CryptFileName)), LocalFileMng.GetFilePath(CryptFileName), true);
        }
        if (File.Exists(LocalFileMng.GetFilePath(TmpFileName(HashCryptFileName))))
        {
            File.Copy(LocalFileMng.GetFilePath(TmpFileName(HashCryptFileName)), LocalFileMng.GetFilePath(HashCryptFileName), true);
        }
    }

    protected void TmpFileDelete()
    {
        File.Delete(LocalFileMng.GetFilePath(TmpFileName(FileName)));
        File.Delete(LocalFileMng.GetFilePath(TmpFileName(HashFileName)));
        File.Delete(LocalFileMng.GetFilePath(TmpFileName(CryptFileName)));
        File.Delete(LocalFileMng.GetFilePath(TmpFileName(HashCryptFileName)));
    }

    /// <summary>
    /// Counts which of the four .tmp files exist, giving 0 to 4.
    /// </summary>
    protected int TmpFileCount()
    {
        int cnt = 0;
        if (File.Exists(LocalFileMng.GetFilePath(TmpFileName(FileName))))
        {
            cnt++;
        }
        if (File.Exists(LocalFileMng.GetFilePath(TmpFileName(HashFileName))))
        {
            cnt++;
        }
        if (File.Exists(LocalFileMng.GetFilePath(TmpFileName(CryptFileName))))
        {
            cnt++;
        }
        if (File.Exists(LocalFileMng.GetFilePath(TmpFileName(HashCryptFileName))))
        {
            cnt++;
        }

        return cnt;
    }

    protected bool FileEncrypt(string filename, ref int errorcode)
    {

		 bool ret = true;

		// Input is the plain "org" temp file and output overwrites filename.tmp; the plain input
		// is deleted only when Crypt.FileEncrypt reports success.
		using (var ifs = File.Open(LocalFileMng.GetFilePath(TmpFileName("org" + filename)), FileMode.Open, FileAccess.Read))
        {

            using (var ofs = new FileStream(LocalFileMng.GetFilePath(TmpFileName(filename)), FileMode.Create, FileAccess.Write))
            {

				if( !Crypt.FileEncrypt(ifs, ofs, ref errorcode ) )
				{


					ret = false;
				}
			}

        }

		if (ret)
		{

			File.Delete(LocalFileMng.GetFilePath(TmpFileName("org" + filename)));
		}

		return ret;
	}

	protected bool FileDecrypt(string filename, ref int errorcode)
	{

		bool ret = true;

		// Reads the encrypted file, .tmp first, and writes the plain result to "org" plus
		// filename, without a .tmp suffix.
		using (var ifs = MakeReadFileStream(filename))
		{

			if (ifs == null) return false;

			using (var ofs = new FileStream(LocalFileMng.GetFilePath("org" + filename), FileMode.Create, FileAccess.Write))
			{
				if (ofs == null) return false;

				if (!Crypt.FileDecrypt(ifs, ofs, ref errorcode))
				{

					ret = false;
				}
			}

		}
		return ret;
	}

	protected void DecryptFileDelete(string filename)
	{
		File.Delete(LocalFileMng.GetFilePath("org" + filename));
	}

	protected bool MemoryStreamCopy(FileStream ifs, MemoryStream mem)
	{
		bool ret = true;

		byte[] buf = new byte[4096];

		try
		{
			//fs.Positionを先頭に移動しておかないと、途中から保存される場合がある
			ifs.Position = 0;

			int readCount;
			while ((readCount = ifs.Read(buf, 0, 4096)) > 0)
			{
				mem.Write(buf, 0, readCount);
			}
		}
		catch (System.Exception)
		{

			ret = false;
		}

		return ret;
	}

    /// <summary>
    /// Reads the first header Int32 into FileVersion and compares it with LocalFileMng's version;
    /// with the current version 14, a file marked 13 gives -1, 15 gives 1 and 14 gives 0.
    /// </summary>
    protected int CheckFileVersion(BinaryReader rd)
    {

        int ret = 0;       // 0:読み込み可能, -1:older version, 1:dirty

        int fileVer = rd.ReadInt32();
        FileVersion = fileVer;
        if (fileVer > LocalFileMng.GetFileVersion())
        {
            ret = 1;
        }
        else if( fileVer < LocalFileMng.GetFileVersion())
		{
			ret = -1;
		}

        return ret;

    }

	/// <summary>
	/// Reads the second header Int32; any positive value counts as debug. Writers store
	/// GetFileDebugCode here, which returns 0.
	/// </summary>
	protected bool IsDebugFile(BinaryReader rd)
	{
		bool ret = false;
		int val = rd.ReadInt32();

		if (val > 0)
		{
			ret = true;
		}

		return ret;
	}

	/// <summary>
	/// Consumes both header Int32s, leaving the reader at the start of the data; the result is true
	/// for any values read.
	/// </summary>
	protected bool ReadFileHeader(BinaryReader rd)
	{

		int err = CheckFileVersion(rd);
		bool flg = IsDebugFile(rd);

		return true;

	}

	/// <summary>
	/// Removes the temp files, the four committed files and the decrypted "org" crypt file.
	/// </summary>
	public void DeleteFile()
	{
		TmpFileDelete();
		File.Delete(LocalFileMng.GetFilePath(FileName));
		File.Delete(LocalFileMng.GetFilePath(HashFileName));
		File.Delete(LocalFileMng.GetFilePath(CryptFileName));
		File.Delete(LocalFileMng.GetFilePath(HashCryptFileName));
		File.Delete(LocalFileMng.GetFilePath("org" + CryptFileName));
	}


}
