// The medal board (J8-J13, the board's part of J6 and the values J14 shows), run through the
// start's scene builders in scene MainGame: touches on the board, hits into the pockets, and what
// the HUD then shows.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	/// <summary>
	/// Each test builds its own World on scene MainGame and drives it through script commands
	/// passed to Run. It checks what the HUD shows through Shown, and reads the managers' static
	/// state directly.
	/// </summary>
	public class BoardTests
	{
		/// <summary>
		/// A screen point inside the throwing box. The test at 433 touches y 100 instead, outside
		/// the box, and that touch throws nothing.
		/// </summary>
		const string Touch = "touch 360 900";

		/// <summary>MainGame started on a new save, the first layout made.</summary>
		static World Game(string data = null)
		{
			// A null data path starts a new save. The one-second wait lets the first layout of
			// medals and towers be built before a test acts.
			World w = new World("MainGame", data);
			w.Run("wait 1");
			return w;
		}

		/// <summary>
		/// The medal parent's children are copied into an array. Later frames add and destroy
		/// medals, so a test can compare one snapshot with a later one (Except at 409) without the
		/// collection changing under it.
		/// </summary>
		static Transform[] Board() { return MedalMng.GetMedalParent().Cast<Transform>().ToArray(); }
		/// <summary>Medals of a prefab on the board (a shower drops the team's monster medals too, 2 %).</summary>
		static int Count(string prefab) { return Board().Count(t => t.name == prefab + "(Clone)"); }
		/// <summary>
		/// Makes a prize straight through CreateRequestItem, without the pocket chain. Callers run
		/// a frame before they hit it by its clone name.
		/// </summary>
		static GameObject Item(MedalMng.EReqType type, int index)
		{
			return MedalMng.CreateRequestItem(new MedalMng.SRequestDat { Type = type, Index = index });
		}
		/// <summary>
		/// Invokes a non-public, parameterless instance method by name through reflection. The
		/// result comes back boxed, so callers cast it. If the name is wrong, GetMethod returns
		/// null and Invoke throws NullReferenceException.
		/// </summary>
		static object Call(object target, string method)
		{
			return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
		}

		//------------------------------------------------------------ J8 shoot
		[Fact]
		public void TouchOnTheBoardSpendsACoinAndThrowsAMedalOntoThePusher()
		{
			using (World w = Game())
			{
				// A new save starts with 500 coins and 5 in stock; one touch takes each down by
				// one.
				Assert.Equal("500", w.Shown(Hud + "uig_top/txt_coin"));
				Assert.Equal("5", w.Shown(Hud + "uig_top/txt_stock"));
				Transform[] before = Board();
				w.Run(Touch);
				Assert.Equal("499", w.Shown(Hud + "uig_top/txt_coin"));
				Assert.Equal("4", w.Shown(Hud + "uig_top/txt_stock"));
				// Except against the snapshot taken before the touch isolates the thrown medal.
				// Single fails if the touch made no medal or more than one.
				Transform shot = Board().Except(before).Single();
				Assert.Equal("Medal(Clone)", shot.name);
				w.Run("wait 1");
				// stopped by the pusher (Medal.pusherRay), on its top, still on the board
				Assert.True(shot);
				// After one second the medal rests on the pusher's top: y between 1.5 and 2.5, z
				// between 3 and 14.
				Assert.InRange(shot.position.y, 1.5f, 2.5f);
				Assert.InRange(shot.position.z, 3f, 14f);
			}
		}

		[Fact]
		public void ShotsTakeFreeCoinsFirstWaitForASlotMissOutsideTheBoxAndNeedACoin()
		{
			using (World w = Game())
			{
				// With 1 free coin and 10 bought, the first touch spends the free coin (free 0,
				// bought still 10), which shows that free coins go first.
				MedalMng.CryptMedalNum = new CryptInt(1);
				MedalMng.AddBuyMedal(10);
				w.Run(Touch);
				Assert.Equal(0, MedalMng.GetMedalNum());
				Assert.Equal(10, MedalMng.GetBuyMedalNum());
				for (int i = 0; i < 5; i++) w.Run(Touch);
				// five slots, each 3.5 s: the sixth touch throws nothing
				Assert.Equal(6, MedalMng.GetBuyMedalNum());
				// 40 is the 35 layout medals plus the five that were thrown: the first touch and
				// four of the next five.
				Assert.Equal(40, Count("Medal"));
				// After 4 s the slots are free again, so only the touch's position can explain why
				// the bought count stays at 6.
				w.Run("wait 4", "touch 360 100");
				Assert.Equal(6, MedalMng.GetBuyMedalNum());
				// With both free and bought counts at zero, a touch throws nothing. The medal
				// count stays 40 and the stock shows 0.
				MedalMng.CryptMedalBuyNum = new CryptInt(0);
				w.Run(Touch);
				Assert.Equal(40, Count("Medal"));
				Assert.Equal("0", w.Shown(Hud + "uig_top/txt_stock"));
			}
		}

		//------------------------------------------------------------ J9 coins come back
		[Fact]
		public void AFreeCoinComesBackEvery30SecondsUpToTheMaximum()
		{
			using (World w = Game())
			{
				// Two touches take the coins from 500 to 498. One coin comes back at 30 s (499)
				// and one more within the next 60 s. That would reach 501 uncapped, but it stops
				// at the maximum of 500.
				w.Run(Touch, Touch);
				Assert.Equal("498", w.Shown(Hud + "uig_top/txt_coin"));
				w.Run("wait 30");
				Assert.Equal("499", w.Shown(Hud + "uig_top/txt_coin"));
				w.Run("wait 60");
				Assert.Equal("500", w.Shown(Hud + "uig_top/txt_coin"));
			}
		}

		[Fact]
		public void TimeAwayGivesTwiceTheCoinsItWouldHaveMadeUpToTheMaximum()
		{
			using (World w = Game())
			{
				// the team's monster 1 (coin recovery 1) makes a coin each 7 minutes away: a day is 205, twice 410
				DateTime now = DateTime.Now;
				// The last record is set to this hour and minute of yesterday, so 1440 minutes
				// away. 1440 / 7 gives 205 coins (integer), doubled to 410, and 50 + 410 = 460.
				MedalMng.BackRecYear = now.Year;
				MedalMng.BackRecDayOfYear = now.DayOfYear - 1;
				MedalMng.BackRecHour = now.Hour;
				MedalMng.BackRecMinute = now.Minute;
				MedalMng.CryptMedalNum = new CryptInt(50);
				// addBackGroundCoin is private to MedalMng, so it is reached through Call.
				Call(MedalMng.instance, "addBackGroundCoin");
				Assert.Equal(460, MedalMng.GetMedalNum());
				// 300 + 410 would be 710; the result is held at the 500 maximum.
				MedalMng.CryptMedalNum = new CryptInt(300);
				Call(MedalMng.instance, "addBackGroundCoin");
				Assert.Equal(500, MedalMng.GetMedalNum());
			}
		}

		//------------------------------------------------------------ J10 pocket
		[Fact]
		public void APocketedMedalPaysTimesTheBoostGivesExpAndFillsTheWeakGauge()
		{
			using (World w = Game())
			{
				// One pocket pays 1 coin (501), gives 1 of the 30 exp level 1 needs (gauge 0.03),
				// and fills one of three weak steps (0.33). It also leaves 34 of the 35 layout
				// medals.
				w.Run("hit " + Medals + "Medal(Clone) pocket", "wait 1");
				Assert.Equal("501", w.Shown(Hud + "uig_top/txt_coin"));
				Assert.Equal("[image gauge 0.03]", w.Shown(Hud + "uig_top/gauge_exp"));
				Assert.Equal("[image gauge 0.33]", w.Shown(Hud + "uig_team/gauge_weak0"));
				Assert.Equal(34, Count("Medal"));
				// The boost makes the next pocket pay 3, taking 501 to 504.
				GimmickMng.CoinTwiceUp(3);
				w.Run("hit " + Medals + "Medal(Clone) pocket");
				Assert.Equal("504", w.Shown(Hud + "uig_top/txt_coin"));
				// the boost runs out after its time: a pocket pays one again
				GimmickMng.SetCoinTwiceTime(0.5f);
				w.Run("wait 1", "hit " + Medals + "Medal(Clone) pocket");
				Assert.False(GimmickMng.IsCoinTwice());
				Assert.Equal("505", w.Shown(Hud + "uig_top/txt_coin"));
			}
		}

		[Fact]
		public void ASidePocketLosesTheMedalAndOneOutOfBoundsIsRemovedForItsCoin()
		{
			using (World w = Game())
			{
				// A side pocket removes the medal (34 left) without paying: the total stays 500.
				w.Run("hit " + Medals + "Medal(Clone) sidepocket");
				Assert.Equal(34, Count("Medal"));
				Assert.Equal(500, MedalMng.GetTotalMedalNum());
				// Moving a medal to local x 60 takes it off the board. Within a frame it is
				// destroyed, and the total rises to 501.
				Board().First(t => t.name == "Medal(Clone)").localPosition = new Vector3(60, 0, 0);
				w.Run("frames 1");
				Assert.Equal(33, Count("Medal"));
				Assert.Equal(501, MedalMng.GetTotalMedalNum());
			}
		}

		//------------------------------------------------------------ J11 prizes
		[Fact]
		public void EveryFourthPocketInAChainQueuesAPrizeThatHitsKnockLooseAndThatPays()
		{
			using (World w = Game())
			{
				string pocket = "hit " + Medals + "Medal(Clone) pocket";
				// The 3.2 s wait ends the first chain after three pockets. The pocket after it
				// starts a new chain, so no prize comes yet.
				w.Run(pocket, pocket, pocket, "wait 3.2", pocket);
				Assert.Equal(0, Count("MonsterMedal1"));
				// These three pockets make four in the new chain, and the prize appears.
				w.Run(pocket, pocket, pocket);
				// the table's first prize: a monster medal of the team's monster in slot 0, moving sideways
				IMedalBase prize = GameObject.Find(Medals + "MonsterMedal1(Clone)").GetComponent<IMedalBase>();
				Assert.NotNull(prize.sideMove);
				float x = prize.transform.position.x;
				// Two hits leave the prize moving sideways, and its x changes between them. The
				// third hit at 531 clears sideMove so it can fall.
				w.Run("hit " + Medals + "MonsterMedal1(Clone) medal", "hit " + Medals + "MonsterMedal1(Clone) medal");
				Assert.NotNull(prize.sideMove);
				Assert.NotEqual(x, prize.transform.position.x);
				w.Run("hit " + Medals + "MonsterMedal1(Clone) medal");
				Assert.Null(prize.sideMove);
				int coins = MedalMng.GetTotalMedalNum();
				// Pocketing the monster medal pays one coin, removes it, and queues one summon in
				// PlayerMonsterMng.ReqPool.
				w.Run("hit " + Medals + "MonsterMedal1(Clone) pocket");
				Assert.Equal(coins + 1, MedalMng.GetTotalMedalNum());
				Assert.Equal(0, Count("MonsterMedal1"));
				// the summon request reached the battle
				Assert.Equal(1, PlayerMonsterMng.ReqPool.Count);
			}
		}

		[Fact]
		public void AMonsterPrizeWithTeamSlotZeroEmptyMakesNoMonsterMedalButTheNextPrize()
		{
			using (World w = Game())
			{
				// The monster list's swap can leave slot 0 empty: the team's monster now in slot 1.
				MonsterStatus.SetSlotMonster(1, MonsterStatus.GetSlotMonster(0));
				MonsterStatus.SetSlotMonster(0, new MonsterStatus.SInfo(0, 0));
				string pocket = "hit " + Medals + "Medal(Clone) pocket";
				// Four pockets are one chain's prize. The two frames let the prize appear before
				// the board is read.
				w.Run(pocket, pocket, pocket, pocket, "frames 2");
				Assert.DoesNotContain(Board(), t => t.name.StartsWith("MonsterMedal"));
				Assert.Single(Board(), t => t.name.StartsWith("ExpMedal") || t.name.StartsWith("BonusMedal"));
			}
		}

		//------------------------------------------------------------ J12 item medals
		[Fact]
		public void GimmickItemMedalsStartTheirGimmickWithItsBannerAndTimerOnTheHud()
		{
			using (World w = Game())
			{
				// Item index 0 makes a PusherMedal, which starts the wall. Indexes 4, 1 and 2
				// below make the Zeus, rapid fire and gift medals.
				Item(MedalMng.EReqType.EREQ_ITEM, 0);
				w.Run("frames 1", "hit " + Medals + "PusherMedal(Clone) pocket");
				Assert.True(GimmickMng.IsWall());
				Assert.NotNull(w.Shown("TopUI/Canvas/CoinEffect/coin_wall(Clone)"));
				Assert.Equal("00:30", w.Shown(Hud + "uig_effecacy/wall/EffecacyMedal(Clone)/time"));
				Assert.Equal("[image effecacy0]", w.Shown(Hud + "uig_effecacy/wall/EffecacyMedal(Clone)/icon"));

				Item(MedalMng.EReqType.EREQ_ITEM, 4);
				w.Run("frames 1", "hit " + Medals + "ZeusMedal(Clone) pocket");
				Assert.True(GimmickMng.IsSwordEnable());
				Assert.NotNull(w.Shown("TopUI/Canvas/CoinEffect/coin_zeus(Clone)"));
				Assert.NotNull(w.Shown(Hud + "uig_effecacy/zeus/EffecacyMedal(Clone)/time"));

				Item(MedalMng.EReqType.EREQ_ITEM, 1);
				w.Run("frames 1", "hit " + Medals + "RapidMedal(Clone) pocket");
				Assert.NotNull(w.Shown(Hud + "uig_effecacy/rapidfire/EffecacyMedal(Clone)/time"));
				int coins = MedalMng.GetTotalMedalNum(), medals = Count("Medal");
				// During rapid fire, six touches cost no coin and each throws a medal, one more
				// than the five slots allow at other times.
				w.Run(Touch, Touch, Touch, Touch, Touch, Touch);
				Assert.Equal(coins, MedalMng.GetTotalMedalNum());
				Assert.Equal(medals + 6, Count("Medal"));

				Item(MedalMng.EReqType.EREQ_ITEM, 2);
				w.Run("frames 1", "hit " + Medals + "GiftMedal(Clone) pocket");
				Assert.NotNull(w.Shown("TopUI/Canvas/CoinEffect/coin_gift(Clone)"));
				// The gift's three prizes are the only medals on the board with sideMove set.
				w.Run("wait 5");
				Assert.Equal(3, Board().Count(t => t.GetComponent<IMedalBase>().sideMove != null));
			}
		}

		[Fact]
		public void TheDivineMedalOffersAnAdAndAWatchedAdRainsAJackpot()
		{
			using (World w = Game())
			{
				// Advertisement.TestShowResult is static, so the finally block sets it back to
				// Failed. Without that, other tests would see a watched ad.
				Advertisement.TestShowResult = ShowResult.Finished;
				try
				{
					Item(MedalMng.EReqType.EREQ_ITEM, 3);
					// Pocketing the divine medal opens a message. btn1 watches the ad, whose
					// finished result starts a single jackpot shower of 90 to 100 medals. btn0
					// then closes the message.
					w.Run("frames 1", "hit " + Medals + "DevineMedal(Clone) pocket", "tap " + Msg + "btn1");
					Shower jackpot = ShowerMng.GetShowerList.Single().GetComponent<Shower>();
					Assert.True(jackpot.JackpotFlg);
					Assert.InRange(jackpot.ShowerNum, 90, 100);
					Assert.NotNull(w.Shown(Msg + "btn0"));
					// 25 s is enough for the jackpot's medals to drop and its shower to leave the
					// list.
					w.Run("tap " + Msg + "btn0", "wait 25");
					Assert.Empty(ShowerMng.GetShowerList);
				}
				finally { Advertisement.TestShowResult = ShowResult.Failed; }
			}
		}

		[Fact]
		public void BonusExpOrbAndTowerMedalsPay()
		{
			using (World w = Game())
			{
				Item(MedalMng.EReqType.EREQ_BONUS, 5);
				w.Run("frames 1", "hit " + Medals + "BonusMedal3(Clone) pocket", "wait 5");
				// Bonus index 5 makes BonusMedal3. Its shower adds 4 medals to the 35, counted
				// with any monster medal a shower drops.
				Assert.Equal(35 + 4, Count("Medal") + Count("MonsterMedal1"));
				Item(MedalMng.EReqType.EREQ_EXP, 1);
				// exp medal lv 2 at level 1: 7 exp; with the bonus medal's 1, 8 of 30
				w.Run("frames 1", "hit " + Medals + "ExpMedal2(Clone) pocket", "wait 1");
				// 7 exp from the exp medal plus 1 from the bonus medal gives 8 of 30, shown as
				// 0.27.
				Assert.Equal("[image gauge 0.27]", w.Shown(Hud + "uig_top/gauge_exp"));
				Assert.Null(w.Shown(Hud + "uig_top/orb0"));
				MedalMng.OrbMake();
				w.Run("frames 1", "hit " + Medals + "Orb(Clone) pocket");
				// One pocketed orb fills the first orb slot only.
				Assert.Equal("[image orb]", w.Shown(Hud + "uig_top/orb0"));
				Assert.Null(w.Shown(Hud + "uig_top/orb1"));
				int coins = MedalMng.GetTotalMedalNum();
				w.Run("hit " + Medals + "TowerSmall(Clone) pocket");
				// The small tower pays 50 and the large one 100, so the total rises by 150 from
				// coins.
				Assert.Equal(coins + 50, MedalMng.GetTotalMedalNum());
				w.Run("hit " + Medals + "TowerLarge(Clone) pocket");
				Assert.Equal(coins + 150, MedalMng.GetTotalMedalNum());
			}
		}

		[Fact]
		public void AStatueFromThePrizeTableCollectsItsMonster()
		{
			using (World w = Game())
			{
				// With MedalObjCount at 18, the four-pocket prize is a statue, which the Single
				// below requires.
				MedalMng.MedalObjCount = 18;
				for (int i = 0; i < 4; i++) w.Run("hit " + Medals + "Medal(Clone) pocket");
				Transform statue = Board().Single(t => t.name.StartsWith("Statue"));
				int id = statue.GetComponent<Statue>().SaveTypeSubIndex.val;
				// "Statue" is six characters long, so Substring(6, 1) takes the digit after it,
				// which must match the monster's base type.
				Assert.Equal(MonsterTbl.Instance.GetData(id).BaseType + "", statue.name.Substring(6, 1));
				for (int i = 0; i < 3; i++) w.Run("hit " + Medals + statue.name + " medal");
				w.Run("hit " + Medals + statue.name + " pocket", "wait 1");
				// False means the statue's object has been destroyed, through UnityEngine.Object's
				// bool conversion.
				Assert.False(statue);
				Assert.True(MonsterStatus.IsGetMonster(new CryptInt(id)));
				// a new monster's acquisition popup, or the level-up one of the monster 1 the team has
				Assert.True(w.Run("find MonsterAcquisition(Clone)", "find MonsterComposition(Clone)").Contains("TopUI/Canvas/Monster"));
			}
		}

		[Fact]
		public void StatueRaritiesFollowTheRunningSumOfTheRates()
		{
			using (World w = Game())
			{
				// A fixed seed makes the 4000 draws the same on every run.
				UnityEngine.Random.InitState(5);
				int[] n = new int[5];
				for (int i = 0; i < 4000; i++) n[MonsterTbl.Instance.GetData((int)Call(MedalMng.instance, "TyusenStatue")).Rarity]++;
				// below level 10: 800, 140, 55, 5, 0 of 1000
				Assert.InRange(n[0], 3040, 3360);
				Assert.InRange(n[1], 460, 660);
				Assert.InRange(n[2], 160, 280);
				Assert.InRange(n[3], 5, 40);
				Assert.Equal(0, n[4]);
			}
		}

		//------------------------------------------------------------ J13 board and gimmicks
		[Fact]
		public void TheFirstLayoutRisesTowersThePusherMovesAndAStageEndAddsATower()
		{
			// Built without Game so the towers can be seen below ground two frames after loading,
			// before they rise.
			using (World w = new World("MainGame"))
			{
				w.Run("frames 2");
				Assert.Equal(35, Count("Medal"));
				Transform small = GameObject.Find(Medals + "TowerSmall(Clone)").transform;
				Transform large = GameObject.Find(Medals + "TowerLarge(Clone)").transform;
				Assert.True(small.position.y < 0 && large.position.y < 0);
				Transform pusher = GameObject.Find("Pusher").transform;
				float z = pusher.position.z;
				w.Run("wait 4");
				// Within 4 s the small tower stands at 0.5 and the large at 1, and the pusher has
				// moved within z 0 to 3.
				Assert.Equal(0.5f, small.position.y, 3);
				Assert.Equal(1f, large.position.y, 3);
				Assert.NotEqual(z, pusher.position.z);
				Assert.InRange(pusher.position.z, 0f, 3f);
				// Moving to NEXTSTAGE adds one or two towers to the layout's two.
				Stage.State = 8; // NEXTSTAGE
				w.Run("frames 2");
				Assert.InRange(Board().Count(t => t.name.StartsWith("Tower")), 3, 4);
			}
		}

		[Fact]
		public void TheTsunamiMovesTheCameraSweepsMedalsAndGoes()
		{
			using (World w = Game())
			{
				Vector3 cam = GameCamera.GetGameCamera().transform.position;
				GimmickMng.FeverSweep();
				// By 2.5 s the wave exists and the game camera has left its place.
				w.Run("wait 2.5");
				Assert.NotNull(GameObject.Find("GimmickMng/Sweep(Clone)/Tunami(Clone)"));
				Assert.NotEqual(cam, GameCamera.GetGameCamera().transform.position);
				Rigidbody medal = GameObject.Find(Medals + "Medal(Clone)").GetComponent<Rigidbody>();
				w.Run("hit " + Medals + "Medal(Clone) sweep");
				// A sweep hit throws a medal up and back (y above 0, z below 0). IsSweep reads
				// false while the wave runs and true again once it has gone.
				Assert.True(medal.velocity.y > 0 && medal.velocity.z < 0);
				Assert.False(GimmickMng.IsSweep());
				w.Run("wait 5");
				Assert.True(GimmickMng.IsSweep());
				Assert.Null(GameObject.Find("GimmickMng/Sweep(Clone)"));
				Assert.Equal(cam, GameCamera.GetGameCamera().transform.position);
			}
		}

		[Fact]
		public void ABoughtMaelstromIsUsedFromTheHudAndPullsPrizesFor30Seconds()
		{
			using (World w = Game())
			{
				// The maelstrom button only appears once one is owned.
				Assert.Null(w.Shown(Hud + "uig_bottom/btn_maelstrom"));
				GimmickMng.MaelStromGet(); // what the shop's purchase calls
				Assert.Equal("[button]", w.Shown(Hud + "uig_bottom/btn_maelstrom"));
				Rigidbody prize = Item(MedalMng.EReqType.EREQ_ITEM, 1).GetComponent<Rigidbody>();
				w.Run("frames 2");
				// The prize stands still after two frames, so any later velocity comes from the
				// maelstrom.
				Assert.Equal(Vector3.zero, prize.velocity);
				w.Run("tap " + Hud + "uig_bottom/btn_maelstrom");
				Assert.True(GimmickMng.IsMaelStromUse());
				Assert.True(prize.velocity.magnitude > 0);
				w.Run("wait 30");
				// After 30 s the maelstrom is neither in use nor owned, and its button is gone.
				Assert.False(GimmickMng.IsMaelStromUse() || GimmickMng.IsMaelStromHave());
				Assert.Null(w.Shown(Hud + "uig_bottom/btn_maelstrom"));
			}
		}

		[Fact]
		public void ShowersAndJackpotsDropTheirMedalsAndEnd()
		{
			using (World w = Game())
			{
				// Two showers run at once. The 68 medals after 10 s are the 35 layout medals, the
				// jackpot's 30, and 3 from Req(2).
				ShowerMng.Req(2);
				Shower jackpot = ShowerMng.Jackpot(30);
				w.Run("frames 1");
				Assert.Equal(2, ShowerMng.GetShowerList.Count);
				w.Run("wait 10");
				Assert.Equal(35 + 3 + 30, Count("Medal") + Count("MonsterMedal1"));
				Assert.Empty(ShowerMng.GetShowerList);
				// IsShowerEnd still answers by ID once the shower has left the list.
				Assert.True(ShowerMng.IsShowerEnd(jackpot.ID));
			}
		}

		[Fact]
		public void AShowerWithAFullTeamStillDropsMonsterMedals()
		{
			using (World w = Game())
			{
				// Copying slot 0 into slots 1 to 3 leaves no empty slot, so EmptySlot returns -1.
				for (int s = 1; s < 4; s++) MonsterStatus.SetSlotMonster(s, MonsterStatus.GetSlotMonster(0));
				Assert.Equal(-1, MonsterStatus.EmptySlot());
				Shower shower = ShowerMng.Jackpot(1);
				w.Run("frames 1");
				UnityEngine.Random.InitState(3);
				int monster = 0;
				// getChoice above 0 means a monster medal. Four picks at 0.5 % each make 2 %,
				// about 40 of 2000, and the range allows for spread.
				for (int i = 0; i < 2000; i++) if ((int)Call(shower, "getChoice") > 0) monster++;
				// four picks of 0.5 % each
				Assert.InRange(monster, 15, 70);
			}
		}

		//------------------------------------------------------------ J6, the board's part
		[Fact]
		public void MedalsTowersShowersAndGimmickTimersSurviveASaveAndReload()
		{
			// A unique temp path per run. The first world saves to it and the second world loads
			// it.
			string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			string before;
			using (World w = Game(data))
			{
				Item(MedalMng.EReqType.EREQ_BONUS, 4);
				Item(MedalMng.EReqType.EREQ_EXP, 1).GetComponent<IMedalBase>().PrizeMoveStart();
				MedalMng.CreateRequestItem(new MedalMng.SRequestDat { Type = MedalMng.EReqType.EREQ_STATUE, SubParam = 3 });
				ShowerMng.Req(3);
				GimmickMng.WallStart();
				GimmickMng.SwordEnable();
				GimmickMng.CoinTwiceUp(2);
				// Two frames let the requested items and showers appear before the touch and the
				// summary.
				w.Run("frames 2", Touch);
				before = Summary();
				LocalFileMng.Save();
			}
			using (World w = new World("MainGame", data))
			{
				w.Run("frames 1");
				Assert.Equal(before, Summary());
				// The exp prize was set moving, and it must still move after the reload.
				Assert.NotNull(Board().Single(t => t.name == "ExpMedal2(Clone)").GetComponent<IMedalBase>().sideMove);
				Assert.NotNull(w.Shown(Hud + "uig_effecacy/wall/EffecacyMedal(Clone)/time"));
			}
		}

		/// <summary>The board's kinds and counts, towers, showers, gimmick timers (whole seconds) and coins.</summary>
		static string Summary()
		{
			// Groups by name and orders by key, so the string does not depend on child order.
			// Three plain medals read "Medalx3". The (int) casts drop timer fractions.
			return string.Join(",", Board().GroupBy(t => t.name).OrderBy(g => g.Key).Select(g => g.Key + "x" + g.Count()))
				+ " showers " + ShowerMng.GetShowerList.Count
				+ " wall " + (int)GimmickMng.GetWallTime() + " zeus " + (int)GimmickMng.GetSwordZeusTime()
				+ " x" + GimmickMng.GetCoinTwice() + " coins " + MedalMng.GetTotalMedalNum();
		}
	}
}
