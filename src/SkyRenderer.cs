using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace ActionCommander
{
	/// <summary>
	/// Draws the sky as the four sides of a box around the camera, each a quarter of the sky
	/// texture, before anything else and behind it.
	/// </summary>
	public class SkyRenderer
	{
		private static SkyRenderer ms_instance;

		private Texture2D m_texture;
		private string m_textureName;
		private Vector3 m_pivot;

		public static SkyRenderer Instance
		{
			get { return ms_instance; }
		}

		public string TextureName
		{
			set
			{
				if (value != m_textureName)
				{
					if (m_texture != null)
					{
						m_texture.Dispose();
					}
					m_texture = new Texture2D("/Application/Resources/Textures/" + value + ".png", false);
					m_texture.SetFilter(TextureFilterMode.Nearest);
					m_textureName = value;
				}
			}
		}

		public Vector3 Pivot
		{
			set { m_pivot = value; }
		}

		public SkyRenderer()
		{
			ms_instance = this;
		}

		public void update(float deltaTime)
		{
		}

		/// <summary>
		/// Draws nothing until a sky texture is named.
		/// </summary>
		public void render()
		{
			if (m_texture != null)
			{
				Renderer.Instance.Graphics.Disable(EnableMode.DepthTest);
				Renderer.Instance.FogOn = false;
				for (int i = 0; i < 4; i++)
				{
					Renderer.Instance.UVTransform = new Vector4(0.25f, 1.0f, 0.25f * i, 0.0f);
					Renderer.Instance.WorldMatrix = Matrix4.Translation(m_pivot) *
						Matrix4.RotationY(i * FMath.PI * 0.5f) *
						Matrix4.Translation(new Vector3(0.0f, 0.0f, -1.0f));
					Renderer.Instance.drawQuad(m_texture);
				}
				Renderer.Instance.Graphics.Enable(EnableMode.DepthTest);
			}
		}
	}
}
