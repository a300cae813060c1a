/*
 * Plays a cutscene as a timed slide show. onEnter picks one of five slide tables from the current
 * world and the game-completed flag, loads the background and text-board textures for that table
 * and starts music. update moves to the next slide after 7 seconds or on a fresh Start, Cross or
 * touch press, and sets Result to Continue once the last slide is done. render stretches the
 * slide's background over the display and draws its text board at table coordinates scaled from a
 * 960x544 layout. onLeave disposes every texture onEnter loaded, so the two calls must come in
 * pairs.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace ActionCommander {
    public class CutsceneScreen : Screen {

		// Constructor
		public CutsceneScreen() {
			this.m_darkPlane = false;
		}

		public override void onEnter() {
			// Configure
			this.m_slideIndex = 0;
			// Textures
			int cutscene = GlobalDataManager.Instance.CurrentWorld+(GlobalDataManager.Instance.GameCompleted?1:0);
			switch (cutscene) {
				case 0 : this.m_screens = m_screensCS1; break;
				case 1 : this.m_screens = m_screensCS2; break;
				case 2 : this.m_screens = m_screensCS3; break;
				case 3 : this.m_screens = m_screensCS4; break;
				default : this.m_screens = m_screensCS5; break;
			}
			// Textures
			int length = this.m_screens.Length/3;
			// The background count comes from the last row's index, so rows must be sorted by
			// background and use every index from 0 upward; CS1 ends on 4 and loads 5 backgrounds.
			int textureCount = 1+this.m_screens[length-1, 0];
			this.m_bgTextures = new Texture2D[textureCount];
			for (int i = 0; i < textureCount; i++) {
				String texture = "AC_CS_"+(cutscene+1)+"_"+(i+1);
				this.m_bgTextures[i] = new Texture2D("/Application/Resources/Textures/"+texture+".png", false);
				this.m_bgTextures[i].SetFilter(TextureFilterMode.Nearest);
			}
			this.m_tbTextures = new Texture2D[length];
			int index = 1;
			int priorIndex = -1;
			// index counts slides within one background and restarts at 1 when the background
			// changes; CS2's first rows 0,0,0,1 give names ending _1_1, _1_2, _1_3, then _2_1.
			for (int i = 0; i < length; i++) {
				int background = this.m_screens[i, 0];
				if (background != priorIndex) {
					priorIndex = background;
					index = 1;
				} else
					index++;
				String texture = "AC_CSTB_"+(cutscene+1)+"_"+(background+1)+"_"+index;
				// The text-board name goes through LocaleManager and gets the locale postfix, so
				// each language loads its own board images.
				this.m_tbTextures[i] = new Texture2D("/Application/Resources/Textures/"+LocaleManager.Instance.getStringById(texture)+LocaleManager.Instance.getLocalePostfix()+".png", false);
				this.m_tbTextures[i].SetFilter(TextureFilterMode.Nearest);
			}
			// Pads
			this.m_startWasDown = true;
			this.m_crossWasDown = true;
			// Music
			switch (cutscene) {
			case 0 : case 1 :		{ SoundManager.Instance.playMusic("MUSIC_Cutscene_v01", true); } break;
			case 2 : case 3 : case 4 : { SoundManager.Instance.playMusic("MUSIC_Cutscene_v02", true); } break;
			}
		}

		public override void onLeave() {
			// Dispose
			foreach (Texture2D texture in this.m_bgTextures)
				texture.Dispose();
			foreach (Texture2D texture in this.m_tbTextures)
				texture.Dispose();
			// Textures
			this.m_bgTextures = null;
			this.m_tbTextures = null;
		}

		public override void update(float deltaTime) {
			// Input
			GamePadData pad = GamePad.GetData(0);
			bool start = (pad.Buttons&GamePadButtons.Start) != 0;
			bool cross = (pad.Buttons&GamePadButtons.Cross) != 0;
			// A button skips only on the frame it goes from up to down, so holding it skips a
			// single slide.
			bool skip = ((start && !(this.m_startWasDown)) || (cross && !(this.m_crossWasDown)));
			this.m_startWasDown = start;
			this.m_crossWasDown = cross;
			// Touch
			foreach (TouchData touch in TouchManager.Instance.TouchDataList) {
				// A touch skips when it comes down, so a held finger skips one slide, as a held
				// button does.
				if (touch.Status == TouchStatus.Down) {
					skip = true;
					break;
				}
			}
			// Screen
			int length = (this.m_screens.Length/3);
			// Update
			this.m_timer += deltaTime;
			// A skip and a timeout both reset the timer, so every slide gets the full duration.
			if (skip || this.m_timer >= m_slideDuration) {
				this.m_timer = 0.0f;
				// On the last slide the index stays where it is and Result is set to Continue; any
				// later skip or timeout sets it again.
				if (this.m_slideIndex < (length-1)) {
					// Show next slide
					this.m_slideIndex++;
				} else
					ScreenManager.Instance.Result = ScreenManager.ResultType.Continue;
			}
		}

		public override void render() {
			// Variables
			Texture2D texture;
			// Background
			texture = this.m_bgTextures[this.m_screens[this.m_slideIndex, 0]];
			ScreenManager.Instance.renderQuad(new Vector4(texture.Width, texture.Height, 0, 0), new Vector4(Renderer.Instance.DisplayWidth, Renderer.Instance.DisplayHeight, 0, 0), texture);
			// Text board
			texture = this.m_tbTextures[this.m_slideIndex];
			float x = this.m_screens[this.m_slideIndex, 1];
			// y is 544 minus the table value minus the board height, in the 960x544 layout; a
			// 100-pixel board at table y 63 gives 381 before scaling.
			float y = 544-(this.m_screens[this.m_slideIndex, 2]+texture.Height);
			// sx and sy map layout positions to the real display and are both 1 on a 960x544
			// display.
			float sx = Renderer.Instance.DisplayWidth/960.0f;
			float sy = Renderer.Instance.DisplayHeight/544.0f;
			x *= sx;
			y *= sy;
			ScreenManager.Instance.renderQuad(new Vector4(texture.Width, texture.Height, 0, 0), new Vector4(texture.Width*sx, texture.Height*sx, x, y), texture);
		}

        #region Variables
		// Data
		private static readonly int[] m_cutscenesLengths = {5, 5, 4, 5, 3};
		private static readonly float m_slideDuration = 7.0f;
		private static readonly int[,] m_screensCS1 = new int[,] {
			{0, 361, 63}, {0, 358, 112}, {0, 360, 43},
			{1, 676, 110}, {1, 177, 40}, {1, 629, 48}, {1, 45, 69}, {1, 586, 231}, {1, 27, 141},
			{2, 266, 85}, {2, 550, 203}, {2, 271, 78}, {2, 525, 250}, {2, 268, 77},
			{3, 483, 56}, {3, 66, 46}, {3, 475, 39}, {3, 80, 61}, {3, 458, 41},
			{4, 77, 72}, {4, 598, 143}, {4, 36, 76}
		};
		private static readonly int[,] m_screensCS2 = new int[,] {
			{0, 619, 56}, {0, 213, 137}, {0, 622, 64},
			{1, 419, 41}, {1, 381, 47}, {1, 472, 46}, {1, 346, 175}, {1, 235, 258},
			{2, 430, 70}, {2, 294, 202}, {2, 534, 84}, {2, 183, 203}, {2, 498, 95},
			{3, 548, 41}, {3, 589, 345}, {3, 115, 307}, {3, 20, 317}, {3, 41, 329},
			{4, 41, 329}
		};
		private static readonly int[,] m_screensCS3 = new int[,] {
			{0, 189, 292}, {0, 290, 55}, {0, 191, 276}, {0, 300, 66},
			{1, 274, 281}, {1, 329, 142}, {1, 316, 271},
			{2, 508, 183}, {2, 294, 228}, {2, 223, 241}, {2, 684, 179}, {2, 394, 236},
			{3, 305, 34}, {3, 192, 132}, {3, 335, 43}
		};
		private static readonly int[,] m_screensCS4 = new int[,] {
			{0, 191, 30}, {0, 46, 25}, {0, 138, 28},
			{1, 139, 35}, {1, 226, 28},
			{1, 160, 229}, {2, 206, 210}, {2, 269, 223}, 
			{3, 100, 246}, {3, 418, 36}, {3, 295, 231},
			{4, 409, 287}, {4, 289, 262}, {4, 345, 281}, {4, 321, 278}, {4, 354, 274}, {4, 288, 264}, {4, 381, 277}
		};
		private static readonly int[,] m_screensCS5 = new int[,] {
			{0, 553, 43}, {0, 73, 147}, {0, 551, 82}, {0, 125, 135}, {0, 564, 38},
			{1, 466, 45}, {1, 441, 52}
		};
		// Textures
		private Texture2D[] m_bgTextures;
		private Texture2D[] m_tbTextures;
		// Configure
		private int m_slideIndex;
		// Update
		private float m_timer;
		/// <summary>
		/// The table chosen in onEnter; update and render both index it by m_slideIndex.
		/// </summary>
		private int[,] m_screens;
		// Input
		private bool m_startWasDown = false;
		private bool m_crossWasDown = false;
        #endregion
    }
}
