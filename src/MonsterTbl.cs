/*
 * Monster lookup table built lazily as a singleton. The first read of Instance or Count runs the
 * constructor, which parses the MonsterBaseTbl CSV into per-type placement data, loads the
 * encrypted monster list and brings up the growth-curve table. Both arrays are static, so every
 * caller shares them, and SetMonsterData replaces the whole monster list. Lookups scan linearly by
 * ID, and GetBaseStateData turns a level into attack stats by interpolating along the monster's
 * growth curve.
 */
using UnityEngine;
using System.Collections;

public class MonsterTbl
{
    private static MonsterTbl s_instance = null;
    public static MonsterTbl Instance
    {
        get
        {
            if (s_instance == null) s_instance = new MonsterTbl();
            return s_instance;
        }
    }

    public static int Count
    {
        get
        {
            // Creating the instance here runs the load, so Count reflects loaded data even when
            // Instance was never read.
            if (s_instance == null) s_instance = new MonsterTbl();

            if (s_Data == null) return 0;
            return s_Data.Length;
        }
    }
    private static MonsterData[] s_Data;
    public void SetMonsterData(MonsterData[] Data)
    {
        s_Data = Data;

    }
    private static MonsterBaseData[] s_BaseData;

    private MonsterTbl()
    {
        LoadBaseData();
    }

    private void LoadBaseData()
    {
        //monster base data
        TextAsset oTextAsset = (TextAsset)Resources.Load("MonsterBaseTbl");
        System.Collections.ArrayList csvArrayList = CSVReader.CsvToArrayList(oTextAsset.text);
        s_BaseData = new MonsterBaseData[csvArrayList.Count];

        for (int index = 0; index < csvArrayList.Count; index++)
        {
            // Each row needs at least seven numeric columns, read in this fixed order. The table
            // writes decimals with '.', whatever the device's region.
            ArrayList rowElement = (ArrayList)csvArrayList[index];
            s_BaseData[index] = new MonsterBaseData();
            s_BaseData[index].BaseY = float.Parse((string)rowElement[0], System.Globalization.CultureInfo.InvariantCulture);
            s_BaseData[index].PlayerRadius = float.Parse((string)rowElement[1], System.Globalization.CultureInfo.InvariantCulture);
            s_BaseData[index].CameraRadius = float.Parse((string)rowElement[2], System.Globalization.CultureInfo.InvariantCulture);
            s_BaseData[index].ShadowScale = float.Parse((string)rowElement[3], System.Globalization.CultureInfo.InvariantCulture);
            s_BaseData[index].EnemyBaseY = float.Parse((string)rowElement[4], System.Globalization.CultureInfo.InvariantCulture);
            s_BaseData[index].EnemyScale = float.Parse((string)rowElement[5], System.Globalization.CultureInfo.InvariantCulture);
            s_BaseData[index].EnemyShadowScale = float.Parse((string)rowElement[6], System.Globalization.CultureInfo.InvariantCulture);
        }

        this.SetMonsterData(Util.LoadFromEnctyptedJson<MonsterData[]>("Encrypted/Monster"));

        // Reading Instance constructs the growth-curve table now, during this load, rather than on
        // its first use.
        MonsterUpgrowthCurveTbl UCurveTbl = MonsterUpgrowthCurveTbl.Instance;
    }


    /// <summary>
    /// Returns the first entry whose ID matches, or null when nothing matches or no data is set.
    /// </summary>
    public MonsterData GetData(int ID)
    {
        if (s_Data == null) return null;
        for (int i = 0; i < s_Data.Length; i++)
        {
            if (s_Data[i].ID == ID) return s_Data[i];
        }
        return null;
    }

    public MonsterBaseState GetBaseStateData(int ID, int Level)
    {
        // The ID must exist: an unknown ID gives null here, and the next line then throws.
        MonsterData MonsteData = this.GetData(ID);

        if (MonsteData.MaxLV < Level) Level = MonsteData.MaxLV;

        MonsterBaseState BaseState = new MonsterBaseState();
        double[] UpgrowthCurve = MonsterUpgrowthCurveTbl.GetCurve(MonsteData.UpgrowthType).Step;
        // Maps the level onto a 0 to 10 position along the curve. With MaxLV 50, level 25 gives
        // 5.0, which is exactly Step[5]. Level 50 gives 10.0, which reads Step[10] and Step[11],
        // so a curve needs at least 12 steps.
        float MaxLevelRate = 10f * Level / MonsteData.MaxLV;

        if (Level == 1)
        {
            MaxLevelRate = 0f;
        }
        else if (MaxLevelRate < 1)
        {
            // Below position 1, the position is recomputed from Level - 1 and then scaled up by
            // one level's share. With MaxLV 50, level 3 gives 0.4, then 0.4 + 0.2 × 0.4 = 0.48,
            // which blends Step[0] and Step[1].
            MaxLevelRate = (10f * (Level - 1) / MonsteData.MaxLV);
            MaxLevelRate += (10f / MonsteData.MaxLV) * MaxLevelRate;
        }

        int BeforeStepIndex = Mathf.FloorToInt(MaxLevelRate);
        // The fractional part weights the following step, giving linear interpolation between
        // neighbouring steps.
        float AfterWeight = MaxLevelRate - BeforeStepIndex;


        int AfterStepIndex = BeforeStepIndex + 1;
        float BeforeStep = (float)UpgrowthCurve[BeforeStepIndex];
        float AfterStep = (float)UpgrowthCurve[AfterStepIndex];
        float UpgrowthPower = BeforeStep + (AfterStep - BeforeStep) * AfterWeight;

        BaseState.Level = Level;

        // A growth power of 0 keeps the base value and 1 reaches the max value; results are
        // floored to whole numbers.
        BaseState.AtkBase = Mathf.Floor(MonsteData.AtkBase + (MonsteData.MaxAtkBase - MonsteData.AtkBase) * UpgrowthPower);
        BaseState.WeakAtkBase = Mathf.Floor(MonsteData.WeakAtkBase + (MonsteData.MaxWeakAtkBase - MonsteData.WeakAtkBase) * UpgrowthPower);

        return BaseState;
    }

    public int GetIndex(int ID)
    {
        if (s_Data == null) return -1;
        for (int i = 0; i < s_Data.Length; i++)
        {
            if (s_Data[i].ID == ID) return i;
        }
        return -1;
    }

    public MonsterData GetDataFormIndex(int Index)
    {
        return s_Data[Index];
    }

    public MonsterBaseData GetBaseData(int ID)
    {
        MonsterData MonsteData = this.GetData(ID);
        if (MonsteData.IsBoss)
            return s_BaseData[MonsteData.BaseType + 6];//monsterBaseTbl 테이블 구성상 보스는 6부터 시작한다.
        return s_BaseData[MonsteData.BaseType];
    }

    public string GetMonsterName(int ID, int HeadID, int TailID)
    {
        if (s_Data == null) return "UnKnown";
        for (int i = 0; i < s_Data.Length; i++)
        {
            if (s_Data[i].ID == ID)
            {
                string Name = string.Empty;
                // Negative head or tail IDs leave that affix off, so passing -1 for both gives the
                // plain name.
                if (0 <= HeadID) Name += OpHeadNameTbl.GetName(HeadID);
                Name += s_Data[i].Name;
                if (0 <= TailID) Name += OpTailNameTbl.GetName(TailID);
                return Name;
            }
        }
        return "UnKnown";
    }

    public string GetMonsterNameFromIndex(int index, int HeadID, int TailID)
    {
        string Name = string.Empty;
        if (s_Data == null) return Name;

        if (0 <= HeadID) Name += OpHeadNameTbl.GetName(HeadID);
        Name += s_Data[index].Name;
        // Unlike GetMonsterName, this wraps the tail name in double quotes, and missing data
        // yields an empty string rather than "UnKnown".
        if (0 <= TailID) Name = Name + "\"" + OpTailNameTbl.GetName(TailID) + "\"";

        return Name;
    }

    public System.Collections.Generic.List<int> GetRarityList(int rarity)
    {
        System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
        // Returns matching IDs in table order; the monster list must be loaded before this is
        // called.
        for(int i = 0; i < s_Data.Length; i++)
        {
            if(s_Data[i].Rarity == rarity)
            {
                list.Add(s_Data[i].ID);
            }
        }
        return list;
    }
}
