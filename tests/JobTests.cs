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
			string output = Run("wait 760");

			Assert.Contains("AC_Startup_ElroTro.png", output);
			Assert.Contains("AC_Startup_MideRo.png", output);
			Assert.Contains("AC_Startup_TalveLix.png", output);
			Assert.Contains("music: MUSIC_Main_Menu", output);
			Assert.IsType<SplashScreen>(Screen);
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
			Assert.Equal(0.0f, effect.Player.Volume);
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
				int sensitivity = i * 9;
				WriteSave(1);
				Run(ContinueGame, Do(() => GlobalDataManager.Instance.Sensitivity = sensitivity),
					Do(() => turned[sensitivity / 9] = Player.Camera.Angle), "stick 0 0 1 0 10",
					Do(() => turned[sensitivity / 9] -= Player.Camera.Angle));
			}
			Assert.True(turned[1] > turned[0] * 2, turned[0] + " " + turned[1]);
		}

		[Fact]
		public void HelpPagesRunFromSettingsAndReturnThere()
		{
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
			Assert.Equal("2", File.ReadAllLines(SaveFile)[0]);

			string output = Run(SkipLogos, Button(23), "wait 2", Button(14), "wait 2", Button(23), "wait 2");

			Assert.IsType<CutsceneScreen>(Screen);
			Assert.Equal(0, GlobalDataManager.Instance.CurrentLevel);
			Assert.Equal("0", File.ReadAllLines(SaveFile)[0]);
			Assert.Contains("AC_Text_Sure.png", output);
		}
	
		[Fact]
		public void PlayerMovesByPadStickAndTouchAndTurnsByStickAndDrag()
		{
			WriteSave(1);
			Vector2[] positions = new Vector2[4];
			float[] angles = new float[3];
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
					enemy = new EnemyControllerType1(new Vector2(5.5f, 6.5f), null);
					EnemyManager.Instance.register(enemy);
					enemy.start();
				}), "R", "wait 10", "R", "wait 30", Do(() => blibs[0] = GlobalDataManager.Instance.CurrentWeaponLevelBlibs),
				"stick 0 0 1 0 30", "R", "wait 40", Do(() => blibs[1] = GlobalDataManager.Instance.CurrentWeaponLevelBlibs));

			Assert.Equal(EnemyController.State.Falling, enemy.CurrentState);
			Assert.Equal(1, GlobalDataManager.Instance.LevelKills);
			Assert.True(GlobalDataManager.Instance.LevelScore > 0);
			Assert.Equal(2, blibs[0]);
			Assert.Equal(1, blibs[1]);
		}

		[Fact]
		public void DashPushesAndHurtsFoes()
		{
			EnemyController enemy = null;
			Run(NewGame, Do(() =>
				{
					enemy = new EnemyControllerType1(new Vector2(5.5f, 8.5f), null);
					EnemyManager.Instance.register(enemy);
					enemy.start();
				}), "L", "wait 40");

			Assert.True(enemy.Position.Y < 8.0f, "pushed to " + enemy.Position.Y);
			Assert.Equal(EnemyController.State.Falling, enemy.CurrentState);
		}

		[Fact]
		public void FoesSeeWalkHitAndShootWithADamageFlash()
		{
			EnemyController melee = null;
			int hitPoints = 0;
			string output = Run(NewGame, Do(() =>
				{
					melee = new EnemyControllerType1(new Vector2(5.5f, 6.5f), null);
					EnemyManager.Instance.register(melee);
					melee.start();
				}), "wait 240", Do(() => hitPoints = Player.HitPoints), "wait 30");

			Assert.True(melee.Position.Y > 7.5f, "walked to " + melee.Position.Y);
			Assert.True(hitPoints < 100);
			Assert.Contains("White.png", output.Substring(output.IndexOf("AC_HUD_HPBox.png")));

			EnemyController shooter = null;
			int bullets = 0;
			Run(NewGame, Do(() =>
				{
					shooter = new EnemyControllerType2(new Vector2(5.5f, 4.5f), null);
					EnemyManager.Instance.register(shooter);
					shooter.start();
				}), "wait 150", Do(() => bullets = EnemyBulletManager.Instance.Count), "wait 60");

			Assert.True(bullets > 0 || Player.HitPoints < 100);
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
				Vector2[] positions = new Vector2[PickupManager.Instance.Count];
				for (int i = 0; i < positions.Length; i++)
				{
					positions[i] = ((PickupController)PickupManager.Instance.getGameObjectByIndex(i)).Position;
				}
				foreach (Vector2 position in positions)
				{
					Player.Camera.Position2D = position;
					PickupManager.Instance.update(0.0f);
				}
			};
			Run(ContinueGame, Do(() =>
				{
					Player.receiveDamage(50);
					hitPoints = Player.HitPoints;
					door = (DoorController)GenericObjectManager.Instance.getGameObjectByIndex(0);
					Player.Camera.Position2D = door.Position + new Vector2(0.0f, 1.0f);
				}), "wait 5", Do(() => closed[0] = door.CollisionEnabled), Do(walkOntoEachPickup),
				"wait 1", Do(() => Player.Camera.Position2D = door.Position + new Vector2(0.0f, 1.0f)),
				"wait 5", Do(() => closed[1] = door.CollisionEnabled));

			Assert.Equal(hitPoints + 40, Player.HitPoints);
			Assert.Equal(0, PickupManager.Instance.Count);
			Assert.True(closed[0]);
			Assert.True(Player.HasPickup(PickupController.PickupType.KeyRed));
			Assert.False(closed[1]);
		}
	}
}
