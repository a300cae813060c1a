/*
 * Settings menu with five buttons: sfx and music toggles, sensitivity, help and back. The
 * constructor lays out the first four in a column under the title and places back near the bottom.
 * onEnter registers all five buttons with the ButtonManager. The toggles flip flags in
 * GlobalDataManager, which render shows as checkboxes. The other buttons set the ScreenManager
 * result, and back also saves settings.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

namespace ActionCommander
{
	public class SettingsScreen : Screen
	{
		protected ButtonManager.Button m_sfxButton;
		protected ButtonManager.Button m_musicButton;
		protected ButtonManager.Button m_sensitivityButton;
		protected ButtonManager.Button m_helpButton;
		protected ButtonManager.Button m_backButton;
		
		public SettingsScreen ()
		{
			// get the width and height of a button
			int buttonW = ScreenManager.Instance.ButtonsTexture.Width;
			int buttonH = ScreenManager.Instance.ButtonsTexture.Height / (ButtonManager.Instance.ButtonCount * 2);
			
			// setup the buttons
			int y = ScreenManager.Instance.ScreenHeight - ScreenManager.Instance.TitlesTexture.Height / ScreenManager.Instance.TitleCount - buttonH - 3;
			m_sfxButton = new ButtonManager.Button (16, y, buttonW, buttonH, ButtonManager.ButtonType.Sfx);
			m_sfxButton.Select += onSfxSelected;
			
			m_musicButton = new ButtonManager.Button (16, y-buttonH-2, buttonW, buttonH, ButtonManager.ButtonType.Music);
			m_musicButton.Select += onMusicSelected;
			
			m_sensitivityButton = new ButtonManager.Button (16, y-(buttonH+2)*2, buttonW, buttonH, ButtonManager.ButtonType.Sensitivity);
			m_sensitivityButton.Select += onSensitivitySelected;
			
			m_helpButton = new ButtonManager.Button (16, y-(buttonH+2)*3, buttonW, buttonH, ButtonManager.ButtonType.Help);
			m_helpButton.Select += onHelpSelected;
			
			// Back is placed at a fixed y of 3, apart from the column.
			m_backButton = new ButtonManager.Button (16, 3, buttonW, buttonH, ButtonManager.ButtonType.Back);
			m_backButton.Select += onBackSelected;
		}

		// Screen
		
		public override void onEnter ()
		{
			ButtonManager.Instance.registerButton (m_sfxButton);
			ButtonManager.Instance.registerButton (m_musicButton);
			ButtonManager.Instance.registerButton (m_sensitivityButton);
			ButtonManager.Instance.registerButton (m_helpButton);
			ButtonManager.Instance.registerButton (m_backButton);
			// Index 4 is the fifth registered button, back.
			ButtonManager.Instance.GamepadSelection = 4;
		}
		
		public override void onLeave ()
		{
		}
		
		public override void update (float deltaTime)
		{
		}
		
		public override void render ()
		{
			ScreenManager.Instance.renderTitle (ScreenManager.TitleType.Settings);
			// Checkbox type 1 when the option is on and 0 when it is off.
			ScreenManager.Instance.renderCheckbox ((ScreenManager.CheckboxType) (GlobalDataManager.Instance.SfxOn ? 1 : 0), 20, 44);
			ScreenManager.Instance.renderCheckbox ((ScreenManager.CheckboxType) (GlobalDataManager.Instance.MusicOn ? 1 : 0), 20, 34);
		}
		
		private void onSfxSelected ()
		{
			GlobalDataManager.Instance.SfxOn = !GlobalDataManager.Instance.SfxOn;
			// Keeps gamepad focus on the sfx button, index 0 in registration order, after
			// toggling; the music handler uses index 1 the same way.
			ButtonManager.Instance.GamepadSelection = 0;
		}
		
		private void onMusicSelected ()
		{
			GlobalDataManager.Instance.MusicOn = !GlobalDataManager.Instance.MusicOn;
			ButtonManager.Instance.GamepadSelection = 1;
		}

		private void onSensitivitySelected ()
		{
			SoundManager.Instance.playEffect ("MENU_Forward", false, 1f);
			ScreenManager.Instance.Result = ScreenManager.ResultType.Sensitivity;
		}

		private void onHelpSelected ()
		{
			SoundManager.Instance.playEffect ("MENU_Forward", false, 1f);
			ScreenManager.Instance.Result = ScreenManager.ResultType.Help;
		}

		/// <summary>
		/// Virtual so PauseScreen can send back through its dismiss step. It sets the Continue
		/// result and then saves the settings.
		/// </summary>
		protected virtual void onBackSelected ()
		{
			SoundManager.Instance.playEffect ("MENU_Backward", false, 1f);
			ScreenManager.Instance.Result = ScreenManager.ResultType.Continue;
			GlobalDataManager.Instance.Save ();
		}
	}
}
