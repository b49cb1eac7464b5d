/*
 * Holds one shared array of monster growth curves, loaded from the encrypted "Encrypted/Growth"
 * JSON when the singleton is first built or replaced through SetUpgrowthCurve, and GetCurve scans
 * it by ID.
 */
using UnityEngine;

public class MonsterUpgrowthCurveTbl
{
    private static MonsterUpgrowthCurveTbl instance;
    private MonsterUpgrowthCurveTbl()
    {
        LoadData();
    }
    public static MonsterUpgrowthCurveTbl Instance
    {
        get 
        {
            // The constructor reloads the file, so the first Instance access overwrites any array
            // passed to SetUpgrowthCurve before it.
            if (instance == null)
            {
                instance = new MonsterUpgrowthCurveTbl();
            }
            return instance; 
        }
    }
    /// <summary>
    /// 获得成长曲线数组
    /// </summary>
    public static void SetUpgrowthCurve(MonsterUpgrowthCurve[] Data)
    {
        s_Curve = Data;
    }
    /// <summary>
    /// 得到对应成长曲线
    /// </summary>
    public static MonsterUpgrowthCurve GetCurve(int ID)
    {
        // s_Curve must be set first, through Instance or SetUpgrowthCurve, or reading Length
        // throws. The first entry with a matching ID wins, so later duplicates are never returned.
        for (int i = 0; i < s_Curve.Length; i++ )
        {
            if (s_Curve[i].ID == ID)
            {
                return s_Curve[i];
            }
        }
        // An unknown ID gives null, so callers must check.
        return null;


    }
    private void LoadData()
    {
        s_Curve = Util.LoadFromEnctyptedJson<MonsterUpgrowthCurve[]>("Encrypted/Growth");

    }
    private void DebugPrint()
    {
        for (int i  = 0; i < s_Curve.Length;i++ )
        {
            Debug.Log("ID: " + s_Curve[i].ID);
            Debug.Log("Step1: " + s_Curve[i].Step1);
            Debug.Log("Step2: " + s_Curve[i].Step2);
            Debug.Log("Step3: " + s_Curve[i].Step3);
            Debug.Log("Step4: " + s_Curve[i].Step4);
            Debug.Log("Step5: " + s_Curve[i].Step5);
            Debug.Log("Step6: " + s_Curve[i].Step6);
            Debug.Log("Step7: " + s_Curve[i].Step7);
            Debug.Log("Step8: " + s_Curve[i].Step8);
            Debug.Log("Step9: " + s_Curve[i].Step9);




        }


    }


    
    /// <summary>
    /// Being static, it is the one array that the instance and the static methods share.
    /// </summary>
    static MonsterUpgrowthCurve[] s_Curve = null;
}
