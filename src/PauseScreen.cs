/*
 * Pause menu built on the settings screen: it reuses those buttons without help and adds a quit
 * button. Start or the back button calls dismiss, which disables the buttons, raises the
 * PauseFence and hides the menu. Once the fence reports Up, the base back handler sets the result
 * to Continue and saves settings. Quit sets the result to Quit.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

namespace ActionCommander
{
	public class PauseScreen : SettingsScreen
	{
		private ButtonManager.Button m_quitButton;
		
		private bool m_startWasDown;
		
		// States

		private enum State
		{
			Paused,
			Unpausing
		}
		
		private State m_state = State.Paused;
		
		// Methods
		
		public PauseScreen ()
		{
			// get the width and height of a button
			int buttonW = ScreenManager.Instance.ButtonsTexture.Width;
			int buttonH = ScreenManager.Instance.ButtonsTexture.Height / (ButtonManager.Instance.ButtonCount * 2);

			// setup the buttons
			m_quitButton = new ButtonManager.Button (16, 13, buttonW, buttonH, ButtonManager.ButtonType.Quit);
			m_quitButton.Select += onQuitSelected;
		}

		// Screen

		public override void onEnter ()
		{
			// Set before base.onEnter, which registers every settings button; the help button is
			// removed again right after.
			m_darkPlane = true;
			base.onEnter ();
			
			// set buttons
			ButtonManager.Instance.unregisterButton (m_helpButton);
			ButtonManager.Instance.registerButton (m_quitButton);
			ButtonManager.Instance.GamepadSelection = 4;
			
			m_state = State.Paused;
		}
		
		public override void onLeave ()
		{
			base.onLeave ();
			// Turns the buttons back on, since dismiss disabled them.
			ButtonManager.Instance.Enabled = true;
		}
		
		public override void update (float deltaTime)
		{
			base.update (deltaTime);
			
			switch (m_state)
			{
			    case State.Paused:
				    GamePadData padData = GamePad.GetData (0);
				    bool isDown = !((padData.Buttons & GamePadButtons.Start) == 0);
				    // Only the frame where Start changes from up to down resumes the game.
				    bool resumeButtonPressed = isDown && !m_startWasDown;
				
				    m_startWasDown = isDown;

				    // fire
				    if (resumeButtonPressed)
				    {
					    dismiss ();
					    SoundManager.Instance.playEffect ("MENU_Highlight", false, 1.0f);
				    }
				    break;
				
				case State.Unpausing:
				    if (PauseFence.Instance.CurrentState == PauseFence.State.Up)
				    {
					    // continue selected
					    base.onBackSelected ();
				    }
				    break;
			}
		}
		
		public override void render ()
		{
			// The menu and title are drawn only while Paused, so they vanish as soon as the fence
			// starts rising.
			if (m_state == State.Paused)
			{
				base.render ();
				
				ScreenManager.Instance.renderTitle (ScreenManager.TitleType.Pause);
			}
		}
		
		private void onQuitSelected ()
		{
			SoundManager.Instance.playEffect ("MENU_Forward", false, 1f);
			ScreenManager.Instance.Result = ScreenManager.ResultType.Quit;
		}

		/// <summary>
		/// Back no longer leaves at once; it starts the fence animation, and leaving happens in
		/// update.
		/// </summary>
		protected override void onBackSelected ()
		{
			dismiss ();
		}
		
		private void dismiss ()
		{
			ButtonManager.Instance.Enabled = false;
			PauseFence.Instance.goUp ();
			m_darkPlane = false;
			m_state = State.Unpausing;
		}
	}
}
