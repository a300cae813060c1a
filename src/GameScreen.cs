/*
 * Runs the in-game overlay: a level-start banner, the HUD (hit points, weapon level and bar,
 * score, keycards), short-lived score numbers that drift in y, and pause requests. onEnter decides
 * whether the banner shows. On a fresh level it stays up for one second, update then calls
 * Application.beginGame once, and the HUD fades in over the next half second. When playtime is
 * already nonzero the banner is skipped and beginGame is called at once. Start or a touch on the
 * pause strip lowers the PauseFence, and once the fence reports Down the screen result becomes
 * Paused.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

namespace ActionCommander
{
	public class GameScreen : Screen
	{
		private static readonly string m_levelStartTextureName = "AC_LevelStart_Banner";
		private static readonly string m_bossLevelStartTextureName = "AC_BossStart_Banner";
		private static readonly string m_hitpointsIconTextureName = "AC_HUD_HPBox";
		private static readonly string m_weaponIconTextureName = "AC_HUD_Weapon";
		private static readonly string m_weaponBarTextureName = "AC_HUD_WeaponLevelBar";
		
		/// <summary>
		/// Seconds the banner stays up before it is hidden and the HUD starts fading in.
		/// </summary>
		private static readonly float m_duration = 1f;
		private static readonly float m_fadeOutDuration = 0.5f;
		/// <summary>
		/// A popup lives 0.6 s and moves 20 units/s in y, about 12 units in total.
		/// </summary>
		private static readonly float m_floaterTime = 0.6f;
		private static readonly float m_floaterSpeed = 20f;
		/// <summary>
		/// Hit points below 20 use red digits, 20 to 100 normal digits, and above 100 green digits.
		/// </summary>
		private static readonly int m_healthLow = 20;
		private static readonly int m_healthHigh = 100;
		/// <summary>
		/// Length of each on/off phase of the hit-point blink.
		/// </summary>
		private static readonly float m_healthBlinkInterval = 0.1f;

		
		private Texture2D m_levelStartTexture;
		private Texture2D m_bossLevelStartTexture;
		private Texture2D m_hitpointsIconTexture;
		private Texture2D m_weaponIconTexture;
		private Texture2D m_weaponBarTexture;
		private Texture2D[] m_keycardTextures;
		
		private bool m_renderLevelStartBanner;
		/// <summary>
		/// Start state from the previous frame, used so that holding Start requests only one pause.
		/// </summary>
		private bool m_startWasDown;
		
		private float m_timer = 0f;
		/// <summary>
		/// This is 1 while the banner is up and falls to 0. render draws the HUD with alpha 1 -
		/// m_opacity, so the HUD appears as this value drops.
		/// </summary>
		private float m_opacity = 1f;

		// Floating score effect
		
		private class FloatingScore
		{
			public float X;
			public float Y;
			/// <summary>
			/// Age of the popup in seconds.
			/// </summary>
			public float T;
			public int Score;
		}

		private List<FloatingScore> m_floatingScores = new List<FloatingScore>();
		/// <summary>
		/// Holds expired popups during one update, because entries can't be removed from
		/// m_floatingScores while it is being iterated.
		/// </summary>
		private List<FloatingScore> m_finishedFloatingScores = new List<FloatingScore>();

		// States
		
		private enum State
		{
			Playing,
			Pausing
		}
		
		private State m_state = State.Playing;
		
		// Methods
		
		public GameScreen ()
		{
			// load the level start texture
			m_levelStartTexture = new Texture2D ("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById (m_levelStartTextureName) + ".png", false);
			m_levelStartTexture.SetFilter (TextureFilterMode.Nearest);
			
			m_bossLevelStartTexture = new Texture2D ("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById (m_bossLevelStartTextureName) + ".png", false);
			m_bossLevelStartTexture.SetFilter (TextureFilterMode.Nearest);
			
			// texture for hp icon
			m_hitpointsIconTexture = new Texture2D ("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById (m_hitpointsIconTextureName) + ".png", false);
			m_hitpointsIconTexture.SetFilter (TextureFilterMode.Nearest);

			// texture for weapon icon
			m_weaponIconTexture = new Texture2D ("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById (m_weaponIconTextureName) + ".png", false);
			m_weaponIconTexture.SetFilter (TextureFilterMode.Nearest);
			
			// texture for weapon bar
			m_weaponBarTexture = new Texture2D ("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById (m_weaponBarTextureName) + ".png", false);
			m_weaponBarTexture.SetFilter (TextureFilterMode.Nearest);

			// textures for keycards
			m_keycardTextures = new Texture2D [4];
			
			m_keycardTextures [0] = new Texture2D ("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById ("AC_HUD_KeyCard_Red") + ".png", false);
			m_keycardTextures [0].SetFilter (TextureFilterMode.Nearest);

			m_keycardTextures [1] = new Texture2D ("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById ("AC_HUD_KeyCard_Green") + ".png", false);
			m_keycardTextures [1].SetFilter (TextureFilterMode.Nearest);

			m_keycardTextures [2] = new Texture2D ("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById ("AC_HUD_KeyCard_Blue") + ".png", false);
			m_keycardTextures [2].SetFilter (TextureFilterMode.Nearest);

			m_keycardTextures [3] = new Texture2D ("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById ("AC_HUD_KeyCard_Yellow") + ".png", false);
			m_keycardTextures [3].SetFilter (TextureFilterMode.Nearest);
			
			// set environment
			m_darkPlane = false;
		}
		
		/// <summary>
		/// Coordinates are stored as floats so the small per-frame drift adds up; render casts them
		/// back to int.
		/// </summary>
		public void addFloatingScore (int score, int x, int y)
		{
			FloatingScore floatingScore = new FloatingScore ();
			floatingScore.X = x;
			floatingScore.Y = y;
			floatingScore.T = 0;
			floatingScore.Score = score;
			m_floatingScores.Add (floatingScore);
		}

		// Screen
		
		public override void onEnter ()
		{
			// Zero playtime is taken to mean the level has just started, so the banner shows.
			if (GlobalDataManager.Instance.CurrentPlaytime == 0)
			{
				m_timer = 0f;
				m_opacity = 1f;
                m_renderLevelStartBanner = true;
			}
			else
			{
				// Moves the timer to the end of the fade so update skips the banner phase.
				m_timer = m_duration + m_fadeOutDuration;
				m_opacity = 0f;
                m_renderLevelStartBanner = false;
                Application.Instance.beginGame();
			}

			m_startWasDown = false;
			m_state = State.Playing;
		}
		
		public override void onLeave ()
		{
		}
		
		public override void update (float deltaTime)
		{
			if (m_timer < m_duration + m_fadeOutDuration)
			{
				if (m_timer < m_duration)
				{
					m_opacity = 1f;
				}
				else
				{
					// Linear fade from 1 to 0; for example, timer 1.25 gives 0.5. It is computed
					// before the timer advances, so it lags one frame, and the 0 set below
					// finishes it.
					m_opacity = 1f - (m_timer - m_duration) / m_fadeOutDuration;
				}

				m_timer += deltaTime;
				if (m_timer >= m_duration + m_fadeOutDuration)
				{
					m_opacity = 0f;
				}

				// check if we stoped fading in
				if (m_timer >= m_duration && m_renderLevelStartBanner)
				{
					m_renderLevelStartBanner = false;
                    Application.Instance.beginGame();
				}
			}

			// Update floating scores
			
			foreach (FloatingScore floatingScore in m_floatingScores)
			{
				floatingScore.T += deltaTime;
				
				// An expired popup is still moved this frame; it is removed after the loop.
				if (floatingScore.T > m_floaterTime)
				{
					m_finishedFloatingScores.Add (floatingScore);
				}
				
				floatingScore.Y += deltaTime * m_floaterSpeed;
			}
			
			foreach (FloatingScore floatingScore in m_finishedFloatingScores)
			{
				m_floatingScores.Remove (floatingScore);
			}

			// Update player health blinking
			
			PlayerController player = (PlayerController) PlayerManager.Instance.getGameObjectByIndex (0);

			if (player != null)
			{
				if (player.HealthBlinkTimer > 0)
				{
					// The blink timer counts down here, and _getDigitTypeForHitpoints reads it
					// when drawing.
					player.HealthBlinkTimer -= deltaTime;
				}
			}
                        
			// Cleared after the removals so the next frame starts with an empty list.
			m_finishedFloatingScores.Clear ();
			
			GamePadData padData = GamePad.GetData (0);
			bool isDown = !((padData.Buttons & GamePadButtons.Start) == 0);
			// Only the frame where Start changes from up to down counts.
			bool pauseButtonPressed = isDown && !m_startWasDown;
			
			m_startWasDown = isDown;
			
			List<TouchData> touchDataList = TouchManager.Instance.TouchDataList;
			foreach (TouchData touchData in touchDataList)
			{
				// A new touch below the PauseFence threshold and within 0.1 of zero in x also
				// requests a pause.
				if (touchData.Status == TouchStatus.Down &&
				    touchData.Y < PauseFence.Instance.TouchThreshold &&
				    touchData.X >= -0.1f && touchData.X <= 0.1f)
				{
					pauseButtonPressed = true;
					break;
				}
			}
			
			switch (m_state)
			{
			    case State.Playing:
				    if (pauseButtonPressed)
				    {
					    SoundManager.Instance.playEffect ("MENU_Highlight", false, 1.0f);
					    PauseFence.Instance.goDown ();
					    m_state = State.Pausing;
				    }
				    break;
				
			    case State.Pausing:
				    // Stays in Pausing until the fence finishes lowering; onEnter sets the state
				    // back to Playing.
				    if (PauseFence.Instance.CurrentState == PauseFence.State.Down)
				    {
					    ScreenManager.Instance.Result = ScreenManager.ResultType.Paused;
				    }
				    break;
			}
		}
		
		/// <summary>
		/// Starts from red, which covers hit points below 20.
		/// </summary>
		private ScreenManager.DigitType _getDigitTypeForHitpoints (PlayerController player)
		{
			ScreenManager.DigitType digitType = ScreenManager.DigitType.HitpointsRed;
			
			if (player.HitPoints > m_healthHigh)
			{
				if (player.HealthBlinkTimer > 0)
				{
					// For example, timer 0.25 gives count 2.5, cast to 2, even, so Invalid; timer
					// 0.15 gives 1, so green. The style switches every 0.1 s.
					float count = player.HealthBlinkTimer / m_healthBlinkInterval;
					int modulo = (int) count % 2;

					if (modulo == 0)
					{
						digitType = ScreenManager.DigitType.Invalid;
					}
					else
					{
						digitType = ScreenManager.DigitType.HitpointsGreen;
					}
				}
				else
				{
					digitType = ScreenManager.DigitType.HitpointsGreen;
				}
			}
			else if (player.HitPoints >= m_healthLow)
			{
				digitType = ScreenManager.DigitType.Hitpoints;
			}
			
			return digitType;
		}
		
		public override void render ()
		{
			// banner
			
			if (m_renderLevelStartBanner)
			{
				int level = GlobalDataManager.Instance.CurrentLevel;
				bool isBossLevel = ((level + 1) % 6 == 0);
				
				if (isBossLevel)
				{
					// Shifting right by one halves the leftover space, which centres the banner.
					int bx = (ScreenManager.Instance.ScreenWidth - m_bossLevelStartTexture.Width) >> 1;
					int by = (ScreenManager.Instance.ScreenHeight - m_bossLevelStartTexture.Height) >> 1;
					
					ScreenManager.Instance.renderSprite (m_bossLevelStartTexture, bx, by);
				}
				else
				{
					int bx = (ScreenManager.Instance.ScreenWidth - m_levelStartTexture.Width) >> 1;
					int by = (ScreenManager.Instance.ScreenHeight - m_levelStartTexture.Height) >> 1;
					
					ScreenManager.Instance.renderSprite (m_levelStartTexture, bx, by);
					
					int tx = 1 + (ScreenManager.Instance.ScreenWidth >> 1);
					
					if (LocaleManager.Instance.Language == LocaleManager.LanguageType.French)
					{
						// French layout places the level number 38 units right of centre instead
						// of 1.
						tx = 38 + (ScreenManager.Instance.ScreenWidth >> 1);
					}
					
					// CurrentLevel starts at zero, so it is shown plus one.
					ScreenManager.Instance.renderNumber (
						GlobalDataManager.Instance.CurrentLevel + 1, 
						tx, 
						by + 6, 
						ScreenManager.DigitType.Standard, 
						ScreenManager.Alignment.Center,
						false,
						2);
				}
			}

			// The colour is saved here and restored at the end, so the alpha applies only to the
			// HUD and popups. The banner above is drawn before the change, at full colour.
			Vector4 oldColor = Renderer.Instance.Color;
			Renderer.Instance.Color = new Vector4 (1, 1, 1, 1 - m_opacity);
			
			if (m_state == State.Playing)
			{
				PlayerController player = (PlayerController) PlayerManager.Instance.getGameObjectByIndex (0);
				
				if (player != null)
				{
					int y = ScreenManager.Instance.ScreenHeight - 12;

					ScreenManager.Instance.renderSprite (m_hitpointsIconTexture, 2, y - 1);
					ScreenManager.Instance.renderNumber (player.HitPoints, 16, y, _getDigitTypeForHitpoints (player), ScreenManager.Alignment.Left);

					// Two-digit weapon levels start 6 units further left so both digits fit.
					int x = (GlobalDataManager.Instance.CurrentWeaponLevel > 9) ? ScreenManager.Instance.ScreenWidth - 13 : ScreenManager.Instance.ScreenWidth - 7;
					ScreenManager.Instance.renderNumber (GlobalDataManager.Instance.CurrentWeaponLevel, x, y, ScreenManager.DigitType.Standard, ScreenManager.Alignment.Left);

					int index = GlobalDataManager.Instance.CurrentWeaponLevel - 1;
					// The weapon icon sheet is split into Count - 1 rows, and the row is the
					// weapon level minus one.
					int height = m_weaponIconTexture.Height / (WeaponManager.Instance.Count - 1);
					ScreenManager.Instance.renderSprite (m_weaponIconTexture, ScreenManager.Instance.ScreenWidth - 33, y - 1, 0, height * index, m_weaponIconTexture.Width, height);

					int barIndex = player.WeaponBarIndex;
					
					// The bar sheet has rows 4 units tall and 33 wide, chosen by the player's
					// WeaponBarIndex.
					ScreenManager.Instance.renderSprite (m_weaponBarTexture, ScreenManager.Instance.ScreenWidth - 34, y - 8, 0, barIndex * 4, 33, 4);
					
					int score = GlobalDataManager.Instance.LevelScore + GlobalDataManager.Instance.CurrentScore;
					int scoreX = ScreenManager.Instance.ScreenWidth - 37;
					
					// On screens narrower than 120, a score of eight or more digits moves 4 units
					// right.
					if (ScreenManager.Instance.ScreenWidth < 120 && score > 9999999)
					{
						scoreX += 4;
					}
					
					ScreenManager.Instance.renderNumber (score, scoreX, y, ScreenManager.DigitType.Score, ScreenManager.Alignment.Right);
					
					int keyCardY = y - 8;
					
					for (int i = 0; i < m_keycardTextures.Length; ++i)
					{
						// Pickup types 1–4 map to the red, green, blue and yellow cards. Only held
						// cards are drawn, each one 7 units lower in y, so they stack without
						// gaps.
						if (player.HasPickup ((PickupController.PickupType)(i + 1)))
						{
							ScreenManager.Instance.renderSprite (m_keycardTextures [i], 2, keyCardY);
							keyCardY -= 7;
						}
					}
				}

				// Popups are drawn only while Playing, with the same HUD alpha.
				foreach (FloatingScore floatingScore in m_floatingScores)
				{
					ScreenManager.Instance.renderNumber (floatingScore.Score, (int)floatingScore.X, (int)floatingScore.Y, ScreenManager.DigitType.Score, ScreenManager.Alignment.Center, true);
				}
			}

			Renderer.Instance.Color = oldColor;
		}
	}
}
