/*
 * Shows the game-over title with the run's score and a single Continue button. onEnter starts the
 * game-over music and registers the button. It reads the score as CurrentScore plus LevelScore
 * before it calls resetGlobalStats and Save, so the number shown is the one from before the reset.
 * Selecting Continue plays a sound and sets Result to Continue.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace ActionCommander {
    public class GameOverScreen : Screen {

		// Constructor
		public GameOverScreen() {
			// Resources
			int buttonWidth = ScreenManager.Instance.ButtonsTexture.Width;
			int buttonHeight = ScreenManager.Instance.ButtonsTexture.Height/(ButtonManager.Instance.ButtonCount*2);
			this.m_continueButton = new ButtonManager.Button(16, 3, buttonWidth, buttonHeight, ButtonManager.ButtonType.Continue);
			this.m_continueButton.Select += new ButtonManager.Button.OnSelected(this.onContinueSelected);
			this.m_scoreTexture = new Texture2D("/Application/Resources/Textures/"+LocaleManager.Instance.getStringById(m_scoreTextureName)+".png", false); this.m_scoreTexture.SetFilter(TextureFilterMode.Nearest);
		}

		public override void onEnter() {
			SoundManager.Instance.playMusic("MENU_Game_Over", false);
			ButtonManager.Instance.registerButton(this.m_continueButton);
			// Only one button is registered, so selection index 0 is the Continue button.
			ButtonManager.Instance.GamepadSelection = 0;
			// Score
			this.m_score = GlobalDataManager.Instance.CurrentScore+GlobalDataManager.Instance.LevelScore;
			// Save
			GlobalDataManager.Instance.resetGlobalStats();
			GlobalDataManager.Instance.Save();
		}

		public override void onLeave() {}

		public override void update(float deltaTime) {}

		public override void render() {
			ScreenManager.Instance.renderTitle(ScreenManager.TitleType.GameOver);
			// The label sits at UIStartX and the number is right-aligned at UIStartX+89 on the
			// same row 31, so the digits end at a fixed x whatever their count.
			ScreenManager.Instance.renderSprite(this.m_scoreTexture, ScreenManager.Instance.UIStartX, 31, 0, 0, -1, -1);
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
		private int m_score;
		private static readonly String m_scoreTextureName = "AC_Clear_Text_Score";
		#endregion
    }
}
