using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace ActionCommander
{
	/// <summary>
	/// Collects the sprites of a frame and draws them far to near, each turned to face the
	/// camera. Image id n is cell n of the sprite sheet, counted along rows of 32 cells.
	/// </summary>
	public class SpriteRenderer
	{
		private struct Sprite
		{
			public Vector3 Position;
			public int ImageId;
			public float Scale;
		}

		private static readonly int m_columns = 32;

		private static SpriteRenderer ms_instance;

		private List<Sprite> m_renderList = new List<Sprite>();
		private Texture2D m_texture;
		private float m_cameraAngle;

		public static SpriteRenderer Instance
		{
			get { return ms_instance; }
		}

		public float CameraAngle
		{
			set { m_cameraAngle = value; }
		}

		public SpriteRenderer()
		{
			ms_instance = this;

			m_texture = new Texture2D("/Application/Resources/Textures/Sprites.png", false);
			m_texture.SetFilter(TextureFilterMode.Nearest);
		}

		/// <summary>
		/// A sprite at a ground position stands on the floor.
		/// </summary>
		public void render(Vector2 groundPosition, int imageId, float scale)
		{
			render(new Vector3(groundPosition.X, scale * 0.5f, groundPosition.Y), imageId, scale);
		}

		/// <summary>
		/// Queues a sprite centred on the position, scale units across; image id -1 draws nothing.
		/// </summary>
		public void render(Vector3 worldPosition, int imageId, float scale)
		{
			if (imageId >= 0)
			{
				Sprite sprite = new Sprite();
				sprite.Position = worldPosition;
				sprite.ImageId = imageId;
				sprite.Scale = scale;
				m_renderList.Add(sprite);
			}
		}

		public void flushRenderList()
		{
			Vector3 eye = Renderer.Instance.Camera.Position;
			m_renderList.Sort(delegate(Sprite a, Sprite b)
			{
				return (b.Position - eye).LengthSquared().CompareTo((a.Position - eye).LengthSquared());
			});

			float cell = 1.0f / m_columns;
			Renderer.Instance.FogOn = true;
			foreach (Sprite sprite in m_renderList)
			{
				Renderer.Instance.UVTransform = new Vector4(cell, cell, (sprite.ImageId % m_columns) * cell, (sprite.ImageId / m_columns) * cell);
				// The unit quad spans -1..1, so half the scale gives the sprite's size.
				Renderer.Instance.WorldMatrix = Matrix4.Translation(sprite.Position) *
					Matrix4.RotationY(m_cameraAngle) *
					Matrix4.Scale(new Vector3(sprite.Scale * 0.5f, sprite.Scale * 0.5f, 1.0f));
				Renderer.Instance.drawQuad(m_texture);
			}

			m_renderList.Clear();
		}
	}
}
