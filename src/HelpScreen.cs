/*
 * Steps through eight animated help images, one for each press of Continue. The constructor loads
 * all eight textures and the button, and onEnter resets the screen to stage 0. Each selection from
 * stage 0 to 6 moves to the next stage; selecting on stage 7 sets Result to Continue.
 * _configureStage picks the stage's texture, puts it against the left edge on even stages and the
 * right edge on odd ones, and restarts a four-frame animation. update advances that animation
 * every 0.25 seconds, and render draws one frame of the vertical strip.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

namespace ActionCommander {
	public class HelpScreen : Screen {

		// Constructor
		public HelpScreen() {
			// Resources
			this.m_leftMoveTexture = new Texture2D("/Application/Resources/Textures/"+LocaleManager.Instance.getStringById(m_leftMoveTextureName)+".png", false); this.m_leftMoveTexture.SetFilter(TextureFilterMode.Nearest);
			this.m_rightAimTexture = new Texture2D("/Application/Resources/Textures/"+LocaleManager.Instance.getStringById(m_rightAimTextureName)+".png", false); this.m_rightAimTexture.SetFilter(TextureFilterMode.Nearest);
			this.m_leftSlideTexture = new Texture2D("/Application/Resources/Textures/"+LocaleManager.Instance.getStringById(m_leftSlideTextureName)+".png", false); this.m_leftSlideTexture.SetFilter(TextureFilterMode.Nearest);
			this.m_rightShootTexture = new Texture2D("/Application/Resources/Textures/"+LocaleManager.Instance.getStringById(m_rightShootTextureName)+".png", false); this.m_rightShootTexture.SetFilter(TextureFilterMode.Nearest);
			this.m_leftMoveTexture1 = new Texture2D("/Application/Resources/Textures/"+LocaleManager.Instance.getStringById(m_leftMoveTexture1Name)+".png", false); this.m_leftMoveTexture1.SetFilter(TextureFilterMode.Nearest);
			this.m_rightAimTexture1 = new Texture2D("/Application/Resources/Textures/"+LocaleManager.Instance.getStringById(m_rightAimTexture1Name)+".png", false); this.m_rightAimTexture1.SetFilter(TextureFilterMode.Nearest);
			this.m_leftSlideTexture1 = new Texture2D("/Application/Resources/Textures/"+LocaleManager.Instance.getStringById(m_leftSlideTexture1Name)+".png", false); this.m_leftSlideTexture1.SetFilter(TextureFilterMode.Nearest);
			this.m_rightShootTexture1 = new Texture2D("/Application/Resources/Textures/"+LocaleManager.Instance.getStringById(m_rightShootTexture1Name)+".png", false); this.m_rightShootTexture1.SetFilter(TextureFilterMode.Nearest);
			// Button
			int buttonWidth = ScreenManager.Instance.ButtonsTexture.Width;
			int buttonHeight = ScreenManager.Instance.ButtonsTexture.Height/(ButtonManager.Instance.ButtonCount*2);
			// Same layout rule as the menu buttons: screen height less a title, a button and 3
			// pixels.
			int y = ScreenManager.Instance.ScreenHeight-(ScreenManager.Instance.TitlesTexture.Height/ScreenManager.Instance.TitleCount)-buttonHeight-3;
			this.m_continueButton = new ButtonManager.Button(16, y, buttonWidth, buttonHeight, ButtonManager.ButtonType.Continue);
			this.m_continueButton.Select += new ButtonManager.Button.OnSelected(this.onContinueSelected);
		}

		public override void onEnter() {
			ButtonManager.Instance.registerButton(this.m_continueButton);
			ButtonManager.Instance.GamepadSelection = 0;
			// Configure
			this.m_stage = 0;
			this._configureStage();
		}

		public override void onLeave() {}

		public override void update(float deltaTime) {
			// Subtracting the duration keeps the leftover time; at 0.2 plus a 0.1 delta the frame
			// steps and 0.05 carries over. At most one frame is stepped per update, and the frame
			// wraps from 3 back to 0.
			this.m_timer += deltaTime;
			if (this.m_timer >= this.m_duration) {
				this.m_timer -= this.m_duration;
				this.m_frame = (this.m_frame+1)%this.m_frameCount;
			}
		}

		public override void render() {
			ScreenManager.Instance.renderTitle(ScreenManager.TitleType.Help);
			int textureWidth = this.m_texture.Width;
			// Each texture is a vertical strip of m_frameCount frames; a 400-pixel-high texture
			// gives 100-pixel frames, and frame 2 starts at source y 200.
			int textureHeight = this.m_texture.Height/this.m_frameCount;
			ScreenManager.Instance.renderSprite(this.m_texture, this.m_x, 0, 0, textureHeight*this.m_frame, textureWidth, textureHeight);
		}

		private void onContinueSelected() {
			// Stages 0 to 6 step forward without a sound; only leaving stage 7 plays one and ends
			// the screen.
			switch (this.m_stage) {
				case 0 :
				case 1 :
				case 2 :
				case 3 :
				case 4 :
				case 5 :
				case 6 : {
					// Next stage
					this.m_stage++;
					this._configureStage();
					ButtonManager.Instance.GamepadSelection = 0;
				} break;
				case 7 : {
					// Exit
					this.m_stage++;
					SoundManager.Instance.playEffect("MENU_Backward", false, 1.0f);
					ScreenManager.Instance.Result = ScreenManager.ResultType.Continue;
				} break;
			}
		}

		private void _configureStage() {
			// Variables
			bool left = (this.m_stage%2) == 0;
			Texture2D[] textures = new Texture2D[] {
				this.m_leftMoveTexture, this.m_rightAimTexture,
				this.m_leftSlideTexture, this.m_rightShootTexture,
				this.m_leftMoveTexture1, this.m_rightAimTexture1,
				this.m_leftSlideTexture1, this.m_rightShootTexture1
			};
			// Animation
			this.m_frame = 0;
			this.m_frameCount = 4;
			this.m_timer = 0.0f;
			this.m_duration = m_dragDuration;
			// Configure
			this.m_texture = textures[this.m_stage];
			// Right-side images end at ScreenWidth; a 300-wide texture on a 960-wide screen starts
			// at x 660.
			this.m_x = left ? 0 : (ScreenManager.Instance.ScreenWidth-this.m_texture.Width);
		}

        #region Variables
		private ButtonManager.Button m_continueButton;
		private Texture2D m_leftMoveTexture;
		private Texture2D m_rightAimTexture;
		private Texture2D m_leftSlideTexture;
		private Texture2D m_rightShootTexture;
		private Texture2D m_leftMoveTexture1;
		private Texture2D m_rightAimTexture1;
		private Texture2D m_leftSlideTexture1;
		private Texture2D m_rightShootTexture1;
		private static readonly String m_leftMoveTextureName = "AC_Help_Left_Move";
		private static readonly String m_rightAimTextureName = "AC_Help_Right_Aim";
		private static readonly String m_leftSlideTextureName = "AC_Help_Left_Slide";
		private static readonly String m_rightShootTextureName = "AC_Help_Right_Shoot";
		private static readonly String m_leftMoveTexture1Name = "AC_Help_Left_Move1";
		private static readonly String m_rightAimTexture1Name = "AC_Help_Right_Aim1";
		private static readonly String m_leftSlideTexture1Name = "AC_Help_Left_Slide1";
		private static readonly String m_rightShootTexture1Name = "AC_Help_Right_Shoot1";
		// Animation
		private int m_frame;
		private float m_timer;
		// Texture
		private Texture2D m_texture;
		private int m_x;
		// Stage
		private int m_stage;
		// Animation
		private int m_frameCount = 4;
		private float m_duration = m_dragDuration;
		/// <summary>
		/// Seconds per animation frame.
		/// </summary>
		private static readonly float m_dragDuration = 0.25f;
        #endregion
	}
}
