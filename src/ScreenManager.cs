using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace ActionCommander
{
	/// <summary>
	/// Holds one instance of every screen, switches between them, and draws the user interface
	/// in UI units: the screen is 68 units tall, one unit is one texel, and y grows up from the
	/// bottom.
	/// </summary>
	public class ScreenManager
	{
		/// <summary>
		/// The screens are built in this order, one each.
		/// </summary>
		public enum ScreenType
		{
			Startup,
			Splash,
			Continue,
			Settings,
			Pause,
			Cleared,
			GameOver,
			Highscore,
			Help,
			Cutscene,
			Sensitivity,
			Credits,
			NewGameConfirm,
			QuitConfirm,
			Game
		}

		/// <summary>
		/// None is zero, the value Result takes on each screen entry.
		/// </summary>
		public enum ResultType
		{
			None,
			Start,
			Settings,
			Credits,
			Continue,
			NewGame,
			Quit,
			Yes,
			No,
			Sensitivity,
			Help,
			Paused
		}

		/// <summary>
		/// One row of the titles texture each, in this order.
		/// </summary>
		public enum TitleType
		{
			Settings,
			Pause,
			Cleared,
			GameOver,
			Continue,
			Help,
			Sensitivity,
			NewGame,
			Quit
		}

		/// <summary>
		/// One row of the digits texture each, in this order; Invalid draws nothing.
		/// </summary>
		public enum DigitType
		{
			Standard,
			Score,
			Hitpoints,
			HitpointsRed,
			HitpointsGreen,
			Invalid
		}

		public enum Alignment
		{
			Left,
			Center,
			Right
		}

		public enum CheckboxType
		{
			Off = 0,
			On = 1
		}

		private static readonly int m_screenHeight = 68;
		private static readonly int m_titleCount = 9;
		private static readonly int m_digitWidth = 6;
		private static readonly Vector4 m_darkPlaneColor = new Vector4(0.0f, 0.0f, 0.0f, 0.5f);

		private static ScreenManager ms_instance;

		private float m_pixelScale;
		private Texture2D m_buttonsTexture;
		private Texture2D m_titlesTexture;
		private Texture2D m_whiteTexture;
		private Texture2D m_digitsTexture;
		private Texture2D m_checkboxTexture;
		private Screen[] m_screens;
		private Screen m_currentScreen;
		private ResultType m_result = ResultType.None;

		public static ScreenManager Instance
		{
			get { return ms_instance; }
		}

		/// <summary>
		/// Setting a result is how a screen talks to the main loop.
		/// </summary>
		public ResultType Result
		{
			get { return m_result; }
			set { m_result = value; }
		}

		public int ScreenHeight { get { return m_screenHeight; } }
		public int ScreenWidth { get { return (int)(Renderer.Instance.DisplayWidth / m_pixelScale); } }

		/// <summary>
		/// The left edge of the centred column of buttons.
		/// </summary>
		public int UIStartX { get { return (ScreenWidth - m_buttonsTexture.Width) / 2; } }

		/// <summary>
		/// The same image ButtonManager draws the buttons from.
		/// </summary>
		public Texture2D ButtonsTexture { get { return m_buttonsTexture; } }
		public Texture2D TitlesTexture { get { return m_titlesTexture; } }
		public int TitleCount { get { return m_titleCount; } }
		public Texture2D WhiteTexture { get { return m_whiteTexture; } }

		public ScreenManager()
		{
			ms_instance = this;

			m_pixelScale = Renderer.Instance.DisplayHeight / (float)m_screenHeight;
			m_buttonsTexture = _loadTexture(LocaleManager.Instance.getStringById("AC_All_Buttons"));
			m_titlesTexture = _loadTexture(LocaleManager.Instance.getStringById("AC_Titles"));
			m_whiteTexture = _loadTexture("White");
			m_digitsTexture = _loadTexture("AC_Digits");
			m_checkboxTexture = _loadTexture("AC_Checkbox");

			// The screens read the sizes and textures above, so they are built last.
			m_screens = new Screen[]
			{
				new StartupScreen(),
				new SplashScreen(),
				new ContinueScreen(),
				new SettingsScreen(),
				new PauseScreen(),
				new ClearedScreen(),
				new GameOverScreen(),
				new HighscoreScreen(),
				new HelpScreen(),
				new CutsceneScreen(),
				new SensitivityScreen(),
				new CreditsScreen(),
				new ConfirmScreen(TitleType.NewGame),
				new ConfirmScreen(TitleType.Quit),
				new GameScreen()
			};
		}

		private Texture2D _loadTexture(string name)
		{
			Texture2D texture = new Texture2D("/Application/Resources/Textures/" + name + ".png", false);
			texture.SetFilter(TextureFilterMode.Nearest);
			return texture;
		}

		/// <summary>
		/// Leaves the old screen, drops its buttons, clears the result and enters the new screen,
		/// all before returning.
		/// </summary>
		public void enterScreen(ScreenType type)
		{
			if (m_currentScreen != null)
			{
				m_currentScreen.onLeave();
			}
			ButtonManager.Instance.unregisterAllButtons();
			m_result = ResultType.None;
			m_currentScreen = m_screens[(int)type];
			m_currentScreen.onEnter();
		}

		public void update(float deltaTime)
		{
			ButtonManager.Instance.update(deltaTime);
			m_currentScreen.update(deltaTime);
		}

		/// <summary>
		/// The dark plane goes under the buttons, and the screen over them.
		/// </summary>
		public void render()
		{
			if (m_currentScreen.DarkPlane)
			{
				renderOverlay(new Vector4(m_whiteTexture.Width, m_whiteTexture.Height, 0, 0), new Vector4(Renderer.Instance.DisplayWidth, Renderer.Instance.DisplayHeight, 0, 0), m_whiteTexture, m_darkPlaneColor);
			}

			_applyTint(Renderer.Instance.Color);
			ButtonManager.Instance.render();
			m_currentScreen.render();
		}

		public void addFloatingScore(int score, int x, int y)
		{
			((GameScreen)m_screens[(int)ScreenType.Game]).addFloatingScore(score, x, y);
		}

		public void renderTitle(TitleType title)
		{
			int height = m_titlesTexture.Height / m_titleCount;
			renderSprite(m_titlesTexture, (ScreenWidth - m_titlesTexture.Width) >> 1, m_screenHeight - height, 0, height * (int)title, m_titlesTexture.Width, height);
		}

		public void renderCheckbox(CheckboxType type, int x, int y)
		{
			int height = m_checkboxTexture.Height / 2;
			renderSprite(m_checkboxTexture, x, y, 0, height * (int)type, m_checkboxTexture.Width, height);
		}

		/// <summary>
		/// Draws the digits 6 units apart from x, centred on it or ending at it, padded with
		/// zeros to minDigits. Returns the number of digits drawn.
		/// </summary>
		public int renderNumber(int number, int x, int y, DigitType type, Alignment align, bool floating = false, int minDigits = -1)
		{
			if (type == DigitType.Invalid)
			{
				return 0;
			}

			string digits = number.ToString().PadLeft(System.Math.Max(minDigits, 0), '0');
			int width = digits.Length * m_digitWidth;
			if (align == Alignment.Center)
			{
				x -= width / 2;
			}
			else if (align == Alignment.Right)
			{
				x -= width;
			}

			int height = m_digitsTexture.Height / (int)DigitType.Invalid;
			for (int i = 0; i < digits.Length; i++)
			{
				renderSprite(m_digitsTexture, x + i * m_digitWidth, y, (digits[i] - '0') * m_digitWidth, height * (int)type, m_digitWidth, height);
			}

			return digits.Length;
		}

		/// <summary>
		/// (x, y) is the bottom left corner in UI units. A span of zero or less means the whole
		/// texture in that direction.
		/// </summary>
		public void renderSprite(Texture2D texture, int x, int y, int uOffset = 0, int vOffset = 0, int uSpan = -1, int vSpan = -1)
		{
			if (uSpan <= 0)
			{
				uSpan = texture.Width;
			}
			if (vSpan <= 0)
			{
				vSpan = texture.Height;
			}

			renderOverlay(new Vector4(uSpan, vSpan, uOffset, vOffset), new Vector4(uSpan * m_pixelScale, vSpan * m_pixelScale, x * m_pixelScale, y * m_pixelScale), texture, Renderer.Instance.Color);
		}

		/// <summary>
		/// The source is (width, height, x, y) in texels; the target is (width, height, x, y) in
		/// pixels, with y from the top of the display.
		/// </summary>
		public void renderQuad(Vector4 source, Vector4 target, Texture2D texture)
		{
			target.W = Renderer.Instance.DisplayHeight - target.W - target.Y;
			renderOverlay(source, target, texture, Renderer.Instance.Color);
		}

		/// <summary>
		/// Draws over the scene in the colour given; the target's y counts up from the bottom of
		/// the display.
		/// </summary>
		public void renderOverlay(Vector4 source, Vector4 target, Texture2D texture, Vector4 color)
		{
			_applyTint(color);
			ButtonManager.Instance.renderQuad(source, target, texture);
		}

		private void _applyTint(Vector4 color)
		{
			Renderer.Instance.Graphics.Disable(EnableMode.DepthTest);
			Renderer.Instance.Shader.SetUniformValue(2, ref color);
		}
	}
}
