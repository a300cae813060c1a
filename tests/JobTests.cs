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
				(System.Action)(() => effect = SoundManager.Instance.playEffect("MENU_Forward")), "wait 1");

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
				Run(ContinueGame, (System.Action)(() => GlobalDataManager.Instance.Sensitivity = sensitivity),
					(System.Action)(() => turned[sensitivity / 9] = Player.Camera.Angle), "stick 0 0 1 0 10",
					(System.Action)(() => turned[sensitivity / 9] -= Player.Camera.Angle));
			}
			Assert.True(turned[1] > turned[0] * 2, turned[0] + " " + turned[1]);
		}

		[Fact]
		public void HelpPagesRunFromSettingsAndReturnThere()
		{
			string output = Run(SkipLogos, Button(13), "wait 2", Button(14), "wait 2",
				Button(44), Button(44), Button(44), Button(44), Button(44), Button(44), Button(44), "wait 2");

			Assert.IsType<HelpScreen>(Screen);
			Assert.Contains("AC_Help_Right_Shoot1.png", output);

			Run(SkipLogos, Button(13), "wait 2", Button(14), "wait 2",
				Button(44), Button(44), Button(44), Button(44), Button(44), Button(44), Button(44), Button(44), "wait 2");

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
	}
}
