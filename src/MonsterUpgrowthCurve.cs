/*
 * One growth curve row: an ID, a curve type and nine step values.
 */
using UnityEngine;

// --------------------------------------------------------------- //
// モンスター成長カーブデータ
// --------------------------------------------------------------- //
public class MonsterUpgrowthCurve{
    public int ID;                  //    id
    public int CurveType;			//    Curve

    public double Step1;                //    step1
    public double Step2;                //    step2
    public double Step3;                //    step3
    public double Step4;                //    step4
    public double Step5;                //    step5
    public double Step6;                //    step6
    public double Step7;                //    step7
    public double Step8;                //    step8
    public double Step9;                //    step9

    public double[] Step{
        get{
            // Builds a new 12-entry array on each call. Index 0 is 0, indices 1 to 9 are Step1 to
            // Step9, and indices 10 and 11 are both 1.0, so the array always starts at 0 and ends
            // at 1.0 whatever the row holds.
            double[] tmpStep = {0, Step1, Step2, Step3, Step4, Step5, Step6, Step7, Step8, Step9, 1.0, 1.0};
            return tmpStep;
        }
    }
};
