/*
 * Keeps a static array of OpNameData set by SetData and looks up rows by ID with a linear scan,
 * where the first matching row wins. Lookups give null or -1 when the array is unset or the ID is
 * absent, and Count is 0 while unset.
 */
using System;
using UnityEngine;

public class OpHeadNameTbl
{
	static OpNameData[]	s_Data = null;
	
	public OpHeadNameTbl() {}

	public static void	SetData(OpNameData[] Data)
	{
		s_Data = Data;
	}

	public static	OpNameData GetData(int ID)
	{
		if (s_Data == null) return null;
		for (int i = 0; i < s_Data.Length; i++) {
			if (s_Data[i].ID == ID){
				return s_Data[i];
			}
		}
		return null;
	}

	public static	string GetName(int ID)
	{
		if (s_Data == null) return null;
		for (int i = 0; i < s_Data.Length; i++) {
			if (s_Data[i].ID == ID){
				return s_Data[i].Name;
			}
		}
		return null;
	}

	public static int GetIndex(int ID)
	{
		if (s_Data == null) return -1;
		for (int i = 0; i < s_Data.Length; i++) {
			if (s_Data[i].ID == ID){
				return i;
			}
		}
		return -1;
	}

	public static OpNameData GetDataFormIndex(int Index)
	{
		// No checks here: Index must be 0 to Count - 1 and SetData must have run.
		return s_Data[Index];
	}
	
	public static int Count {
		get
		{
			if (s_Data == null) return 0;
			return s_Data.Length;
		}
	}
}
