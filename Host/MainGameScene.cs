// Scene "MainGame": the medal board, the battle, the game screen and its windows. Each part is
// built by its own file, in this order (later parts find earlier ones by name).
namespace Host
{
	public static class MainGameScene
	{
		public static void Build()
		{
			Common.Managers();
			MainGameMisc.Build();
			MainGameHud.Build();
			MainGameMonsters.Build();
			MainGameBoard.Build();
			MainGameBattle.Build();
			MainGameShop.Build();
			MainGameRanking.Build();
		}
	}
}
