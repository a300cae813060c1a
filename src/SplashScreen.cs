/*
 * Title screen that shows an animated logo and a pulsing highscore, and registers the Start,
 * Settings and Credits buttons when entered. Each button's handler stops sound effects, plays a
 * forward sound and writes ScreenManager.Result, which Application's state machine reads on a
 * later update to change screens. Both textures are loaded once in the constructor; timers and the
 * logo frame reset on every onEnter.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace ActionCommander
{
  public class SplashScreen : Screen
  {
    private static readonly string m_logoTextureName = "AC_AnimatedLogo";
    private static readonly string m_scoreTextureName = "AC_Clear_Text_Score";

    // Score text settings
    private static readonly int m_scoreOffsetY = ScreenManager.Instance.ScreenHeight / 2 - 1;
    private static readonly float m_scorePulseDuration = 1.6f;
    private static readonly float m_scorePulseMaxAlpha = 1.0f;
    private static readonly float m_scorePulseMinAlpha = 0.6f;
    /// <summary>
    /// 23 frames at 6 fps stop on frame 22 after about 3.7 s plus the start delay.
    /// </summary>
    private static readonly int m_logoFrameCount = 23;
    private static readonly int m_logoFPS = 6;

    Texture2D m_logoTexture;
    Texture2D m_scoreTexture;

    private float m_scorePulseTimer = 0.0f;
    private float m_scoreAlpha = 1.0f;
    private float m_logoTimer = 0.0f;
    private int m_logoFrame = 0;

    public SplashScreen()
    {
      // The file name comes from a locale string id, so each language can supply its own logo.
      m_logoTexture = new Texture2D("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById(m_logoTextureName) + ".png", false);
      m_logoTexture.SetFilter(TextureFilterMode.Nearest);

      m_scoreTexture = new Texture2D("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById(m_scoreTextureName) + ".png", false);
      m_scoreTexture.SetFilter(TextureFilterMode.Nearest);
    }

    public override void onEnter()
    {
      m_scorePulseTimer = 0.0f;
      m_scoreAlpha = 1.0f;
      m_logoFrame = 0;
      // With −0.16 s, the first frame stays about 0.33 s instead of 0.167 s.
      m_logoTimer = -0.16f; // Prevents logo from rendering 2 consecutive frames at the same one
      int buttonWidth = ScreenManager.Instance.ButtonsTexture.Width; // Buttons are half-size
      // For example a 384-pixel-high texture with 6 buttons gives 384 / 12 = 32 pixels per button.
      int buttonHeight = ScreenManager.Instance.ButtonsTexture.Height / (ButtonManager.Instance.ButtonCount*2); // 2 states per texture
      ButtonManager.Button startButton = new ButtonManager.Button(16, 23, buttonWidth, buttonHeight, ButtonManager.ButtonType.Start);
      startButton.Select += new ButtonManager.Button.OnSelected(onStartSelected);
      ButtonManager.Instance.registerButton(startButton);
      ButtonManager.Button settingsButton = new ButtonManager.Button(16, 13, buttonWidth, buttonHeight, ButtonManager.ButtonType.Settings);
      settingsButton.Select += new ButtonManager.Button.OnSelected(onSettingsSelected);
      ButtonManager.Instance.registerButton(settingsButton);
      ButtonManager.Button creditsButton = new ButtonManager.Button(16, 3, buttonWidth, buttonHeight, ButtonManager.ButtonType.Credits);
      creditsButton.Select += new ButtonManager.Button.OnSelected(onCreditsSelected);
      ButtonManager.Instance.registerButton(creditsButton);

      SoundManager.Instance.playEffect("LOGO");

      // Home should be focused by default
      ButtonManager.Instance.GamepadSelection = 0;
    }

    public override void onLeave()
    {
    }

    /// <summary>
    /// The score alpha falls by 0.4 per second for 0.8 s, from 1.0 to about 0.68, rises back over
    /// the next 0.8 s, then snaps to 1.0 and the cycle restarts.
    /// </summary>
    public override void update(float deltaTime)
    {
      // Update score pulse
      float minToMaxTime = m_scorePulseDuration * 0.5f;
      float alphaRange = m_scorePulseMaxAlpha - m_scorePulseMinAlpha;
      if (m_scorePulseTimer < minToMaxTime)
      {
        m_scoreAlpha -= alphaRange * deltaTime;
      }
      else if (m_scorePulseTimer < m_scorePulseDuration)
      {
        m_scoreAlpha += alphaRange * deltaTime;
      }
      else
      {
        m_scoreAlpha = m_scorePulseMaxAlpha;
        m_scorePulseTimer = 0.0f;
      }
      m_scorePulseTimer += deltaTime;

      // Process logo animation
      if (m_logoFrame < m_logoFrameCount-1)
      {
        m_logoTimer += deltaTime;
        float logoFrameTime = 1.0f / m_logoFPS;
        if (m_logoTimer >= logoFrameTime)
        {
          m_logoFrame++;
          m_logoTimer -= logoFrameTime;
        }
      }
    }

    /// <summary>
    /// Frames are stacked vertically 26 pixels apart, so frame 22 starts at source y 572; the logo
    /// is centred horizontally and placed 2 pixels below the top edge.
    /// </summary>
    private void _renderLogo()
    {
      int width = 121;
      int height = 26;
      int x = (ScreenManager.Instance.ScreenWidth - width) >> 1;
      int y = m_logoFrame * height;
      ScreenManager.Instance.renderSprite(m_logoTexture, x, ScreenManager.Instance.ScreenHeight - 2 - height, 0, y, width, height);
    }

    public override void render()
    {
      _renderLogo();

#pragma warning disable 0612
      // The previous colour is restored afterwards so later drawing is not faded.
      Vector4 oldColor = Renderer.Instance.Color;
      Renderer.Instance.Color = new Vector4(1.0f, 1.0f, 1.0f, m_scoreAlpha);
      ScreenManager.Instance.renderSprite(m_scoreTexture, ScreenManager.Instance.UIStartX, m_scoreOffsetY);
      // Right-aligned so it mirrors the label drawn at UIStartX on the left.
      ScreenManager.Instance.renderNumber(GlobalDataManager.Instance.Highscore, ScreenManager.Instance.ScreenWidth - ScreenManager.Instance.UIStartX + 1, m_scoreOffsetY, ScreenManager.DigitType.Score, ScreenManager.Alignment.Right);
      Renderer.Instance.Color = oldColor;
#pragma warning restore 0612
    }

    /// <summary>
    /// Application's Splash state reads this Start result to open Continue or begin play.
    /// </summary>
    private void onStartSelected()
    {
      SoundManager.Instance.stopAllEffects();
      SoundManager.Instance.playEffect("MENU_Forward");

#pragma warning disable 0612
      ScreenManager.Instance.Result = ScreenManager.ResultType.Start;
#pragma warning restore 0612
    }

    private void onSettingsSelected()
    {
      SoundManager.Instance.stopAllEffects();
      SoundManager.Instance.playEffect("MENU_Forward");

#pragma warning disable 0612
      ScreenManager.Instance.Result = ScreenManager.ResultType.Settings;
#pragma warning restore 0612
    }

    private void onCreditsSelected()
    {
      SoundManager.Instance.stopAllEffects();
      SoundManager.Instance.playEffect("MENU_Forward");

#pragma warning disable 0612
      ScreenManager.Instance.Result = ScreenManager.ResultType.Credits;
#pragma warning restore 0612
    }
  }
}
