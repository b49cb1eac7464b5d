/*
 * Holds the player's profile as one process-wide object created in a static initializer, reachable
 * only through static properties that read and write its private fields. SMonster pairs a monster
 * ID with its level, and the MonsterList getter hands out the live list, so changes made through
 * it are seen by every caller.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BCProfile {
	private static BCProfile instance = new BCProfile ();

	/// <summary>
	/// Starts empty; the title sequence treats an empty name as not yet chosen.
	/// </summary>
	private String name = string.Empty;
	private int group;
	private CryptInt plLevel;	//Player Level
	private CryptInt stage;//clearstage
	private CryptInt enemyLv;//Enemy Level up
	private CryptInt coinNum;
	private CryptInt buyCoinNum;

	private List<SMonster> myMonsterList;

	public struct SMonster{
		public CryptInt MonsterID;
		public CryptInt Level;
		public SMonster (CryptInt mid, CryptInt level){
			MonsterID = mid;
			Level = level;
		}
	};

	private bool isDatabaseRecover;
	private bool isCompletedDbRecover;

	/// <summary>
	/// Both recovery flags start false and the monster list starts empty rather than null.
	/// </summary>
	private BCProfile(){
		isDatabaseRecover = false;
		isCompletedDbRecover = false;
		myMonsterList = new List<SMonster> ();
	}

	public static String Name{
		get{ return instance.name; }
		set{ instance.name = value; }
	}
	public static CryptInt PlayerLevel{
		get{ return instance.plLevel; }
		set{ instance.plLevel = value; }
	}
	public static CryptInt Stage{
		get{ return instance.stage; }
		set{ instance.stage = value; }
	}
	public static CryptInt EnemyLv{
		get{ return instance.enemyLv; }
		set{ instance.enemyLv = value; }
	}
	public static CryptInt CoinNum{
		get{ return instance.coinNum; }
		set{ instance.coinNum = value; }
	}
	public static CryptInt BuyCoinNum{
		get{ return instance.buyCoinNum; }
		set{ instance.buyCoinNum = value; }
	}
	public static bool DatabaseRecover{
		get{ return instance.isDatabaseRecover; }
		set{ instance.isDatabaseRecover = value; }
	}
	public static bool CompletedDbRecover {
		get{ return instance.isCompletedDbRecover; }
		set{ instance.isCompletedDbRecover = value; }
	}

	public static List<SMonster> MonsterList{
		get{ return instance.myMonsterList; }
		set{ instance.myMonsterList = value; }
	}
		
}
