/*
 * Each test drives the game through a short scripted run and then checks the rules on the
 * singleton managers that run leaves behind. The rules cover random bounds, weapon promotion,
 * score and level banking, the save round trip, pickups, screen results, the pause fence, number
 * rendering and level loading. Many tests set fields on GlobalDataManager.Instance directly and
 * then call its methods, so each test depends on the state its own Run call sets up.
 */
using System.IO;
using Sce.PlayStation.Core;
using Xunit;

namespace ActionCommander.Tests
{
	/// <summary>
	/// The rules the jobs rest on, on the managers a short run leaves behind.
	/// </summary>
	public class RuleTests : Game
	{
		[Fact]
		public void RandomValuesStayWithinTheirBounds()
		{
			RandomManager random = new RandomManager();
			bool[] seen = new bool[2];
			for (int i = 0; i < 1000; i++)
			{
				seen[random.getValue(0, 2)] = true;
				float value = random.getValue();
				Assert.InRange(value, 0.0f, 1.0f);
			}
			Assert.Equal(new bool[] { true, true }, seen);
		}

		[Fact]
		public void HitsPromoteTheWeaponAndMissesDemoteItDownToLevelOne()
		{
			Run(SkipLogos, "wait 1");
			GlobalDataManager data = GlobalDataManager.Instance;
			// The weapon at index 1 supplies the threshold for level 1, so the weapon index and
			// the weapon level are treated as the same number.
			int blibs = WeaponManager.Instance.getWeaponByIndex(1).BlibsToNextLevel;

			for (int i = 0; i < blibs; i++)
			{
				Player.onHitEnemy();
			}
			// The level is only checked after an update, so the promotion is read after
			// Player.update has run.
			Player.update(0.3f);
			Assert.Equal(2, data.CurrentWeaponLevel);
			Assert.Equal(0, data.CurrentWeaponLevelBlibs);

			// One miss with no blibs drops a level, one short of promotion.
			Player.onMissedEnemy();
			Player.update(0.3f);
			Assert.Equal(1, data.CurrentWeaponLevel);
			Assert.Equal(blibs - 1, data.CurrentWeaponLevelBlibs);

			// At level 1 with zero blibs, a miss neither drops below level 1 nor drives the blibs
			// negative. The check follows straight after the call, with no update in between.
			data.CurrentWeaponLevelBlibs = 0;
			Player.onMissedEnemy();
			Assert.Equal(1, data.CurrentWeaponLevel);
			Assert.Equal(0, data.CurrentWeaponLevelBlibs);

			// The top level fills up and stays.
			int top = WeaponManager.Instance.Count - 1;
			data.CurrentWeaponLevel = top;
			// The loop uses <=, so it runs BlibsToNextLevel + 1 times, one hit more than a full
			// bar. The level stays at top and the blibs are capped at the threshold rather than
			// overflowing.
			for (int i = 0; i <= WeaponManager.Instance.getWeaponByIndex(top).BlibsToNextLevel; i++)
			{
				Player.onHitEnemy();
			}
			Player.update(0.3f);
			Assert.Equal(top, data.CurrentWeaponLevel);
			Assert.Equal(WeaponManager.Instance.getWeaponByIndex(top).BlibsToNextLevel, data.CurrentWeaponLevelBlibs);
		}

		[Fact]
		public void ClearingBanksTheLevelScoreAndBonusAndTheLastLevelStays()
		{
			Run(SkipLogos, "wait 1");
			GlobalDataManager data = GlobalDataManager.Instance;
			data.LevelScore = 300;
			data.CurrentRating = 2;
			data.CurrentPlaytime = 100.0f;
			data.calculateBonus();
			// With a rating of 2 and a playtime of 100, the expected bonus is 2000 + 800 = 2800.
			Assert.Equal(2 * 1000 + 80 * 10, data.CurrentBonus);

			Assert.True(data.advanceLevel());
			// Advancing banks the level score and the bonus: 300 + 2800 = 3100, and LevelScore is
			// reset to 0.
			Assert.Equal(300 + 2800, data.CurrentScore);
			Assert.Equal(0, data.LevelScore);
			Assert.Equal(1, data.CurrentLevel);

			Assert.True(data.postScore(data.CurrentScore));
			// Posting the same score again returns false, because it does not beat the stored
			// highscore.
			Assert.False(data.postScore(data.CurrentScore));
			Assert.Equal(data.CurrentScore, data.Highscore);

			// The loop advances until advanceLevel returns false. This leaves CurrentLevel on the
			// last index rather than past it.
			while (data.advanceLevel())
			{
			}
			Assert.Equal(GlobalDataManager.LevelNames.Length - 1, data.CurrentLevel);
			Assert.Equal(3, data.CurrentWorld);
			Assert.True(data.LastLevelInWorld);
		}

		[Fact]
		public void SavedDataIsReadBackAtStart()
		{
			Run(SkipLogos, "wait 1");
			GlobalDataManager data = GlobalDataManager.Instance;
			data.advanceLevel();
			data.CurrentWeaponLevel = 4;
			data.Sensitivity = 8;
			data.SfxOn = false;
			data.postScore(1234);
			data.Save();

			// A fresh instance reads the saved file. MusicOn is never changed here, so it must
			// come back true.
			GlobalDataManager loaded = new GlobalDataManager();

			Assert.Equal(1, loaded.CurrentLevel);
			Assert.Equal(4, loaded.CurrentWeaponLevel);
			Assert.Equal(8, loaded.Sensitivity);
			Assert.False(loaded.SfxOn);
			Assert.True(loaded.MusicOn);
			Assert.Equal(1234, loaded.Highscore);
		}

		[Fact]
		public void AHealthPackIsRefusedAtFullHealthAndStays()
		{
			WriteSave(1);
			Run(ContinueGame);
			PickupController pack = new PickupController(PickupController.PickupType.HealthPack, Player.Camera.Position2D, "HealthPack");
			// onPickup is called until it refuses, which tops the player up to full health before
			// the pack is registered.
			while (Player.onPickup(PickupController.PickupType.HealthPack))
			{
			}
			PickupManager.Instance.register(pack);
			PickupManager.Instance.update(0.0f);
			// Two updates at full health leave the pack active and the hit points at 200. Only
			// after damage does the next update consume the pack, leaving 190.
			PickupManager.Instance.update(0.0f);

			Assert.Equal(200, Player.HitPoints);
			Assert.True(pack.Active);

			Player.receiveDamage(30);
			PickupManager.Instance.update(0.0f);

			Assert.Equal(190, Player.HitPoints);
			Assert.False(pack.Active);
		}

		[Fact]
		public void AResultIsActedOnOnceAndClearedOnEntry()
		{
			// A stale Continue would run on from Sensitivity through Settings to the title.
			Run(SkipLogos, Button(13), "wait 2", Button(24), "wait 2",
				Do(() => ScreenManager.Instance.Result = ScreenManager.ResultType.Continue), "wait 3");

			Assert.IsType<SettingsScreen>(Screen);
			Assert.Equal(ScreenManager.ResultType.None, ScreenManager.Instance.Result);
			// Entering the screen must clear Result to None and must not act on it.
			Assert.Equal(2, ButtonManager.Instance.GamepadSelection);
		}

		[Fact]
		public void TheFenceMovesBetweenItsStates()
		{
			Run(SkipLogos, "wait 1");
			PauseFence fence = new PauseFence();

			// goUp on a new fence reaches Up at once, with no update needed. The moves between
			// states take more than one 0.3 s step: after 0.3 s the fence is still moving, and
			// after 0.6 s it has arrived.
			fence.goUp();
			Assert.Equal(PauseFence.State.Up, fence.CurrentState);
			fence.goDown();
			fence.update(0.3f);
			Assert.Equal(PauseFence.State.GoingDown, fence.CurrentState);
			fence.update(0.3f);
			Assert.Equal(PauseFence.State.Down, fence.CurrentState);
			fence.goUp();
			fence.update(0.3f);
			Assert.Equal(PauseFence.State.GoingUp, fence.CurrentState);
			fence.update(0.3f);
			Assert.Equal(PauseFence.State.Up, fence.CurrentState);
		}

		[Fact]
		public void NumbersCountTheirDigitsAndPadToAWidth()
		{
			Run(SkipLogos, "wait 1");
			ScreenManager screens = ScreenManager.Instance;

			// renderNumber returns the number of digits it drew. Zero still counts as one digit, 7
			// padded to width 2 counts as two, and the Invalid type draws nothing.
			Assert.Equal(5, screens.renderNumber(12345, 60, 30, ScreenManager.DigitType.Score, ScreenManager.Alignment.Right));
			Assert.Equal(1, screens.renderNumber(0, 60, 30, ScreenManager.DigitType.Standard, ScreenManager.Alignment.Left));
			Assert.Equal(2, screens.renderNumber(7, 60, 30, ScreenManager.DigitType.Standard, ScreenManager.Alignment.Left, false, 2));
			Assert.Equal(0, screens.renderNumber(99, 16, 56, ScreenManager.DigitType.Invalid, ScreenManager.Alignment.Left));
		}

		[Fact]
		public void EveryLevelLoadsWithItsSpawnExitAndObjects()
		{
			Run(SkipLogos, "wait 1");
			System.Type[] bosses = { typeof(BossControllerType1), typeof(BossControllerType2), typeof(BossControllerType3), typeof(BossControllerType4) };
			int doors = 0;
			int pickups = 0;
			for (int level = 0; level < GlobalDataManager.LevelNames.Length; level++)
			{
				MapController map = MapController.Instance;
				map.load(GlobalDataManager.LevelNames[level]);
				// The zero-time updates let each manager take in the objects that load placed, so
				// the counts below include them.
				EnemyManager.Instance.update(0.0f);
				GenericObjectManager.Instance.update(0.0f);
				PropManager.Instance.update(0.0f);
				PickupManager.Instance.update(0.0f);

				Assert.True(map.IsFloorTile((int)map.PlayerSpawnPoint.X, (int)map.PlayerSpawnPoint.Y));
				Assert.True(map.IsFloorTile((int)map.ExitPoint.X, (int)map.ExitPoint.Y));
				Assert.True(EnemyManager.Instance.Count > 0);
				// Every level has the exit marker and its start marker.
				Assert.True(PropManager.Instance.Count >= 2);
				// Every sixth level, at indices 5, 11, 17 and 23, must have a boss as its first
				// enemy. Its type is chosen by level / 6: for example, 11 / 6 = 1 gives
				// BossControllerType2.
				if ((level + 1) % 6 == 0)
				{
					Assert.IsType(bosses[level / 6], EnemyManager.Instance.getGameObjectByIndex(0));
				}
				doors += GenericObjectManager.Instance.Count;
				pickups += PickupManager.Instance.Count;
			}
			// The door and pickup totals are summed across all levels, so these are minimums for
			// the whole game, not for each level.
			Assert.True(doors >= 6);
			Assert.True(pickups >= 24);
		}
	}
}
