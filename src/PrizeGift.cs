/*
 * Spawns a batch of prize items. It plays coin effect 3 and requests between 3 and 6 items from
 * MedalMng, depending on the gift upgrade level.
 */
using UnityEngine;

// ちょっとした景品付与
public class PrizeGift : MonoBehaviour {

	private int createPrize = 3;

    public void MakePrizeGift(){
        CoinEffect.Instance().Init(3);
        createPrize = 3;
        // Levels 1 to 3 give 4 items, 4 and 5 give 5, and 6 and 7 give 6. Level 0 or any other
        // value keeps 3.
        switch(MonsterStatus.GiftUpLevel()){
            case 1:
            case 2:
            case 3: createPrize=4; break;
            case 4:case 5: createPrize=5; break;
            case 6:case 7: createPrize=6; break;
        }
        for (int i=0; i<createPrize; i++) {
            MedalMng.ReqPrizeItem();
        }
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
