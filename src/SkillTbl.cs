/*
 * Skill table held as a lazy singleton. The first read of Instance loads the encrypted skill list
 * into a static array shared by all callers. Lookups scan that array by SkillID, and
 * UpdateSkillData patches entries in place.
 */
using UnityEngine;

public class SkillTbl
{
    private static SkillTbl s_instance;
    public static SkillTbl Instance
    {
        get
        {
            if (s_instance == null) s_instance = new SkillTbl();
            return s_instance;
        }
    }

    private SkillTbl()
    {
        this.Load();
    }

    private static SSkillData[] s_Data;
    private static SSkillData s_Default;

    public SSkillData GetDataFromIndex(int index)
    {
        return s_Data[index];
    }

    public int GetIndex(int ID)
    {
        for (int i = 0; i < s_Data.Length; i++)
        {
            if (s_Data[i].SkillID == ID) return i;
        }
        return -1;
    }

    public SSkillData GetData(int ID)
    {
        for (int i = 0; i < s_Data.Length; i++)
        {
            if (s_Data[i].SkillID == ID) return s_Data[i];
        }
        // An ID with no match returns s_Default rather than failing.
        return s_Default;
    }

    public void SetSkillData(SSkillData[] SkillData)
    {
        s_Data = SkillData;
        for (int i = 0; i < SkillData.Length; ++i)
        {
        }
    }

    public void UpdateSkillData(SSkillData[] UpdateData)
    {
        if (UpdateData == null) return;
        if (UpdateData.Length <= 0) return;

        // Only entries whose SkillID already exists are replaced. Update entries with new IDs are
        // dropped, and if the table holds a SkillID twice, both copies are overwritten.
        for (int i = 0; i < UpdateData.Length; i++)
        {
            for (int j = 0; j < s_Data.Length; j++)
            {
                if (s_Data[j].SkillID == UpdateData[i].SkillID)
                {
                    s_Data[j] = UpdateData[i];
                }
            }
        }
    }

    void Load()
    {        
        this.SetSkillData(Util.LoadFromEnctyptedJson<SSkillData[]>("Encrypted/Skill"));
        
        Debug.Log("skill load");
    }
}
