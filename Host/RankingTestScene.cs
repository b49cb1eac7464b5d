// Scene "RankingTest" (the debug overlay's "Ranking"): RankingTest's canvases and its panels, each
// a holder with its button (create user also has the name field), the user info text, and the
// managers (kept ones from MainGame stay; these copies then destroy themselves).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class RankingTestScene
	{
		public static void Build()
		{
			Common.Managers();
			MainGameRanking.Manager();

			GameObject debug = Make.Canvas("DebugCanvas");
			GameObject view = Make.Canvas("RankingViewCanvas");
			GameObject bonus = Make.Canvas("EventBonusInfoViewCanvas");
			Make.Root("RankingTest").Add<RankingTest>(t =>
			{
				t.debugCanvas = debug.GetComponent<Canvas>();
				t.rankingViewCanvas = view.GetComponent<Canvas>();
				t.eventBonusInfoViewCanvas = bonus.GetComponent<Canvas>();
				t.createUserInfo = debug.At("CreateUserInfo");
				t.createUserInfo.At("InputField").Input();
				Panel(t.createUserInfo, "Create user");
				t.deleteData = Panel(debug.At("DeleteData"), "Delete data");
				t.entryRanking = Panel(debug.At("EntryRanking"), "Entry");
				t.finishRanking = Panel(debug.At("FinishRanking"), "Finish");
				t.createDummyUser = Panel(debug.At("CreateDummyUser"), "Send dummy users");
				t.back = Panel(debug.At("Back"), "Back");
				t.userInfo = debug.At("UserInfo");
				t.userInfo.Text();
				t.rankingUI = MainGameRanking.RankingUIPrefab();
			});
		}

		static GameObject Panel(GameObject holder, string label)
		{
			holder.At("Button").Button(label);
			return holder;
		}
	}
}
