/*
 * Plays the game end to end from scripted input, then checks the console lines printed during the
 * run and the state the game's singletons hold afterwards. String steps are input-script commands:
 * "wait 40" is forty empty frames, "Up 20" holds Up for twenty frames and releases it on a
 * twenty-first, and "stick 0 -1 0 0 150" holds the left stick's Y at -1 for 150 frames. A texture
 * name reaches the output only on a frame whose drawn set differs from the previous frame's. A
 * sound or music name is printed each time a player starts.
 */
using System;
using System.IO;
using Sce.PlayStation.Core;
using Xunit;

namespace ActionCommander.Tests
{
	/// <summary>
	/// One test a job, each run from Main on an input script.
	/// </summary>
	public class JobTests : Game
	{
		[Fact]
		public void StartShowsTheThreeLogosThenTheTitle()
		{
			// At 60 paced frames a second, 760 frames are about 12.7 seconds, enough for the three
			// logos to pass and the title to settle.
			string output = Run("wait 760");

			Assert.Contains("AC_Startup_ElroTro.png", output);
			Assert.Contains("AC_Startup_MideRo.png", output);
			Assert.Contains("AC_Startup_TalveLix.png", output);
			Assert.Contains("music: MUSIC_Main_Menu", output);
			Assert.IsType<SplashScreen>(Screen);
			// Only the text after the last screen line is searched, so the animated logo must be
			// in the final drawn set, not merely on an earlier frame.
			Assert.Contains("AC_AnimatedLogo.png", output.Substring(output.LastIndexOf("screen:")));
		}

		[Fact]
		public void MenusWorkByGamepadAndByTouch()
		{
			// The first Down wakes the gamepad on Start, the second moves to Settings.
			string output = Run(SkipLogos, "Down", "Down", "Enter", "wait 2");

			Assert.IsType<SettingsScreen>(Screen);
			Assert.Contains("sound: MENU_Highlight", output);
			Assert.Contains("sound: MENU_Forward", output);

			output = Run(SkipLogos, Button(3), "wait 2");

			Assert.IsType<CreditsScreen>(Screen);
			Assert.Contains("sound: MENU_Highlight", output);
		}
	
		[Fact]
		public void SettingsMuteEffectsAndMusicAndSaveOnBack()
		{
			SoundManager.SoundSource effect = null;
			Run(SkipLogos, Button(13), "wait 2", Button(44), Button(34),
				Do(() => effect = SoundManager.Instance.playEffect("MENU_Forward")), "wait 1");

			Assert.False(SoundManager.Instance.SfxOn);
			Assert.False(SoundManager.Instance.MusicOn);
			// With effects muted, an effect started after the toggle gets a player at volume 0.
			Assert.Equal(0.0f, effect.Player.Volume);
			// The settings are still open, so nothing has been saved yet; the next run leaves them
			// and the file appears.
			Assert.False(File.Exists(SaveFile));

			Run(SkipLogos, Button(13), "wait 2", Button(44), Button(3), "wait 2");

			Assert.IsType<SplashScreen>(Screen);
			Assert.Equal(new string[] { "False", "True" }, File.ReadAllLines(SaveFile)[5..7]);
		}

		[Fact]
		public void SensitivityFollowsLeftRightAndTouchAndTurnsFaster()
		{
			Run(SkipLogos, Button(13), "wait 2", Button(24), "wait 2", "Right", "Right", "Right");

			Assert.IsType<SensitivityScreen>(Screen);
			Assert.Equal(7, GlobalDataManager.Instance.Sensitivity);

			// The third box from the left is box 2.
			Run(SkipLogos, Button(13), "wait 2", Button(24), "wait 2", "touch -0.2 0.088 1", Button(3), "wait 2");

			Assert.IsType<SettingsScreen>(Screen);
			Assert.Equal(2, GlobalDataManager.Instance.Sensitivity);

			float[] turned = new float[2];
			for (int i = 0; i < 2; i++)
			{
				// sensitivity / 9 maps the runs at sensitivity 0 and 9 to slots 0 and 1; each slot
				// ends as the angle before ten frames of full right stick minus the angle after.
				int sensitivity = i * 9;
				WriteSave(1);
				Run(ContinueGame, Do(() => GlobalDataManager.Instance.Sensitivity = sensitivity),
					Do(() => turned[sensitivity / 9] = Player.Camera.Angle), "stick 0 0 1 0 10",
					Do(() => turned[sensitivity / 9] -= Player.Camera.Angle));
			}
			// The top setting must turn more than twice as far in the same ten frames.
			Assert.True(turned[1] > turned[0] * 2, turned[0] + " " + turned[1]);
		}

		[Fact]
		public void HelpPagesRunFromSettingsAndReturnThere()
		{
			// Tutorial[1..] leaves out the sequence's first element, which keeps the run on a help
			// page; the full sequence ends back in Settings.
			string output = Run(SkipLogos, Button(13), "wait 2", Button(14), "wait 2", Tutorial[1..], "wait 2");

			Assert.IsType<HelpScreen>(Screen);
			Assert.Contains("AC_Help_Right_Shoot1.png", output);

			Run(SkipLogos, Button(13), "wait 2", Button(14), "wait 2", Tutorial, "wait 2");

			Assert.IsType<SettingsScreen>(Screen);
			Assert.Equal(3, ButtonManager.Instance.GamepadSelection);
		}

		[Fact]
		public void CreditsScrollThenGoBackToTheTitle()
		{
			string output = Run(SkipLogos, Button(3), "wait 150", "touch 0.3 0 1", "wait 2");

			Assert.Contains("AC_Credits.png", output);
			Assert.IsType<SplashScreen>(Screen);
			Assert.Equal(2, ButtonManager.Instance.GamepadSelection);
		}

		[Fact]
		public void NewGameWithoutSavePlaysTheCutsceneAndTutorialThenLevelOne()
		{
			string output = Run(NewGame);

			Assert.Contains("AC_CS_1_1.png", output);
			Assert.Contains("music: MUSIC_Cutscene_v01", output);
			Assert.Contains("AC_Help_Left_Move.png", output);
			Assert.Contains("AC_LevelStart_Banner.png", output);
			Assert.Contains("music: MUSIC_World01", output);
			Assert.IsType<GameScreen>(Screen);
			Assert.Equal(PlayerController.State.Controllable, Player.CurrentState);
			Assert.Equal(0, GlobalDataManager.Instance.CurrentLevel);

			// A finger held for several frames skips one slide.
			output = Run(SkipLogos, Button(23), "wait 5", "touch 0.2 0.2 5", "wait 1");

			Assert.Contains("AC_CSTB_1_1_2", output);
			Assert.DoesNotContain("AC_CSTB_1_1_3", output);
		}

		[Fact]
		public void ASaveOffersContinueOrAConfirmedNewGame()
		{
			WriteSave(2);
			Run(ContinueGame);

			Assert.IsType<GameScreen>(Screen);
			Assert.Equal(2, GlobalDataManager.Instance.CurrentLevel);
			Assert.Equal(PlayerController.State.Controllable, Player.CurrentState);

			Run(SkipLogos, Button(23), "wait 2", Button(14), "wait 2", Button(3), "wait 2");

			Assert.IsType<ContinueScreen>(Screen);
			Assert.Equal(1, ButtonManager.Instance.GamepadSelection);
			// Stopping at the continue-or-new choice leaves the save at level 2.
			Assert.Equal("2", File.ReadAllLines(SaveFile)[0]);

			string output = Run(SkipLogos, Button(23), "wait 2", Button(14), "wait 2", Button(23), "wait 2");

			Assert.IsType<CutsceneScreen>(Screen);
			Assert.Equal(0, GlobalDataManager.Instance.CurrentLevel);
			// Only the confirmed new game puts level 0 in the save.
			Assert.Equal("0", File.ReadAllLines(SaveFile)[0]);
			Assert.Contains("AC_Text_Sure.png", output);
		}
	
		[Fact]
		public void PlayerMovesByPadStickAndTouchAndTurnsByStickAndDrag()
		{
			WriteSave(1);
			Vector2[] positions = new Vector2[4];
			float[] angles = new float[3];
			// Three moves must each carry the camera over 0.3 units towards smaller Y: Up held 20
			// frames, the left stick at Y -1 for 20 frames, and a 20-frame drag from y 0.2 to 0 at
			// x -0.3 with 10 idle frames after; right stick and a rightward drag then turn the
			// view.
			Run(ContinueGame, Do(() => positions[0] = Player.Camera.Position2D),
				"Up 20", Do(() => positions[1] = Player.Camera.Position2D),
				"stick 0 -1 0 0 20", Do(() => positions[2] = Player.Camera.Position2D),
				"drag -0.3 0.2 -0.3 0 20", "wait 10", Do(() => { positions[3] = Player.Camera.Position2D; angles[0] = Player.Camera.Angle; }),
				"stick 0 0 1 0 10", Do(() => angles[1] = Player.Camera.Angle),
				"drag 0.1 0.2 0.3 0.2 20", "wait 30", Do(() => angles[2] = Player.Camera.Angle));

			// Forward is -Z, up the map.
			Assert.True(positions[1].Y < positions[0].Y - 0.3f);
			Assert.True(positions[2].Y < positions[1].Y - 0.3f);
			Assert.True(positions[3].Y < positions[2].Y - 0.3f);
			// Right turns the view clockwise, to smaller angles.
			Assert.True(angles[1] < angles[0] - 0.1f);
			Assert.True(angles[2] < angles[1] - 0.1f);
		}

		[Fact]
		public void ShotsThatHitScoreAndRaiseTheWeaponAndMissesLowerIt()
		{
			EnemyController enemy = null;
			int[] blibs = new int[2];
			Run(NewGame, Do(() =>
				{
					// (5.5, 7.5) is two units up the hall from the spawn, as the last test notes,
					// so this foe at (5.5, 6.5) is three units straight ahead.
					enemy = new EnemyControllerType1(new Vector2(5.5f, 6.5f), null);
					EnemyManager.Instance.register(enemy);
					enemy.start();
				}), "R", "wait 10", "R", "wait 30", Do(() => blibs[0] = GlobalDataManager.Instance.CurrentWeaponLevelBlibs),
				"stick 0 0 1 0 30", "R", "wait 40", Do(() => blibs[1] = GlobalDataManager.Instance.CurrentWeaponLevelBlibs));

			Assert.Equal(EnemyController.State.Falling, enemy.CurrentState);
			Assert.Equal(1, GlobalDataManager.Instance.LevelKills);
			Assert.True(GlobalDataManager.Instance.LevelScore > 0);
			// Two R shots at the foe leave the weapon at 2 blibs; once 30 frames of right stick
			// turn the view away, a third shot misses and drops it to 1.
			Assert.Equal(2, blibs[0]);
			Assert.Equal(1, blibs[1]);
		}

		[Fact]
		public void DashPushesAndHurtsFoes()
		{
			EnemyController enemy = null;
			Run(NewGame, Do(() =>
				{
					// (5.5, 8.5) is one unit ahead of the spawn.
					enemy = new EnemyControllerType1(new Vector2(5.5f, 8.5f), null);
					EnemyManager.Instance.register(enemy);
					enemy.start();
				}), "L", "wait 40");

			// The push must carry it over half a unit further up the hall, from 8.5 to below 8.0.
			Assert.True(enemy.Position.Y < 8.0f, "pushed to " + enemy.Position.Y);
			Assert.Equal(EnemyController.State.Falling, enemy.CurrentState);
			// A dash that ends on a foe already falling does not count the kill again.
			Assert.False(enemy.receiveDamage(100, Player));
			Assert.Equal(1, GlobalDataManager.Instance.LevelKills);
		}

		[Fact]
		public void FoesSeeWalkHitAndShootWithADamageFlash()
		{
			EnemyController melee = null;
			int hitPoints = 0;
			string output = Run(NewGame, Do(() =>
				{
					// Three units ahead, as in the shooting test; within 240 frames it must walk
					// over a unit towards the player, past 7.5.
					melee = new EnemyControllerType1(new Vector2(5.5f, 6.5f), null);
					EnemyManager.Instance.register(melee);
					melee.start();
				}), "wait 240", Do(() => hitPoints = Player.HitPoints), "wait 30");

			Assert.True(melee.Position.Y > 7.5f, "walked to " + melee.Position.Y);
			Assert.True(hitPoints < 100);
			// White.png is looked for only from the first logged frame that drew the HP box
			// onwards.
			Assert.Contains("White.png", output.Substring(output.IndexOf("AC_HUD_HPBox.png")));

			// A shooter's bullets are seen in flight before they hurt.
			int bullets = 0;
			// Thirty pairs of a five-frame wait and a sample keep the most bullets seen at once
			// over 150 frames.
			object[] watch = new object[60];
			for (int i = 0; i < watch.Length; i += 2)
			{
				watch[i] = "wait 5";
				watch[i + 1] = Do(() => bullets = System.Math.Max(bullets, EnemyBulletManager.Instance.Count));
			}
			Run(NewGame, Do(() =>
				{
					EnemyController shooter = new EnemyControllerType2(new Vector2(5.5f, 4.5f), null);
					EnemyManager.Instance.register(shooter);
					shooter.start();
				}), watch);

			Assert.True(bullets > 0);
			Assert.True(Player.HitPoints < 100);
		}

		[Fact]
		public void HealthPacksHealAndKeysOpenTheirDoors()
		{
			// Level 3 holds two health packs, the red key and the red door.
			WriteSave(2);
			DoorController door = null;
			bool[] closed = new bool[2];
			int hitPoints = 0;
			Action walkOntoEachPickup = () =>
			{
				// Positions are copied before any is visited, since taking a pickup removes it
				// from the manager, as the final count of 0 shows, which would shift the indices.
				Vector2[] positions = new Vector2[PickupManager.Instance.Count];
				for (int i = 0; i < positions.Length; i++)
				{
					positions[i] = ((PickupController)PickupManager.Instance.getGameObjectByIndex(i)).Position;
				}
				foreach (Vector2 position in positions)
				{
					// Each position is visited by moving the camera there and updating the pickups
					// once with zero elapsed time.
					Player.Camera.Position2D = position;
					PickupManager.Instance.update(0.0f);
				}
			};
			Run(ContinueGame, Do(() =>
				{
					Player.receiveDamage(50);
					hitPoints = Player.HitPoints;
					door = (DoorController)GenericObjectManager.Instance.getGameObjectByIndex(0);
					// The player stands one unit on the +Y side of the door before and after the
					// pickups, to find it closed without the key and open with it.
					Player.Camera.Position2D = door.Position + new Vector2(0.0f, 1.0f);
				}), "wait 5", Do(() => closed[0] = door.CollisionEnabled), Do(walkOntoEachPickup),
				"wait 1", Do(() => Player.Camera.Position2D = door.Position + new Vector2(0.0f, 1.0f)),
				"wait 5", Do(() => closed[1] = door.CollisionEnabled));

			// After 50 damage, the two health packs restore 40 between them.
			Assert.Equal(hitPoints + 40, Player.HitPoints);
			Assert.Equal(0, PickupManager.Instance.Count);
			Assert.True(closed[0]);
			Assert.True(Player.HasPickup(PickupController.PickupType.KeyRed));
			Assert.False(closed[1]);
		}
	
		[Fact]
		public void ClearingALevelTalliesThenContinuesToTheNextAndSaves()
		{
			// 150 frames of full forward stick reach the level's end; the tally then gets 200
			// frames before Button(3), and 70 more frames bring play back at level 1.
			string output = Run(NewGame, "stick 0 -1 0 0 150", "wait 10", Do(() => Assert.IsType<ClearedScreen>(Screen)), "wait 200", Button(3), "wait 70");

			Assert.Contains("AC_Clear_Text_Kills.png", output);
			Assert.Contains("AC_Clear_Rating.png", output);
			Assert.Contains("music: MENU_Victory", output);
			Assert.IsType<GameScreen>(Screen);
			Assert.Equal(1, GlobalDataManager.Instance.CurrentLevel);
			Assert.Equal(PlayerController.State.Controllable, Player.CurrentState);
			Assert.True(GlobalDataManager.Instance.CurrentScore > 0);
			Assert.Equal("1", File.ReadAllLines(SaveFile)[0]);
		}

		[Fact]
		public void DeathEndsInGameOverOrANewHighscoreAndResetsProgress()
		{
			WriteSave(3, 1000);
			string output = Run(ContinueGame, Do(() => Player.receiveDamage(500)), "wait 2");

			Assert.IsType<GameOverScreen>(Screen);
			Assert.Contains("music: MENU_Game_Over", output);
			Assert.Equal(new string[] { "0", "0", "1000" }, File.ReadAllLines(SaveFile)[0..3]);

			WriteSave(3, 1000);
			// A level score of 1500 beats the 1000, so death leads to the highscore screen and
			// 1500 is saved instead.
			Run(ContinueGame, Do(() => GlobalDataManager.Instance.LevelScore = 1500), Do(() => Player.receiveDamage(500)), "wait 2",
				Do(() => Assert.IsType<HighscoreScreen>(Screen)), Button(3), "wait 2");

			Assert.IsType<SplashScreen>(Screen);
			Assert.Equal(new string[] { "0", "0", "1500" }, File.ReadAllLines(SaveFile)[0..3]);
		}

		[Fact]
		public void PauseLowersTheFenceAndOffersSettingsSensitivityContinueAndQuit()
		{
			WriteSave(1);
			PauseFence.State[] fence = new PauseFence.State[2];
			Run(ContinueGame, "Start", "wait 40", Do(() => fence[0] = PauseFence.Instance.CurrentState),
				Button(44), Button(24), "wait 2", Do(() => Assert.IsType<SensitivityScreen>(Screen)), Button(3), "wait 2",
				Do(() => Assert.IsType<PauseScreen>(Screen)), Button(3), "wait 40", Do(() => fence[1] = PauseFence.Instance.CurrentState), "Up 20");

			Assert.Equal(PauseFence.State.Down, fence[0]);
			Assert.False(GlobalDataManager.Instance.SfxOn);
			Assert.Equal(PauseFence.State.Up, fence[1]);
			Assert.IsType<GameScreen>(Screen);
			Assert.Equal(PlayerController.State.Controllable, Player.CurrentState);
			// The closing Up 20 shows control came back: the camera must end below Y 11.
			Assert.True(Player.Camera.Position2D.Y < 11.0f);

			// A touch at the top centre pauses too; Quit asks first, and No goes back.
			WriteSave(1);
			string output = Run(ContinueGame, "touch 0 -0.45 1", "wait 40", Button(13), "wait 2", Button(3), "wait 2",
				Do(() => Assert.IsType<PauseScreen>(Screen)), Button(13), "wait 2", Button(23), "wait 40");

			Assert.Contains("AC_Text_Sure.png", output);
			Assert.IsType<SplashScreen>(Screen);
			Assert.Equal(PauseFence.State.Up, PauseFence.Instance.CurrentState);
		}

		/// <summary>
		/// Deals the boss a blow each half second until it falls; a blow while it warps or
		/// teleports does not land, and the next one does. A blow on the falling boss, as from a
		/// dash that ends on it, does not land either.
		/// </summary>
		private static object[] _killBoss()
		{
			// Ten blows 40 frames apart, 400 frames in all; the boss is taken as enemy 0.
			object[] steps = new object[20];
			for (int i = 0; i < steps.Length; i += 2)
			{
				steps[i] = Do(() =>
				{
					EnemyController boss = (EnemyController)EnemyManager.Instance.getGameObjectByIndex(0);
					if (boss.CurrentState != EnemyController.State.Falling)
					{
						boss.receiveDamage(500000, Player);
						if (boss.CurrentState == EnemyController.State.Falling)
						{
							Assert.False(boss.receiveDamage(500000, Player));
						}
					}
				});
				steps[i + 1] = "wait 40";
			}
			return steps;
		}

		[Fact]
		public void BossLevelsShowTheirBannerAndMusicAndEndWithTheBoss()
		{
			string[] music = { "MUSIC_Boss_v01", "MUSIC_Boss_v02", "MUSIC_Boss_v01" };
			for (int world = 0; world < 3; world++)
			{
				// Saves 5, 11 and 17 are the boss levels of the first three worlds, and the kill
				// leaves CurrentLevel at 6, 12 and 18.
				WriteSave(world * 6 + 5);
				string output = Run(ContinueGame, _killBoss());

				Assert.Contains("AC_BossStart_Banner.png", output);
				Assert.Contains("music: " + music[world], output);
				Assert.IsType<ClearedScreen>(Screen);
				Assert.Equal(world * 6 + 6, GlobalDataManager.Instance.CurrentLevel);
			}
		}

		[Fact]
		public void FinishingTheLastLevelPlaysTheEndingAndCreditsThenTheHighscore()
		{
			// Save 23 is the fourth world's boss, 18 + 5 in the same six-level numbering.
			WriteSave(23);
			string output = Run(ContinueGame, _killBoss(), "wait 200", Button(3), "wait 2", SkipSlides(7),
				"wait 150", "touch 0.2 0.2 1", "wait 2", Do(() => Assert.IsType<HighscoreScreen>(Screen)), Button(3), "wait 2");

			Assert.Contains("music: MUSIC_Boss_v02", output);
			Assert.Contains("AC_CS_5_1.png", output);
			Assert.Contains("AC_Credits.png", output);
			Assert.Contains("AC_NewHighScore.png", output);
			Assert.IsType<SplashScreen>(Screen);
			Assert.Equal("0", File.ReadAllLines(SaveFile)[0]);
		}

		[Fact]
		public void TheSystemLanguagePicksTheLocalisedArt()
		{
			string[] languages = { "en_GB.UTF-8", "fr_FR.UTF-8", "it_IT.UTF-8", "de_DE.UTF-8", "es_ES.UTF-8", "ja_JP.UTF-8" };
			string[] postfixes = { "_EN", "_FR", "_IT", "_GE", "_SP", "_JP" };
			string lang = System.Environment.GetEnvironmentVariable("LANG");
			try
			{
				// Each language opens the cutscene of another world, from a save at the world's
				// first level.
				for (int i = 0; i < languages.Length; i++)
				{
					System.Environment.SetEnvironmentVariable("LANG", languages[i]);
					// i % 4 gives worlds 0, 1, 2, 3, 0, 1; de_DE, for one, is world 3 and expects
					// AC_CSTB_4_1_1_GE.png.
					int world = i % 4;
					WriteSave(world * 6);
					string output = Run(SkipLogos, Button(23), "wait 2", world > 0 ? Button(34) : "wait 1", "wait 3");

					Assert.IsType<CutsceneScreen>(Screen);
					Assert.Contains("AC_CSTB_" + (world + 1) + "_1_1" + postfixes[i] + ".png", output);
				}
			}
			finally
			{
				// LANG is put back even when an assert fails, so later tests keep the starting
				// language.
				System.Environment.SetEnvironmentVariable("LANG", lang);
			}
		}

		[Fact]
		public void SettingsProgressAndHighscoreSurviveARestart()
		{
			// NewGame[1..] leaves out its first element; 150 frames of forward stick then clear
			// level 0, as in the clearing test.
			Run(SkipLogos, Button(13), "wait 2", Button(34), Button(3), "wait 2", NewGame[1..], "stick 0 -1 0 0 150", "wait 10");
			int highscore = GlobalDataManager.Instance.Highscore;

			// The values below are read in this second run, so they must have come back from the
			// saved file.
			Run(SkipLogos, Button(23), "wait 2");

			Assert.IsType<ContinueScreen>(Screen);
			Assert.False(GlobalDataManager.Instance.MusicOn);
			Assert.False(SoundManager.Instance.MusicOn);
			Assert.Equal(1, GlobalDataManager.Instance.CurrentLevel);
			Assert.True(highscore > 0);
			Assert.Equal(highscore, GlobalDataManager.Instance.Highscore);
		}

		[Fact]
		public void ResumingDropsTouchesAndTurning()
		{
			float[] turned = new float[2];
			for (int i = 0; i < 2; i++)
			{
				int run = i;
				WriteSave(1);
				// A 6-frame drag spans seven frames (Down, five Move frames ending at x 0.25, then
				// Up), followed by either a resume frame, which raises OnRestored, or one plain
				// frame.
				Run(ContinueGame, "drag 0.1 0.2 0.25 0.2 6", run == 1 ? "resume" : "wait 1",
					Do(() => turned[run] = Player.Camera.Angle), "wait 20", Do(() => turned[run] -= Player.Camera.Angle));
			}

			// Without the restore event a flick keeps the view turning.
			Assert.True(turned[0] > 0.05f);
			Assert.Equal(0.0f, turned[1]);
		}

		[Fact]
		public void EffectsFadeWithDistanceAndWallsAndLoopsGoQuietInPause()
		{
			SoundManager.SoundSource[] sources = new SoundManager.SoundSource[3];
			Action play = () =>
			{
				// Two and three units up the hall from the spawn, and three units away behind
				// the hall's west wall.
				Vector2[] positions = { new Vector2(5.5f, 7.5f), new Vector2(5.5f, 6.5f), new Vector2(2.5f, 9.5f) };
				for (int i = 0; i < 3; i++)
				{
					sources[i] = SoundManager.Instance.playEffect("ENEMY_Melee_Walk_Loop", true, 1.0f);
					sources[i].PositionalAttenuation = true;
					sources[i].Position = positions[i];
				}
			};
			float[] paused = new float[3];
			Run(NewGame, Do(play), "wait 1", Do(() => Assert.True(sources[0].Player.Volume > sources[1].Player.Volume)),
				Do(() => Assert.Equal(sources[1].Player.Volume * 0.1f, sources[2].Player.Volume, 5)),
				"Start", "wait 40", Do(() => { for (int i = 0; i < 3; i++) paused[i] = sources[i].Player.Volume; }),
				Button(3), "wait 40");

			// new float[3] is three zeros: every loop was silent while paused.
			Assert.Equal(new float[3], paused);
			Assert.True(sources[1].Player.Volume > 0.0f);
			Assert.True(sources[0].Player.Volume > sources[1].Player.Volume);
		}
	}
}
