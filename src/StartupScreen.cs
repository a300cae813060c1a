/*
 * Plays the startup logo sequence over a white full-screen quad. onEnter loads three logo
 * textures. update fades each logo in over 1 second, holds it for 2 and fades it out over 1, by
 * setting alpha from m_logoTimer. After the third logo it sets Result to Start. onLeave puts the
 * white texture back on both quads before it disposes the logos, so neither quad is left holding a
 * disposed texture.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;

namespace ActionCommander {
	public class StartupScreen : Screen {
		
		// Constructor
		public StartupScreen() {
			// Quads
			this.m_whiteQuad = new FullScreenQuad(ScreenManager.Instance.WhiteTexture);
			this.m_whiteQuad.Color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
			this.m_logoQuad = new FullScreenQuad(ScreenManager.Instance.WhiteTexture);
		}

		public override void onEnter() {
			this.m_color = new Vector4(1.0f, 1.0f, 1.0f, 0.0f);
			this.m_logoTimer = 0.0f;
			this.m_currentLogo = 0;
			// Logos
			this.m_logoTextures = new Texture2D[] {
				new Texture2D("/Application/Resources/Textures/AC_Startup_ElroTro.png", false),
				new Texture2D("/Application/Resources/Textures/AC_Startup_MideRo.png", false),
				new Texture2D("/Application/Resources/Textures/AC_Startup_TalveLix.png", false)
			};
			this.m_logoTextures[0].SetFilter(TextureFilterMode.Nearest);
			this.m_logoTextures[1].SetFilter(TextureFilterMode.Nearest);
			this.m_logoTextures[2].SetFilter(TextureFilterMode.Nearest);
		}

		public override void onLeave() {
			this.m_whiteQuad.Texture = ScreenManager.Instance.WhiteTexture;
			this.m_logoQuad.Texture = ScreenManager.Instance.WhiteTexture;
			// Logos
			foreach (Texture2D texture in this.m_logoTextures)
				texture.Dispose();
			this.m_logoTextures = null;
		}

		public override void update(float deltaTime) {
			// Update
			float t1 = m_fadeInDuration;
			float t2 = m_fadeInDuration+m_showDuration;
			float t3 = m_fadeInDuration+m_showDuration+m_fadeOutDuration;
			// Each logo's timeline runs 0 to 1 fading in, 1 to 3 fully shown and 3 to 4 fading
			// out; at 3.5 alpha is 1-(0.5*1)=0.5.
			if (this.m_logoTimer >= t3) {
				this.m_currentLogo++;
				// When the index reaches the array length, render stops drawing a logo and only
				// the white quad remains.
				if (this.m_currentLogo >= this.m_logoTextures.Length) {
					ScreenManager.Instance.Result = ScreenManager.ResultType.Start;
				}
				this.m_logoTimer = 0.0f;
			} else if (this.m_logoTimer >= t2) {
				this.m_color.A = 1.0f-(this.m_logoTimer-t2)*m_fadeOutAlphaMultiplier;
			} else if (this.m_logoTimer >= t1){
				this.m_color.A = 1.0f;
			} else {
				this.m_color.A = this.m_logoTimer*m_fadeInAlphaMultiplier;
			}
			// Alpha is set from the timer before this frame's delta is added, so it trails by one
			// frame; on entry the first alpha is 0.
			this.m_logoTimer += deltaTime;
		}

		public override void render() {
			// White
			this.m_whiteQuad.render();
			// Logo
			if (this.m_currentLogo < this.m_logoTextures.Length) {
				this.m_logoQuad.Texture = this.m_logoTextures[this.m_currentLogo];
				this.m_logoQuad.Color = this.m_color;
				this.m_logoQuad.render();
			}
		}

        #region Variables
		private FullScreenQuad m_whiteQuad;
		private FullScreenQuad m_logoQuad;
		private Texture2D[] m_logoTextures;
		private int m_currentLogo;
		private Vector4 m_color;
		private float m_logoTimer;
        #endregion

		// Constants
		private static readonly float m_fadeInDuration = 1.0f;
		private static readonly float m_showDuration = 2.0f;
		private static readonly float m_fadeOutDuration = 1.0f;
		/// <summary>
		/// The multipliers turn elapsed seconds into alpha, so each fade runs from 0 to 1 over
		/// exactly its duration.
		/// </summary>
		private static readonly float m_fadeInAlphaMultiplier = 1.0f/m_fadeInDuration;
		private static readonly float m_fadeOutAlphaMultiplier = 1.0f/m_fadeOutDuration;
	}
}
