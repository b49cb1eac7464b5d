// J32–J35: sound (music by key with its fade, stop, duck; effects by key from their bundles;
// volumes), files (FileLoadMgr through the cache, DownloadMgr, FileVerMgr's table from the server
// stand-in, cache clear), ads (the banner's rotation, hidden and shown; the video ad's answers) and
// MainGame's debug overlay (scene jumps, save and cache clear, BattleDebug's summons).
using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	/// <summary>
	/// Each test builds its own World inside using, so disposing it resets the engine between
	/// tests. Inside this class the name Debug means the path constant below, not
	/// UnityEngine.Debug.
	/// </summary>
	public class MiscTests
	{
		/// <summary>
		/// Prefix of the debug overlay's buttons: a tap command is "tap " + Debug + a button name,
		/// for example "tap GameDebug/Buttons/Monster1".
		/// </summary>
		const string Debug = "GameDebug/Buttons/";

		/// <summary>MainGame, its first music and bundles loading.</summary>
		static World Game()
		{
			// The caller owns the World and must dispose it.
			World w = new World("MainGame");
			// Half a game-second is enough for the tests' checks that the first music plays and
			// the button sounds are preloaded.
			w.Run("wait 0.5");
			return w;
		}

		/// <summary>
		/// Looked up on each call, so after a fade it returns the source with the clip in place at
		/// that moment.
		/// </summary>
		static AudioSource Bgm() { return GameObject.Find("SoundManager").GetComponent<AudioSource>(); }
		static AudioSource Se(string clip)
		{
			// Null when no effect source holds a clip of that name, which is how the tests tell an
			// effect that has not been loaded yet.
			return GameObject.Find("SEManager").GetComponents<AudioSource>().FirstOrDefault(s => s.clip != null && s.clip.name == clip);
		}
		/// <summary>
		/// Cached files are named name_version.ext; a bundle missing from the version table gets
		/// -1, as in MainBGM_-1.mp3.
		/// </summary>
		static string Cache(string file) { return Path.Combine(Application.temporaryCachePath, file); }

		//------------------------------------------------------------ J32
		[Fact]
		public void MusicByKeyFadesTheOldTrackStopsFadedAndDucks()
		{
			using (World w = Game())
			{
				// Stage.Start asks for MainBGM: loaded through FileLoadMgr into the cache, then played.
				Assert.Equal("MainBGM_-1", Bgm().clip.name);
				Assert.True(Bgm().isPlaying && File.Exists(Cache("MainBGM_-1.mp3")));
				// Sound IDs as the tests expect them: 1 for MainBGM, 2 for FeverBGM.
				Assert.Equal(1, SoundManager.GetPlayBGMSoundID());

				SoundManager.PlayBGM("FeverBGM");
				// The ID changes at once, but the clip changes only after the old track fades out.
				Assert.Equal(2, SoundManager.GetPlayBGMSoundID());
				w.Run("wait 0.5");
				Assert.Equal("MainBGM_-1", Bgm().clip.name);
				// 0.5 s in, the old clip is still playing at half volume or less; by 1.1 s the new
				// clip plays at full volume.
				Assert.InRange(Bgm().volume, 0f, 0.5f);
				w.Run("wait 0.6");
				Assert.Equal("FeverBGM_-1", Bgm().clip.name);
				Assert.Equal(1f, Bgm().volume);

				SoundManager.StopBGM();
				// Stopping also fades, so the test waits past the fade before checking.
				w.Run("wait 1.1");
				Assert.False(SoundManager.IsPlayingBGM());

				SoundManager.PlayBGM("MainBGM");
				w.Run("frames 3");
				// The duck starts after three frames of play. At 2.9 s the volume is still 0.3; by
				// 4.3 s it is back to 1.
				SoundManager.Mutetimeset();
				w.Run("wait 2.9");
				Assert.Equal(0.3f, Bgm().volume);
				w.Run("wait 1.4");
				Assert.Equal(1f, Bgm().volume);

				SoundManager.SetBGMVolume(0.4f);
				Assert.Equal(0.4f, Bgm().volume);
				Assert.Equal(0.4f, SoundManager.GetBGMVolume());
				// The duck is a share of the player's volume, which it leaves as set.
				SoundManager.Mutetimeset();
				// 0.4 × 0.3 = 0.12. The comparison is to 4 decimal places because the float
				// product is not exact.
				Assert.Equal(0.12f, Bgm().volume, 4);
				w.Run("wait 4.3");
				Assert.Equal(0.4f, Bgm().volume, 4);
				Assert.Equal(0.4f, SoundManager.GetBGMVolume());
			}
		}

		[Fact]
		public void MusicTurnsToFeverWhenTheSummonedMonsterFellsTheBossAndBackAfterTheFever()
		{
			using (World w = Game())
			{
				// The method group becomes the Func<bool>; the wait lasts until the boss exists,
				// so its HP can be set to 1 and the summon's first hit fells it.
				Assert.True(Until(EnemyMng.IsEnemySetting, 10f));
				EnemyMng.GetEnemyDat().EnemyHP = new CryptInt(1);
				w.Run("tap " + Debug + "Monster1");
				Assert.True(Until(() => Bgm().clip.name == "FeverBGM_-1", 20f));
				Assert.Contains("monster make : 1", w.Log.ToString());
				Assert.Equal(2, SoundManager.GetPlayBGMSoundID());
				// Up to 60 s, so the whole fever ends before MainBGM comes back.
				Assert.True(Until(() => Bgm().clip.name == "MainBGM_-1", 60f));
				Assert.True(Bgm().isPlaying);
			}
		}

		[Fact]
		public void EffectsByKeyPlayFromTheirBundlesTheButtonsPreloaded()
		{
			using (World w = Game())
			{
				Assert.NotNull(Se("BUTTON_MAIN"));
				Assert.NotNull(Se("BUTTON_TAB"));
				Assert.False(Se("BUTTON_MAIN").isPlaying);
				SoundManager.PlaySE("BUTTON_MAIN");
				// isPlaying is checked one frame after the request.
				w.Run("frames 1");
				Assert.True(Se("BUTTON_MAIN").isPlaying);

				// Not preloaded: loaded first, then played.
				SoundManager.PlaySE("COIN_GIFT");
				// COIN_GIFT was not preloaded: Se returns null until its bundle has loaded, which
				// must happen within half a second.
				Assert.True(Until(() => Se("COIN_GIFT") != null && Se("COIN_GIFT").isPlaying, 0.5f));
				Assert.Contains("no cache : " + AssetBundleMgr.CreateURL("Sound/COIN_GIFT.asb"), w.Log.ToString());

				SoundManager.SetSEVolume(0.5f);
				Assert.Equal(0.5f, SoundManager.GetSEVolume());
				// The volume applies to every effect source, including the one loaded just now.
				Assert.All(GameObject.Find("SEManager").GetComponents<AudioSource>(), s => Assert.Equal(0.5f, s.volume));
				// The reference is kept so that the check after StopSE does not depend on looking
				// the source up again.
				AudioSource gift = Se("COIN_GIFT");
				SoundManager.StopSE();
				Assert.False(gift.isPlaying);
			}
		}

		//------------------------------------------------------------ J33
		[Fact]
		public void FileLoadMgrLoadsThroughTheCacheAndFreesByReferenceCount()
		{
			using (World w = Game())
			{
				string url = AssetBundleMgr.CreateURL("Motion/monster_bf.asb");
				// LoadReq returns a slot id at once; the load finishes over later frames.
				int id = AssetBundleMgr.LoadReq("Motion/monster_bf.asb");
				Assert.False(AssetBundleMgr.isLoaded(id));
				Assert.True(Until(() => AssetBundleMgr.isLoaded(id), 0.5f));
				Assert.Contains("no cache : " + url, w.Log.ToString());
				Assert.NotNull(AssetBundleMgr.GetAsset_AnimatorCtrl(id));
				Assert.True(File.Exists(Cache("monster_bf_-1.asb")));

				// A second request shares the slot; the first unload keeps it, the second frees it.
				Assert.Equal(id, AssetBundleMgr.LoadReq("Motion/monster_bf.asb"));
				AssetBundleMgr.Unload(id);
				Assert.True(AssetBundleMgr.isLoaded(id));
				AssetBundleMgr.Unload(id);
				Assert.False(AssetBundleMgr.isLoaded(id));

				// Loaded again it comes from the cache, into the freed slot, counted again from one.
				int again = AssetBundleMgr.LoadReq("Motion/monster_bf.asb");
				Assert.Equal(id, again);
				Assert.Equal(again, AssetBundleMgr.LoadReq("Motion/monster_bf.asb"));
				// Only log lines written after this mark are searched, so the earlier "no cache"
				// line does not count against the reload.
				int mark = w.Log.ToString().Length;
				Assert.True(Until(() => AssetBundleMgr.isLoaded(again), 0.5f));
				Assert.DoesNotContain("no cache : " + url, w.Log.ToString().Substring(mark));
				AssetBundleMgr.Unload(again);
				// Two requests and one Unload leave the count at 1, so the bundle stays.
				Assert.True(AssetBundleMgr.isLoaded(again));
				Assert.NotNull(AssetBundleMgr.GetAsset_AnimatorCtrl(again));

				int missing = AssetBundleMgr.LoadReq("Monster/none.asb");
				// A missing bundle still ends as loaded, with the error flag set and no asset, so
				// code waiting on isLoaded does not wait forever.
				Assert.True(Until(() => AssetBundleMgr.isLoaded(missing), 0.5f));
				Assert.True(AssetBundleMgr.isError(missing));
				Assert.Null(AssetBundleMgr.GetAsset(missing));
			}
		}

		[Fact]
		public void VersionTableFromTheServerNamesTheCacheOfABatchDownload()
		{
			// The server must be up before the World starts, and the version entry must be posted
			// before FileVerMgr fetches the table.
			Server.Start();
			Server.Post("admin/asbver", "name", "COIN_GIFT", "ver", "3");	// the bundle's version in the server's table
			using (World w = Game())
			{
				FileVerMgr.Initialize(1);
				// The table arrives over later frames; a name it lacks reads -1.
				Assert.True(Until(() => FileVerMgr.GetVersion("COIN_GIFT") == 3, 0.5f));
				Assert.Equal(-1, FileVerMgr.GetVersion("COIN_GOD"));

				string[] list = { "Sound/COIN_GIFT.asb", "Sound/COIN_GOD.asb", "Sound/COIN_ZEUS.asb", "Sound/COIN_LOSE.asb", "Sound/GIFT.asb" };
				DownloadMgr.AddList_Asb(list);
				Assert.Equal(5, DownloadMgr.GetAllNum());
				w.Run("frames 1");
				// One frame in, the batch has not finished, so its progress is below 1.
				float first = DownloadMgr.GetProgress();
				Assert.True(Until(DownloadMgr.isEnd, 1f));
				Assert.True(first < 1f);
				Assert.Equal(1f, DownloadMgr.GetProgress());
				// The version goes into the cache name: COIN_GIFT_3 from the table, COIN_GOD_-1
				// without an entry.
				Assert.True(File.Exists(Cache("COIN_GIFT_3.asb")));
				Assert.True(File.Exists(Cache("COIN_GOD_-1.asb")));

				// The next MainGame asks for none of them again: each is cached in its version.
				w.Run("scene MainGame");
				DownloadMgr.AddList_Asb(list);
				// Every file is already cached, so nothing is queued; an empty batch reports a
				// progress of 1.
				Assert.Equal(0, DownloadMgr.GetAllNum());
				Assert.Equal(1f, DownloadMgr.GetProgress());

				// Fewer files than download slots, one failing at first (its file comes a little
				// later): it is retried after the last file was handed out, and the batch ends.
				string late = Path.Combine(Application.streamingAssetsPath, "android/Sound/LATE.asb");
				DownloadMgr.AddList_Asb(new[] { "Sound/LATE.asb" });
				w.Run("frames 2");
				// The file appears two frames after the request, so the first download attempt
				// fails and the retry finds it.
				File.WriteAllText(late, "AudioClip\n");
				try { Assert.True(Until(DownloadMgr.isEnd, 0.5f)); }
				finally { File.Delete(late); }
				Assert.True(File.Exists(Cache("LATE_-1.asb")));
			}
		}

		//------------------------------------------------------------ J34
		[Fact]
		public void BannerRotatesHidesForTheMonsterDetailAndTheShopAndShowsAfterTheShop()
		{
			using (World w = Game())
			{
				MelletiaAd ad = GameObject.Find("MelletiaBanner").GetComponent<MelletiaAd>();
				BannerView admob = BannerView.TestLastCreated;
				// The AdMob slot comes first; it gets no fill, so the network's own banner takes over
				// for its 30 s, then AdMob is asked again.
				Assert.True(ad.IsVisible);
				Assert.False(admob.IsVisible);
				// The network's banner stays through 29 s; within the next second AdMob is shown,
				// and one frame later the network's banner is back, because AdMob gets no fill.
				w.Run("wait 29");
				Assert.True(ad.IsVisible);
				Assert.True(Until(() => admob.IsVisible, 1f));
				Assert.False(ad.IsVisible);
				w.Run("frames 1");
				Assert.True(ad.IsVisible);
				Assert.False(admob.IsVisible);

				const string Slot0 = Hud + "uig_team/slot0/MonsterThumbnail(Clone)/view(Clone)/frame";
				const string List = "TopUI/Canvas/windows/MonsterList(Clone)/MonsterListWindow(Clone)/null/";
				// The slot's thumbnail opens the monster list; the description button loads the
				// MonsterDescription scene next to MainGame.
				w.Run("tap " + Slot0, "tap " + List + "mask/list/MonsterPlate(Clone)/plate(Clone)/btn_description", "frames 2");
				Assert.True(SceneManager.GetSceneByName("MonsterDescription").isLoaded);
				Assert.False(MelletiaBannerView.IsVisible());
				Assert.False(ad.IsVisible);
				w.Run("tap MonsterDescription/MonsterDescriptionView(Clone)/null/btn_ok", "tap " + List + "btn_close", "wait 1");
				// The banner stays hidden after the detail and the list have closed.
				Assert.False(ad.IsVisible);

				const string Shop = "TopUI/Canvas/windows/ShopList(Clone)/ShopListView(Clone)/footer/btn_back";
				// Leaving the shop brings the banner back.
				w.Run("tap " + Hud + "uig_bottom/btn_shop", "tap " + Shop, "frames 2");
				Assert.True(MelletiaBannerView.IsVisible());
				Assert.True(ad.IsVisible);
			}
		}

		[Fact]
		public void VideoAdCallsBackFinishedSkippedOrFailedAsTheAdsAnswer()
		{
			// TestShowResult is static and lives in a UnityEngine namespace, which World's reset
			// skips, so the finally puts it back to Failed for later tests.
			try
			{
				using (World w = Game())
				{
					string result = null;
					foreach (ShowResult r in new[] { ShowResult.Finished, ShowResult.Skipped, ShowResult.Failed })
					{
						Advertisement.TestShowResult = r;
						// Show calls back before returning, so result is already set at the
						// assert. The arguments are taken in the order finished, failed, skipped;
						// each lowered enum name matches its callback's string.
						AdsenceManager.Instance().Play(() => result = "finished", () => result = "failed", () => result = "skipped");
						Assert.Equal(r.ToString().ToLower(), result);
					}
					Assert.False(AdsenceManager.Instance().IsPlay());
				}
			}
			finally { Advertisement.TestShowResult = ShowResult.Failed; }
		}

		//------------------------------------------------------------ J35
		[Fact]
		public void DebugOverlayJumpsToTheRankingTestAndBackClearsSaveAndCacheAndSummons()
		{
			using (World w = Game())
			{
				string screen = w.Screen();
				foreach (string b in new[] { "Title", "MainGame", "Battle", "Gacha", "Ranking", "SaveClr", "Soldier", "Monster4", "MonsterDel" })
					Assert.Contains(Debug + b + ": [button]", screen);
				Assert.Contains("GameDebug/Toggles/CoinWait: [toggle on]", screen);
				Assert.Contains("GameDebug/Toggles/Limit: [toggle off]", screen);
				w.Run("tap GameDebug/Toggles/Limit");
				Assert.True(GameDebugMng.LimitFlg());
				GameDebugMng.SetDebugActive(false);
				// Turning the overlay off removes all of its lines from the screen; it is turned
				// back on for the taps below.
				Assert.DoesNotContain("GameDebug/", w.Screen());
				GameDebugMng.SetDebugActive(true);

				// A scene the build lacks is refused; the game goes on.
				Assert.Contains("Scene 'Battle' couldn't be loaded", w.Run("tap " + Debug + "Battle"));
				Assert.Equal("MainGame", SceneManager.GetActiveScene().name);
				w.Run("touch 360 900");
				Assert.Equal("4", w.Shown(Hud + "uig_top/txt_stock"));

				// Two summons asked; the first, once made, is deleted and the second comes.
				w.Run("tap " + Debug + "Monster1", "tap " + Debug + "Monster1", "tap " + Debug + "Soldier");
				Assert.True(Until(() => PlayerMonsterMng.ActiveMonster != null, 10f));
				Assert.Single(PeapleMng.InPool);
				MonsterMain first = PlayerMonsterMng.ActiveMonster;
				w.Run("tap " + Debug + "MonsterDel");
				// A destroyed object compares equal to null through Unity's == while its reference
				// is still set, so == is used here rather than Assert.Null.
				Assert.True(first == null);
				Assert.Single(PlayerMonsterMng.ReqPool);
				Assert.True(PlayerMonsterMng.ActiveMonster != null);
				// Deleted after its attack took its request: a summon asked meanwhile stays queued.
				Assert.True(Until(() => PlayerMonsterMng.ReqPool.Count == 0, 10f));
				Assert.True(PlayerMonsterMng.ActiveMonster != null);
				// The delete takes the active monster, whose attack has already taken its request,
				// so the monster just asked for stays queued.
				w.Run("tap " + Debug + "Monster1", "tap " + Debug + "MonsterDel");
				Assert.Single(PlayerMonsterMng.ReqPool);

				LocalFileMng.Save();
				string[] saves = { "cb.dat", "ctds.dat", "cdlk.dat" };
				Assert.All(saves, f => Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, f)), f));
				w.Run("tap " + Debug + "SaveClr");
				// SaveClr empties the save folder but leaves the cache, as the next check shows;
				// CacheClr empties the cache.
				Assert.Empty(Directory.GetFiles(Application.persistentDataPath));
				Assert.True(File.Exists(Cache("BUTTON_MAIN_-1.asb")));
				w.Run("tap " + Debug + "CacheClr");
				Assert.Empty(Directory.GetFiles(Application.temporaryCachePath));

				w.Run("tap " + Debug + "Ranking");
				Assert.Equal("RankingTest", SceneManager.GetActiveScene().name);
				// The ranking scene has no debug overlay; going back rebuilds it.
				Assert.Null(Engine.FindPath("GameDebug"));
				w.Run("tap DebugCanvas/Back/Button", "frames 2");
				Assert.Equal("MainGame", SceneManager.GetActiveScene().name);
				Assert.Contains(Debug + "Ranking: [button]", w.Screen());
				// The banner kept from the first MainGame stays; the new one goes quietly.
				Assert.True(MelletiaBannerView.IsVisible());
				// Errors are allowed here, but none may come from MelletiaBannerView.
				Assert.DoesNotContain(Engine.Errors, e => e.StackTrace.Contains("MelletiaBannerView"));
			}
		}

		[Fact]
		public void DebugSummonsCallMonsters70100And150OnlyOnceOwned()
		{
			using (World w = Game())
			{
				string[] taps = { "tap " + Debug + "Monster2", "tap " + Debug + "Monster3", "tap " + Debug + "Monster4" };
				w.Run(taps);
				// Monsters the player does not own are not summoned: the taps queue nothing.
				Assert.Empty(PlayerMonsterMng.ReqPool);
				Assert.Null(PlayerMonsterMng.ActiveMonster);
				foreach (int id in new[] { 70, 100, 150 }) MonsterStatus.AddMonsterList(new CryptInt(id), new CryptInt(1), false);
				w.Run(taps);
				// Once owned, the requests queue in tap order.
				Assert.Equal(new[] { 70, 100, 150 }, PlayerMonsterMng.ReqPool.Select(r => r.reqMonster.val));
			}
		}

		[Fact]
		public void DebugDetailJumpShowsTheSelectedMonsterOnItsOwnAndItsOkOnlyPlaysTheButtonSound()
		{
			using (World w = Game())
			{
				const string View = "MonsterDescription/MonsterDescriptionView(Clone)/null/";
				// Thirty frames let the detail scene load and become the active scene.
				w.Run("tap " + Debug + "MonsterDescriptionModel", "frames 30");
				Assert.Equal("MonsterDescription", SceneManager.GetActiveScene().name);
				Assert.Equal("Wolf", w.Shown(View + "name"));
				w.Run("tap " + View + "btn_ok");
				Assert.True(Se("BUTTON_MAIN").isPlaying);
				// The ok button only plays the button sound; the detail view stays.
				Assert.Equal("Wolf", w.Shown(View + "name"));
				Assert.Empty(Engine.Errors);
			}
		}
	}
}
