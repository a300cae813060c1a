using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace ActionCommander
{
	/// <summary>
	/// A tinted texture stretched over the display. The one made without a texture is the
	/// global overlay, plain colour, drawn over everything; those made with a texture serve the
	/// screens that draw them.
	/// </summary>
	public class FullScreenQuad
	{
		private static FullScreenQuad ms_instance;

		private Texture2D m_texture;
		private Vector4 m_color = Vector4.Zero;

		public static FullScreenQuad Instance
		{
			get { return ms_instance; }
		}

		public Vector4 Color
		{
			set { m_color = value; }
		}

		public Texture2D Texture
		{
			set { m_texture = value; }
		}

		public FullScreenQuad()
		{
			ms_instance = this;
		}

		public FullScreenQuad(Texture2D texture)
		{
			m_texture = texture;
		}

		/// <summary>
		/// A fully transparent colour draws nothing.
		/// </summary>
		public void render()
		{
			if (m_color.A > 0.0f)
			{
				Texture2D texture = (m_texture != null) ? m_texture : ScreenManager.Instance.WhiteTexture;
				ScreenManager.Instance.renderOverlay(new Vector4(texture.Width, texture.Height, 0, 0), new Vector4(Renderer.Instance.DisplayWidth, Renderer.Instance.DisplayHeight, 0, 0), texture, m_color);
			}
		}
	}
}
