using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace ActionCommander
{
	/// <summary>
	/// The fence that comes down over the game when it pauses and goes back up when play
	/// resumes or ends.
	/// </summary>
	public class PauseFence
	{
		public enum State
		{
			Up,
			GoingDown,
			Down,
			GoingUp
		}

		/// <summary>
		/// The fence covers the display in 1 / m_speed seconds.
		/// </summary>
		private static readonly float m_speed = 2.0f;
		/// <summary>
		/// Touches above this y (the top tenth of the display) are in the pause strip.
		/// </summary>
		private static readonly float m_touchThreshold = -0.4f;

		private static PauseFence ms_instance;

		private State m_state = State.Up;
		/// <summary>
		/// How far down the fence is, from 0 (up) to 1 (down).
		/// </summary>
		private float m_position = 0.0f;
		private Texture2D m_texture;

		public static PauseFence Instance
		{
			get { return ms_instance; }
		}

		public State CurrentState
		{
			get { return m_state; }
		}

		public float TouchThreshold
		{
			get { return m_touchThreshold; }
		}

		public PauseFence()
		{
			ms_instance = this;

			m_texture = new Texture2D("/Application/Resources/Textures/AC_PauseFence.png", false);
			m_texture.SetFilter(TextureFilterMode.Nearest);
		}

		public void goDown()
		{
			if (m_state != State.Down)
			{
				m_state = State.GoingDown;
			}
		}

		/// <summary>
		/// Does nothing when the fence is already up.
		/// </summary>
		public void goUp()
		{
			if (m_state != State.Up)
			{
				m_state = State.GoingUp;
			}
		}

		public void update(float deltaTime)
		{
			if (m_state == State.GoingDown)
			{
				m_position += deltaTime * m_speed;
				if (m_position >= 1.0f)
				{
					m_position = 1.0f;
					m_state = State.Down;
				}
			}
			else if (m_state == State.GoingUp)
			{
				m_position -= deltaTime * m_speed;
				if (m_position <= 0.0f)
				{
					m_position = 0.0f;
					m_state = State.Up;
				}
			}
		}

		public void render()
		{
			if (m_position > 0.0f)
			{
				float height = Renderer.Instance.DisplayHeight;
				ScreenManager.Instance.renderOverlay(new Vector4(m_texture.Width, m_texture.Height, 0, 0), new Vector4(Renderer.Instance.DisplayWidth, height, 0, (1.0f - m_position) * height), m_texture, Vector4.One);
			}
		}
	}
}
