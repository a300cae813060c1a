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
	}
}
