/*
 * Saves and restores monster and player-monster state in an encrypted file. The staged write has
 * two steps: cryptWrite writes the header and data to the plain "org" temp file, hashes and
 * encrypts it, and tmpCopy commits the temp files. Read decrypts and verifies into stCryptMemory,
 * and DataWrite must follow it to parse that buffer, in the field order the write used, into
 * EnemyMng, PlayerMonsterMng and MonsterStatus.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class MonsterSaveFile : LocalFileBase
{

	public MonsterSaveFile()
	{
		FileName = "dlk.dat";
		HashFileName = "dlk.hdat";
		CryptFileName = "cdlk.dat";
		HashCryptFileName = "cdlk.hdat";

		bunsanIndex = 0;
		bunsanWrite = new System.Action[2];
		bunsanWrite[0] = cryptWrite;
		bunsanWrite[1] = tmpCopy;

		// Temp files are deleted unless all FileNum of them exist, that is unless cnt is 4.
		int cnt = TmpFileCount();
		if (cnt <= FileNum-1)
		{
			TmpFileDelete();
		}


	}


	public override void Write()
	{
		if (bunsanWriteReq)
		{
			// Runs the current step and advances; with two steps, the first call encrypts and the
			// second commits, after which the request clears.
			bunsanWrite[bunsanIndex]();
			bunsanIndex++;
			if (bunsanIndex >= bunsanWrite.Length)
			{
				bunsanIndex = 0;
				bunsanWriteReq = false;
			}

		}
	}

	public override void BatWrite()
	{
		for (int i = 0; i < bunsanWrite.Length; i++)
		{
			bunsanWrite[i]();
		}
	}


	void cryptWrite()
	{


		// stWrite is set to the same writer, which monsterWrite and playerWrite receive; the using
		// closes and flushes the file before it is hashed.
		using (var w = stWrite = new BinaryWriter(MakeWriteCryptFileStream(CryptFileName)))
		{


			w.Write(LocalFileMng.GetFileVersion());
			w.Write(LocalFileMng.GetFileDebugCode());

			monsterWrite(stWrite);
			playerWrite(stWrite);

		}

		// The hash is taken from the plain data before FileEncrypt replaces it with the encrypted
		// temp file.
		if (!MakeHashCryptFile(CryptFileName, HashCryptFileName))
		{
			return;
		}


		int err = 0;
		if (!FileEncrypt(CryptFileName, ref err))
		{
			return;
		}

	}


	void tmpCopy()
    {
        TmpFileCopy();
    }


    // ファイルファイル読み込み
    public override bool Read()
    {
        bool ret = true;

        // 暗号化ファイル
        stCryptMemory = ReadCryptFile(CryptFileName, HashCryptFileName);
        // An empty buffer counts as a failed read, the same as null.
        if (stCryptMemory == null || stCryptMemory.Length<=0)
        {
            return false;
        }

        return ret;
    }


    public bool DataWrite()
    {
        bool ret = true;

		// The copy in ReadCryptFile left the position at the end, so the buffer is rewound before
		// parsing.
		stCryptMemory.Position = 0;

        using (var r = new BinaryReader(stCryptMemory))
        {

            if (!ReadFileHeader(r)) return false;

            try
            {
                monsterRead(r);
                playerRead(r);
            }
            catch (System.Exception)
            {

                ret = false;

            }


            // The buffer is used once; another DataWrite needs a fresh Read first.
            stCryptMemory.Dispose();
			stCryptMemory = null;
		}



        return ret;
    }


    /// <summary>
    /// Writes a flag Int32, 0 when there is no enemy data, else 1 followed by monster ID, HP and
    /// max HP; monsterRead reads the same layout.
    /// </summary>
    void monsterWrite( BinaryWriter st )
    {

		var ene = EnemyMng.GetEnemyDat();
		if (ene == null)
		{

			st.Write(0);
			return;
		}


		st.Write(1);
		st.Write(EnemyMng.MonsterID);
		st.Write(ene.EnemyHP.cval);
		st.Write(ene.EnemyMaxHP.cval);
	}


	void playerWrite(BinaryWriter st)
	{


		// Layout: count plus (monster, slot) pairs for the request queue, the same for the weak
		// list, four slot monsters of three Int32 each, the monster list, then the request list
		// with focus as an Int32.
		var reqPool = PlayerMonsterMng.ReqPool;

		var reqArray = new PlayerMonsterMng.ReqData[reqPool.Count];

		// Copying to an array lets the queue be indexed without dequeuing it.
		reqPool.CopyTo(reqArray, 0);

		st.Write(reqPool.Count);
		if (reqPool.Count > 0)
		{
			for (int i = 0; i < reqArray.Length; i++)
			{

				st.Write(reqArray[i].reqMonster.cval);
				st.Write(reqArray[i].reqSlot);
			}
		}


		var weakReqArray = new PlayerMonsterMng.ReqData[PlayerMonsterMng.ReqWeakPool.Count];

		PlayerMonsterMng.ReqWeakPool.CopyTo(weakReqArray, 0);

		st.Write(PlayerMonsterMng.ReqWeakPool.Count);
		if (weakReqArray.Length > 0)
		{
			for (int i = 0; i < weakReqArray.Length; i++)
			{

				st.Write(weakReqArray[i].reqMonster.cval);
				st.Write(weakReqArray[i].reqSlot);
			}
		}



		var sInfo = MonsterStatus.GetSlotMonster(0);
		st.Write(sInfo.MonsterID.cval);
		st.Write(sInfo.Level.cval);
		st.Write(sInfo.counter.cval);

		sInfo = MonsterStatus.GetSlotMonster(1);
		st.Write(sInfo.MonsterID.cval);
		st.Write(sInfo.Level.cval);
		st.Write(sInfo.counter.cval);

		sInfo = MonsterStatus.GetSlotMonster(2);
		st.Write(sInfo.MonsterID.cval);
		st.Write(sInfo.Level.cval);
		st.Write(sInfo.counter.cval);

		sInfo = MonsterStatus.GetSlotMonster(3);
		st.Write(sInfo.MonsterID.cval);
		st.Write(sInfo.Level.cval);
		st.Write(sInfo.counter.cval);


		var reqList = new List<MonsterStatus.SInfo>();
		reqList = MonsterStatus.GetMonsterList();
		st.Write(reqList.Count);
		for (int i = 0; i < reqList.Count; i++)
		{
			st.Write(reqList[i].MonsterID.cval);
			st.Write(reqList[i].Level.cval);
			st.Write(reqList[i].counter.cval);
			
		}


		// リクエストモンスター

		reqList = MonsterStatus.GetReqPool();
		st.Write(reqList.Count);
		for (int i = 0; i < reqList.Count; i++)
		{

			st.Write(reqList[i].MonsterID.cval);
			st.Write(reqList[i].Level.cval);
			st.Write((int)reqList[i].tfocus);
		}


	}


    void monsterRead(BinaryReader st)
    {
        // Each cval read from the file overwrites this random starting value before it is
        // assigned.
        var encInt = new CryptInt((int)(UnityEngine.Random.value * 1000));

		int on = st.ReadInt32();
		if (on != 0)
		{


			EnemyMng.MonsterID = st.ReadInt32();
			encInt.cval = st.ReadInt32();
			EnemyMng.EnemyHP = encInt;
			encInt.cval = st.ReadInt32();
			EnemyMng.EnemyMaxHP = encInt;

		}


	}

	void playerRead(BinaryReader st)
    {

		var encInt = new CryptInt((int)(UnityEngine.Random.value*1000));
		var reqPool = new Queue<PlayerMonsterMng.ReqData>();
		var add = new PlayerMonsterMng.ReqData();


		int Cnt = st.ReadInt32();
		if (Cnt > 0)
		{

			for (int i = 0; i < Cnt; i++)
			{
				add.reqMonster.cval = st.ReadInt32();
				add.reqSlot = st.ReadInt32();

				reqPool.Enqueue(add);
			}
		}
		PlayerMonsterMng.ReqPool = reqPool;


		var reqList = new List<PlayerMonsterMng.ReqData>();
		Cnt = st.ReadInt32();
		if (Cnt > 0)
		{

			for (int i = 0; i < Cnt; i++)
			{
				add.reqMonster.cval = st.ReadInt32();
				add.reqSlot = st.ReadInt32();
				
				reqList.Add(add);
			}
		}
		PlayerMonsterMng.ReqWeakPool = reqList;





		var sInfo = new MonsterStatus.SInfo(0,0);
		sInfo.MonsterID.cval = st.ReadInt32();
		sInfo.Level.cval = st.ReadInt32();
		sInfo.counter.cval = st.ReadInt32();
		// Only ID, level and counter are saved, so the table data for a slot is looked up again
		// from the decoded ID.
		sInfo.Data = MonsterTbl.Instance.GetData(sInfo.MonsterID.val);
		MonsterStatus.SetSlotMonster(0, sInfo);


		sInfo.MonsterID.cval = st.ReadInt32();
		sInfo.Level.cval = st.ReadInt32();
		sInfo.counter.cval = st.ReadInt32();
		sInfo.Data = MonsterTbl.Instance.GetData(sInfo.MonsterID.val);
		MonsterStatus.SetSlotMonster(1, sInfo);

		sInfo.MonsterID.cval = st.ReadInt32();
		sInfo.Level.cval = st.ReadInt32();
		sInfo.counter.cval = st.ReadInt32();
		sInfo.Data = MonsterTbl.Instance.GetData(sInfo.MonsterID.val);
		MonsterStatus.SetSlotMonster(2, sInfo);

		sInfo.MonsterID.cval = st.ReadInt32();
		sInfo.Level.cval = st.ReadInt32();
		sInfo.counter.cval = st.ReadInt32();
		sInfo.Data = MonsterTbl.Instance.GetData(sInfo.MonsterID.val);
		MonsterStatus.SetSlotMonster(3, sInfo);


		int length = st.ReadInt32();
		for (int i = 0; i < length; i++)
		{

			sInfo.MonsterID.cval = st.ReadInt32();
			sInfo.Level.cval = st.ReadInt32();
			sInfo.counter.cval = st.ReadInt32();
			MonsterStatus.AddMonsterList(sInfo.MonsterID, sInfo.Level, false);

		}


		length = st.ReadInt32();
		for (int i = 0; i < length; i++)
		{


			sInfo.MonsterID.cval = st.ReadInt32();
			sInfo.Level.cval = st.ReadInt32();
			// Focus was stored as an Int32 and is cast back to the enum.
			sInfo.tfocus = (TouchManager.Focus)st.ReadInt32();
			MonsterStatus.AddReqMonster(sInfo);
		}


		// Sorts once, after every entry has been added.
		MonsterStatus.MonsterListSort();

	}





}
