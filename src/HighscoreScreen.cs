/*
 * Shows the end screen with the score label and number laid out as on the game-over screen, plus
 * the NewHighScore image, which blinks. onEnter starts the end music, registers the Continue
 * button and reads the score before it resets and saves the global stats. update runs a timer that
 * loops every second, and render uses it to show the image during the first half of each second.
 * Selecting Continue plays a sound and sets Result to Continue.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace ActionCommander {
    public class HighscoreScreen : Screen {

		// Constructor
		public HighscoreScreen() {
			// Resources
			int buttonWidth = ScreenManager.Instance.ButtonsTexture.Width;
			int buttonHeight = ScreenManager.Instance.ButtonsTexture.Height/(ButtonManager.Instance.ButtonCount*2);
			this.m_continueButton = new ButtonManager.Button(16, 3, buttonWidth, buttonHeight, ButtonManager.ButtonType.Continue);
			this.m_continueButton.Select += new ButtonManager.Button.OnSelected(this.onContinueSelected);
			this.m_scoreTexture = new Texture2D("/Application/Resources/Textures/"+LocaleManager.Instance.getStringById(m_scoreTextureName)+".png", false); this.m_scoreTexture.SetFilter(TextureFilterMode.Nearest);
			this.m_hiScoreTexture = new Texture2D("/Application/Resources/Textures/"+LocaleManager.Instance.getStringById(m_hiScoreTextureName)+".png", false); this.m_hiScoreTexture.SetFilter(TextureFilterMode.Nearest);
		}

		public override void onEnter() {
			SoundManager.Instance.playMusic("MUSIC_Game_End", false);
			ButtonManager.Instance.registerButton(this.m_continueButton);
			ButtonManager.Instance.GamepadSelection = 0;
			// Score
			this.m_score = GlobalDataManager.Instance.CurrentScore+GlobalDataManager.Instance.LevelScore;
			// Save
			GlobalDataManager.Instance.resetGlobalStats();
			GlobalDataManager.Instance.Save();
		}

		public override void onLeave() {}

		public override void update(float deltaTime) {
			this.m_timer += deltaTime;
			// The timer stays in [0,1); subtracting instead of zeroing keeps the leftover time so
			// the blink period stays at one second.
			if (this.m_timer >= 1.0f)
				this.m_timer -= 1.0f;
		}

		public override void render() {
			// The title reuses the GameOver title type.
			ScreenManager.Instance.renderTitle(ScreenManager.TitleType.GameOver);
			ScreenManager.Instance.renderSprite(this.m_scoreTexture, ScreenManager.Instance.UIStartX, 31, 0, 0, -1, -1);
			// The image is visible in the first half of each second: shown at 0.3, hidden at 0.7.
			if (this.m_timer < 0.5f) {
				// Shifting right by 1 halves the free width and centres the image; a 960-wide
				// screen and a 400-wide image give x 280.
				int x = (ScreenManager.Instance.ScreenWidth-this.m_hiScoreTexture.Width) >> 1;
				int y = 45;
				ScreenManager.Instance.renderSprite(this.m_hiScoreTexture, x, y, 0, 0, -1, -1);
			}
			ScreenManager.Instance.renderNumber(this.m_score, ScreenManager.Instance.UIStartX+89, 31, ScreenManager.DigitType.Score, ScreenManager.Alignment.Right, false, -1);
		}

		// Select
		private void onContinueSelected() {
			SoundManager.Instance.playEffect("MENU_Backward", false, 1.0f);
			ScreenManager.Instance.Result = ScreenManager.ResultType.Continue;
		}

        #region Variables
		private ButtonManager.Button m_continueButton;
		private Texture2D m_scoreTexture;
		private Texture2D m_hiScoreTexture;
		private float m_timer;
		private int m_score;
		private static readonly String m_scoreTextureName = "AC_Clear_Text_Score";
		private static readonly String m_hiScoreTextureName = "AC_NewHighScore";
		#endregion
    }
}
