/*
 * Shows a menu with Continue, New Game and Back buttons under the continue title. The buttons are
 * built once in the constructor and registered with ButtonManager on every onEnter. update does
 * nothing, so all input arrives through the three Select callbacks. Each callback plays a menu
 * sound and writes a value to ScreenManager.Instance.Result, which is how the screen reports the
 * player's choice.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace ActionCommander {
    public class ContinueScreen : Screen {

		// Constructor
		public ContinueScreen() {
			// Resources
			int buttonWidth = ScreenManager.Instance.ButtonsTexture.Width;
			// The buttons texture height is split into ButtonCount*2 equal rows, and one row is
			// used as the button height; a 640-pixel texture with 8 buttons gives 40.
			int buttonHeight = ScreenManager.Instance.ButtonsTexture.Height/(ButtonManager.Instance.ButtonCount*2);
			// y is the screen height less one title's height (TitlesTexture height divided by
			// TitleCount), one button height and a 3-pixel gap.
			int y = ScreenManager.Instance.ScreenHeight-(ScreenManager.Instance.TitlesTexture.Height/ScreenManager.Instance.TitleCount)-buttonHeight-3;
			// Continue is placed one step of buttonHeight+2 from y and New Game three steps,
			// leaving an empty slot between them; with screen 272, title 40 and button 40, y is
			// 189, Continue 147 and New Game 63.
			this.m_continueButton = new ButtonManager.Button(16, y-(buttonHeight+2), buttonWidth, buttonHeight, ButtonManager.ButtonType.Continue);
			this.m_continueButton.Select += new ButtonManager.Button.OnSelected(this.onContinueSelected);
			this.m_newGameButton = new ButtonManager.Button(16, y-(buttonHeight+2)*3, buttonWidth, buttonHeight, ButtonManager.ButtonType.NewGame);
			this.m_newGameButton.Select += new ButtonManager.Button.OnSelected(this.onNewGameSelected);
			this.m_backButton = new ButtonManager.Button(16, 3, buttonWidth, buttonHeight, ButtonManager.ButtonType.Back);
			this.m_backButton.Select += new ButtonManager.Button.OnSelected(this.onBackSelected);
		}

		public override void onEnter() {
			ButtonManager.Instance.registerButton(this.m_continueButton);
			ButtonManager.Instance.registerButton(this.m_newGameButton);
			ButtonManager.Instance.registerButton(this.m_backButton);
			ButtonManager.Instance.GamepadSelection = 0;
		}

		public override void onLeave() {}

		public override void update(float deltaTime) {}

		public override void render() {
			ScreenManager.Instance.renderTitle(ScreenManager.TitleType.Continue);
		}

		// Select
		private void onContinueSelected() {
			SoundManager.Instance.playEffect("MENU_Forward", false, 1.0f);
			ScreenManager.Instance.Result = ScreenManager.ResultType.Continue;
		}

		private void onNewGameSelected() {
			SoundManager.Instance.playEffect("MENU_Forward", false, 1.0f);
			ScreenManager.Instance.Result = ScreenManager.ResultType.NewGame;
		}

		private void onBackSelected() {
			SoundManager.Instance.playEffect("MENU_Backward", false, 1.0f);
			// Back reports Quit rather than a value of its own, so choosing it has the same effect
			// as any other Quit result.
			ScreenManager.Instance.Result = ScreenManager.ResultType.Quit;
		}

        #region Variables
		private ButtonManager.Button m_continueButton;
		private ButtonManager.Button m_newGameButton;
		private ButtonManager.Button m_backButton;
		#endregion
    }
}
