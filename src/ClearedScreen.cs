/*
 * Shows the level-cleared tally one row at a time. update advances m_step once per delay, and
 * render draws more rows as the step grows: kills over enemy count, then bonus, then score, then a
 * rating graphic that climbs one frame per step up to the earned rating. onEnter must run before
 * update, because it resets the step, the delay and the captured totals, and it starts the victory
 * music. A cue sound plays shortly before each step advances. When the step reaches 5 plus the
 * rating, the continue button is registered, and choosing it sets the screen result to Continue.
 */
using System;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

namespace ActionCommander
{
	public class ClearedScreen : Screen
	{
		private static readonly string m_killsTextureName = "AC_Clear_Text_Kills";
		private static readonly string m_dashTextureName = "AC_Clear_Text_Dash";
		private static readonly string m_bonusTextureName = "AC_Clear_Text_Bonus";
		private static readonly string m_scoreTextureName = "AC_Clear_Text_Score";
		private static readonly string m_ratingTextTextureName = "AC_Clear_Text_Rating";
		private static readonly string m_ratingTextureName = "AC_Clear_Rating";
		private static readonly string m_soundName = "WEAPON_Player_Pistol_Light";
		
		/// <summary>
		/// Base interval between reveal steps. It is doubled to 0.7 s for the pause before the
		/// rating and again after the rating's last frame.
		/// </summary>
		private static readonly float m_scoreDelay = 0.35f;
		/// <summary>
		/// Interval between successive rating frames, used only when the rating is above zero.
		/// </summary>
		private static readonly float m_ratingDelay = 0.25f;
		
		/// <summary>
		/// How far ahead of each step change the cue sound fires, so the sound comes just before
		/// the new row appears.
		/// </summary>
		private static readonly float m_soundOffset = 0.08f;
		
		/// <summary>
		/// One entry per clamped rating 0–3, indexed directly by m_rating.
		/// </summary>
		private static readonly string[] m_musicNames = new string[]{"MENU_Victory", "MENU_Victory", "MENU_Victory", "MENU_Victory"};
		/// <summary>
		/// Cue sounds indexed by step. Entries 0–3 go with the four text rows and entry 4 with the
		/// rating label; update shifts the rating steps so the final one always reaches entry 7.
		/// </summary>
		private static readonly string[] m_soundNames = new string[]
		{
			"WEAPON_Player_Pistol_Light",
			"WEAPON_Player_Pistol_Light",
			"WEAPON_Player_Pistol_Light",
			"WEAPON_Player_Pistol_Light",
			"WEAPON_Player_Pistol_L3",
			"WEAPON_Player_Pistol_L3",
			"WEAPON_Player_Pistol_L3",
			"WEAPON_Player_Pistol_L4"
		};
		
		private ButtonManager.Button m_continueButton;
		
		private Texture2D m_killsTexture;
		private Texture2D m_dashTexture;
		private Texture2D m_bonusTexture;
		private Texture2D m_scoreTexture;
		private Texture2D m_ratingTextTexture;
		private Texture2D m_ratingTexture;
		
		private float m_timer;
		
		/// <summary>
		/// Stays at -1 until the first delay elapses, so at first only the title is drawn; render
		/// decides each row from this value.
		/// </summary>
		private int m_step;
		private float m_currentDelay;
		
		private int m_rating;
		private int m_kills;
		private int m_enemyCount;
		private int m_bonus;
		private int m_score;
		
		public ClearedScreen ()
		{
			// get the width and height of a button
			int buttonW = ScreenManager.Instance.ButtonsTexture.Width;
			// The buttons texture is split into ButtonCount*2 equal rows, so one row gives a
			// button's height.
			int buttonH = ScreenManager.Instance.ButtonsTexture.Height / (ButtonManager.Instance.ButtonCount * 2);

			// setup the buttons
			m_continueButton = new ButtonManager.Button (16, 3, buttonW, buttonH, ButtonManager.ButtonType.Continue);
			m_continueButton.Select += onContinueSelected;

			// Each file name comes from the locale table by id, so the text graphics follow the
			// current language.
			m_killsTexture = new Texture2D ("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById (m_killsTextureName) + ".png", false);
			m_killsTexture.SetFilter (TextureFilterMode.Nearest);
			
			m_dashTexture = new Texture2D ("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById (m_dashTextureName) +".png" , false);
			m_dashTexture.SetFilter (TextureFilterMode.Nearest);

			m_bonusTexture = new Texture2D ("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById (m_bonusTextureName) + ".png", false);
			m_bonusTexture.SetFilter (TextureFilterMode.Nearest);

			m_scoreTexture = new Texture2D ("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById (m_scoreTextureName) + ".png", false);
			m_scoreTexture.SetFilter (TextureFilterMode.Nearest);

			m_ratingTextTexture = new Texture2D ("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById (m_ratingTextTextureName) + ".png", false);
			m_ratingTextTexture.SetFilter (TextureFilterMode.Nearest);
			
			m_ratingTexture = new Texture2D ("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById (m_ratingTextureName) + ".png", false);
			m_ratingTexture.SetFilter (TextureFilterMode.Nearest);
		}

		// Screen
		
		public override void onEnter ()
		{
			m_timer = 0f;
			m_step = -1;
			m_currentDelay = m_scoreDelay;
			// Clamped to 0–3 because it indexes m_musicNames and picks one of the four rows of the
			// rating sheet.
			m_rating = Math.Max (Math.Min (GlobalDataManager.Instance.CurrentRating, 3), 0);
			m_enemyCount = EnemyManager.Instance.Count;
			m_kills = GlobalDataManager.Instance.LevelKills;
			
			// Level indices start at zero, so indices 5, 11 and so on are boss levels, and their
			// tally is shown as 1 of 1.
			bool isBossLevel = ((GlobalDataManager.Instance.CurrentLevel + 1) % 6 == 0);

			if (isBossLevel)
			{
				m_enemyCount = 1;
				m_kills = 1;
			}
			
			m_bonus = GlobalDataManager.Instance.CurrentBonus;
			// Score shown is the running total plus what was earned in this level.
			m_score = GlobalDataManager.Instance.CurrentScore + GlobalDataManager.Instance.LevelScore;
			
			SoundManager.Instance.playMusic (m_musicNames [m_rating], false);
		}
		
		public override void onLeave ()
		{
		}
		
		public override void update (float deltaTime)
		{
			int r = m_rating;
			// Steps 0–3 reveal the text rows and step 4 shows the rating label with frame 0. Steps
			// 5 to 4+r raise the frame, and step 5+r only brings the button.
			int last = 5 + r;
			
			if (m_step < last)
			{
				float s = m_currentDelay - m_soundOffset;
				
				// Fires once per interval, on the frame where the timer crosses the point 0.08 s
				// before the delay ends; while the step is -1 nothing plays.
				if (m_timer < s && m_timer + deltaTime >= s)
				{
					if (m_step >= 0)
					{
						int soundIndex = m_step;
						
						if (m_step > 4)
						{
							// Shifts rating steps so the last one, step 4+r, always uses index 7.
							// With r = 2, steps 5 and 6 map to 6 and 7; with r = 3, steps 5–7 map
							// to 5–7.
							soundIndex += 3 - r;
						}
						
						SoundManager.Instance.playEffect (m_soundNames [soundIndex], false, 1);
					}
				}
				
				m_timer += deltaTime;
				
				if (m_timer >= m_currentDelay)
				{
					// Subtracting instead of resetting carries leftover time into the next
					// interval; at most one step advances per frame.
					m_timer -= m_currentDelay;
					m_step ++;
					
					if (m_step == 4)
					{
						if (r > 0)
						{
							m_currentDelay = m_scoreDelay * 2;
							Console.WriteLine ("waiting for rating");
						}
					}
					
					if (m_step == 5)
					{
						if (r > 0)
						{
							m_currentDelay = m_ratingDelay;
							Console.WriteLine ("during  rating");
						}
					}
					
					// This runs after the step-5 check, so with r = 1 the 0.25 s set there is
					// replaced by 0.7 s. Trace for r = 2: steps advance at 0.35, 0.70, 1.05, 1.40
					// and 1.75 s, then at 2.45 (after 0.7), 2.70 (after 0.25) and 3.40, where step
					// 7 registers the button.
					if (m_step == (4 + r))
					{
						Console.WriteLine ("waiting for continue");
						m_currentDelay = m_scoreDelay * 2;
					}

					if (m_step == last)
					{
						// The button appears only on the final step, and after this update does
						// nothing more.
						ButtonManager.Instance.registerButton (m_continueButton);
						ButtonManager.Instance.GamepadSelection = 0;
					}
				}
			}
		}
		
		public override void render ()
		{
			ScreenManager.Instance.renderTitle (ScreenManager.TitleType.Cleared);
			
			if (m_step >= 1)
			{
				ScreenManager.Instance.renderSprite (m_killsTexture, ScreenManager.Instance.UIStartX, 45);
				
				// The enemy count is right-aligned at +89. The returned digit count moves the dash
				// and the kills 6 units left per digit.
				int digits = ScreenManager.Instance.renderNumber (
					m_enemyCount, 
					ScreenManager.Instance.UIStartX + 89, 
					45, 
					ScreenManager.DigitType.Standard,
					ScreenManager.Alignment.Right);
				
				// With an enemy count of 12, renderNumber returns 2 digits, so the kills end at
				// +71 and the dash sits at +72.
				ScreenManager.Instance.renderNumber (
					m_kills, 
					ScreenManager.Instance.UIStartX + 83 - (digits * 6), 
					45, 
					ScreenManager.DigitType.Standard,
					ScreenManager.Alignment.Right);
				
				ScreenManager.Instance.renderSprite (m_dashTexture, ScreenManager.Instance.UIStartX + 84 - (digits * 6), 45);
			}
			
			if (m_step >= 2)
			{
				ScreenManager.Instance.renderSprite (m_bonusTexture, ScreenManager.Instance.UIStartX, 38);
				
				ScreenManager.Instance.renderNumber (
					m_bonus, 
					ScreenManager.Instance.UIStartX + 89, 
					38, 
					ScreenManager.DigitType.Score,
					ScreenManager.Alignment.Right);
			}
			
			if (m_step >= 3)
			{
				ScreenManager.Instance.renderSprite (m_scoreTexture, ScreenManager.Instance.UIStartX, 31);

				ScreenManager.Instance.renderNumber (
					m_score, 
					ScreenManager.Instance.UIStartX + 89, 
					31, 
					ScreenManager.DigitType.Score,
					ScreenManager.Alignment.Right);
			}
			
			if (m_step >= 4)
			{
				ScreenManager.Instance.renderSprite (m_ratingTextTexture, ScreenManager.Instance.UIStartX, 18);
				
				// The frame index is the step minus 4. On the final step it is pulled back by one,
				// so it stays at m_rating instead of passing the last of the four rows.
				int r = m_step - 4;
				int last = 5 + m_rating;
				
				if (m_step == last)
				{
					r --;
				}

				// The right edge lines up with the numbers at +89, and the source rectangle picks
				// one quarter-height row of the sheet.
				ScreenManager.Instance.renderSprite (
					m_ratingTexture, 
					ScreenManager.Instance.UIStartX + 89 - m_ratingTexture.Width, 
					13, 
					0, 
					(m_ratingTexture.Height / 4) * r, 
					m_ratingTexture.Width, 
					m_ratingTexture.Height / 4);
			}
		}
		
		private void onContinueSelected ()
		{
			SoundManager.Instance.playEffect ("MENU_Backward", false, 1f);
			ScreenManager.Instance.Result = ScreenManager.ResultType.Continue;
		}
	}
}
